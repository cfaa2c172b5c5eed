// Stand-in for UnityEngine.UI's controls (com.unity.ugui): Selectable, Button, Toggle and ToggleGroup,
// InputField, Dropdown, Slider, Scrollbar, ScrollRect. They keep their state and raise their events as
// Unity does: a value set raises onValueChanged only when it changes. The host (the Player) clicks a
// Button by invoking onClick, switches a Toggle through isOn and types through InputField.text.
// A clone (Instantiate) gets its own events and options: listeners added from code are not copied.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable() => m_Interactable;
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onClick = new ButtonClickedEvent(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new ToggleEvent(); }
        bool m_IsOn;
        ToggleGroup m_Group;

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public ToggleGroup group
        {
            get => m_Group;
            set { SetToggleGroup(value, true); }
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            m_Group?.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        List<Toggle> m_Toggles = new List<Toggle>();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); m_Toggles = new List<Toggle>(); }
        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_Toggles.ToList())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }
    }

    /// <summary>What UGUI's InputField and TMP's TMP_InputField both keep: the text and its events.</summary>
    public abstract class InputFieldBase : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new OnChangeEvent(); onEndEdit = new SubmitEvent(); }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
                TextChanged();
            }
        }

        /// <summary>Runs after the text changed and onValueChanged was raised.</summary>
        protected virtual void TextChanged() { }
    }

    public class InputField : InputFieldBase
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public Text textComponent { get; set; }

        // As in Unity, changing it does not refresh the label by itself (UpdateLabel does).
        public ContentType contentType { get; set; }

        // Focus follows the EventSystem's selected object (Select), as a click into the field would.
        public bool isFocused => IsActive() && IsInteractable() && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        protected override void TextChanged() => UpdateLabel();

        // Shows the text (or one '*' per character for a password) in the label.
        protected void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password ? new string('*', text.Length) : text;
        }
    }

    /// <summary>What UGUI's Dropdown and TMP's TMP_Dropdown both keep: the options, the value and its caption.</summary>
    public abstract class DropdownBase : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new DropdownEvent(); m_Options = m_Options.Select(o => new OptionData(o.text)).ToList(); }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }

        public virtual int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue() => ShowCaption(m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "");
        /// <summary>Puts the chosen option's text into the caption, if there is one.</summary>
        protected abstract void ShowCaption(string text);

        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    public class Dropdown : DropdownBase
    {
        Text m_CaptionText;

        // The caption is the child "Label" of Unity's default dropdown (blank under the scene stand-in).
        public Text captionText
        {
            get => m_CaptionText ?? (m_CaptionText = transform.Find("Label")?.GetComponent<Text>());
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        protected override void ShowCaption(string text) { var caption = captionText; if (caption != null) caption.text = text; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new SliderEvent(); }
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float m_Value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new ScrollEvent(); }
        public float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        RectTransform m_Content;
        Scrollbar m_Vertical;
        Vector2 m_Position = new Vector2(0, 1);
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        // A clone links its own scroll bar again on first use.
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); onValueChanged = new ScrollRectEvent(); m_Vertical = null; }
        public bool horizontal { get; set; } = true;

        // The content is "Viewport/Content" of Unity's default scroll view (blank under the scene stand-in).
        public RectTransform content
        {
            get => m_Content ?? (m_Content = transform.Find("Viewport/Content")?.GetComponent<RectTransform>());
            set => m_Content = value;
        }

        // The scroll bar ("Scrollbar Vertical") follows the vertical position and moves it, as a linked one does.
        public Scrollbar verticalScrollbar
        {
            get
            {
                if (m_Vertical != null) return m_Vertical;
                var bar = transform.Find("Scrollbar Vertical")?.GetComponent<Scrollbar>();
                if (bar != null) verticalScrollbar = bar;
                return m_Vertical;
            }
            set
            {
                m_Vertical = value;
                if (value == null) return;
                value.value = m_Position.y;
                value.onValueChanged.AddListener(v => SetNormalizedPosition(v, 1));
            }
        }

        public float horizontalNormalizedPosition { get => m_Position.x; set => SetNormalizedPosition(value, 0); }

        void SetNormalizedPosition(float v, int axis)
        {
            v = Mathf.Clamp01(v);
            if (m_Position[axis] == v) return;
            var p = m_Position;
            p[axis] = v;
            m_Position = p;
            if (axis == 1 && m_Vertical != null) m_Vertical.value = v;
            onValueChanged.Invoke(m_Position);
        }
    }
}
