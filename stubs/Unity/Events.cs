// Stands in for the Unity engine's API: UnityEvent and the UI's event system.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone();
    }

    /// <summary>
    /// A listener added during an Invoke runs from the next one.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList())
            {
                listener();
            }
        }

        internal override UnityEventBase Clone()
        {
            var clone = new UnityEvent();
            clone._listeners.AddRange(_listeners);
            return clone;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToList())
            {
                listener(arg0);
            }
        }

        internal override UnityEventBase Clone()
        {
            var clone = new UnityEvent<T0>();
            clone._listeners.AddRange(_listeners);
            return clone;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here, unlike Unity, where the event data keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// Calls OnDeselect on the handlers of the object selected before, then OnSelect on those
        /// of the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting || selected == currentSelectedGameObject)
            {
                return;
            }
            alreadySelecting = true;
            var eventData = new BaseEventData(this);
            try
            {
                foreach (var handler in Handlers<IDeselectHandler>(currentSelectedGameObject))
                {
                    handler.OnDeselect(eventData);
                }
                currentSelectedGameObject = selected;
                if (selected != null && selected.activeInHierarchy)
                {
                    // Prints a line for the new selection, which Unity's event system does not do.
                    Engine.Print($"[{selected.name}] selected");
                }
                foreach (var handler in Handlers<ISelectHandler>(selected))
                {
                    handler.OnSelect(eventData);
                }
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>
        /// The handlers on an object that take events: those of enabled behaviours.
        /// </summary>
        public static IEnumerable<T> Handlers<T>(GameObject target)
        {
            return target == null ? Enumerable.Empty<T>() : target.GetComponents<T>().Where(h => (h as Behaviour)?.isActiveAndEnabled != false);
        }
    }
}
