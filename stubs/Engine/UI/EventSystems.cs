// Stand-in for Unity's UnityEngine.EventSystems: the event system, event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;

        // The latest enabled event system; null once it is destroyed.
        public static EventSystem current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        // Fed by the start/tests: the pointer (finger) ids that are over a UI element this frame.
        public readonly HashSet<int> PointersOverUI = new HashSet<int>();

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        protected virtual void OnEnable()
        {
            s_Current = this;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return PointersOverUI.Contains(pointerId);
        }

        // Selects the object and sends OnSelect to its ISelectHandler components.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selected == selected) return;
            m_Selected = selected;
            if (selected == null) return;
            var data = new BaseEventData(this);
            foreach (var handler in selected.GetComponents<ISelectHandler>()) handler.OnSelect(data);
        }
    }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_EventSystem.currentSelectedGameObject; }
            set { m_EventSystem.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }

        // Unity fills this from the raycast that pressed; here the sender sets it (null for a screen-space overlay).
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
}
