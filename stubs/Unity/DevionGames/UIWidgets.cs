// Stand-in for DevionGames.UIWidgets (UI Widgets): UIWidget shows and hides by switching its
// GameObject (its CanvasGroup if it has one), DialogBox keeps its texts and button names and lets
// the host pick a button, TooltipTrigger keeps its tooltip texts. Only the members the game calls.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DevionGames.UIWidgets
{
    public class UIWidget : MonoBehaviour
    {
        protected bool m_IsShowing;

        public bool IsVisible => gameObject.activeInHierarchy && (Group == null || Group.alpha > 0);

        /// <summary>A widget with a CanvasGroup shows and hides by the group (alpha, input) and stays active,
        /// as UI Widgets does; it starts closed when the group is hidden as it wakes.</summary>
        CanvasGroup Group => GetComponents<CanvasGroup>().FirstOrDefault();

        private void Awake() { m_IsShowing = IsVisible; OnAwake(); }
        protected virtual void OnAwake() { }
        private void Start() => OnStart();
        protected virtual void OnStart() { }

        public virtual void Show()
        {
            m_IsShowing = true;
            gameObject.SetActive(true);
            SetGroup(true);
            Focus();
        }

        public virtual void Close()
        {
            m_IsShowing = false;
            if (Group == null) gameObject.SetActive(false);
            SetGroup(false);
        }

        void SetGroup(bool show)
        {
            var g = Group;
            if (g != null) { g.alpha = show ? 1 : 0; g.interactable = show; g.blocksRaycasts = show; }
        }

        /// <summary>Brings the widget to the front (last sibling).</summary>
        public virtual void Focus() => transform.SetAsLastSibling();
    }

    public class DialogBox : UIWidget
    {
        public Text title;
        public Text text;
        public Sprite icon;
        /// <summary>The button names of the dialog shown last.</summary>
        public string[] Buttons { get; private set; } = new string[0];
        UnityAction<int> result;

        public virtual void Show(string title, string text, params string[] buttons) => Show(title, text, null, null, buttons);
        public virtual void Show(string title, string text, UnityAction<int> result, params string[] buttons) => Show(title, text, null, result, buttons);

        public virtual void Show(string title, string text, Sprite icon, UnityAction<int> result, params string[] buttons)
        {
            if (this.title != null) this.title.text = title;
            if (this.text != null) this.text.text = text;
            this.icon = icon;
            this.result = result;
            Buttons = buttons ?? new string[0];
            Show();
        }

        /// <summary>What a click on button <paramref name="index"/> does: closes the dialog and reports the index.</summary>
        public void Choose(int index)
        {
            var r = result;
            result = null;
            Close();
            r?.Invoke(index);
        }
    }

    public class TooltipTrigger : MonoBehaviour
    {
        public string tooltipTitle;
        public string tooltip;
        public Sprite icon;
        public string ID { get; private set; }

        public void SetID(string id) => ID = id;

        public void SetContent(string title, string text, string id)
        {
            tooltipTitle = title;
            tooltip = text;
            ID = id;
        }

        /// <summary>Closes the shown tooltip of this id; no tooltip is drawn here, so there is nothing to close.</summary>
        public void CloseToolTip(string id) { }
    }
}
