// Stand-in for UnityEngine.EventSystems and UnityEngine.Events (Unity engine): handler interfaces, event data, UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are called in the order added, over a copy of the list.
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) calls.Add(call);
        }

        // Matches by target and method, so a new delegate for the same method removes the old one.
        protected void RemoveCall(Delegate call) => calls.RemoveAll(d => d.Equals(call));

        public void RemoveAllListeners() => calls.Clear();

        // A copy with its own listener list (Instantiate gives each copy its own events).
        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Delegate>(calls);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Empty in this stub, while Unity's UIBehaviour declares virtual Awake, OnEnable, Start,
    /// OnDisable and OnDestroy plus IsActive and IsDestroyed, so a subclass here cannot override or
    /// call those.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }

    public class AbstractEventData { }

    public class BaseEventData : AbstractEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 delta { get; set; }
        public bool IsPointerMoving() => delta.x != 0 || delta.y != 0;
    }

    /// <summary>
    /// Has no fields in this stub, while Unity's RaycastResult carries the hit gameObject,
    /// distance, raycaster module and screen position.
    /// </summary>
    public struct RaycastResult { }

    public abstract class BaseRaycaster : UIBehaviour { }

    public class PhysicsRaycaster : BaseRaycaster { }

    // There is nothing to hit: the raycast adds no result.
    public class Physics2DRaycaster : PhysicsRaycaster
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
}
