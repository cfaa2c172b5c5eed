// Stand-in for UnityEngine.EventSystems (com.unity.ugui): UIBehaviour, the EventSystem (current,
// the selected object), event data and the pointer/drag handler interfaces. No raycasts: the host
// (the Player) acts on objects directly, so no pointer is ever over a UI object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // UI objects carry a RectTransform in Unity; a blank object made by the stand-in may not.
        protected virtual void Awake() { if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>(); }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        // The first enabled one still in the live scene (EngineHost.Reset forgets objects without disabling them).
        public static EventSystem current
        {
            get
            {
                var roots = EngineHost.Roots();
                systems.RemoveAll(s => !roots.Contains(s.transform.root.gameObject));
                return systems.Count > 0 ? systems[0] : null;
            }
        }
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
        // Nothing is raycast, so the pointer is over no UI object.
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
