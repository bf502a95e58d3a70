// Stands in for the Unity engine's API: objects, components and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        [NonSerialized] internal bool Destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Clone(source, parent, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            clone.Refresh();
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The clone keeps the source's name here, unlike Unity, which adds "(Clone)" to it.
            var clone = new GameObject(source.name) { tag = source.tag };
            clone.ActiveSelf = source.activeSelf;
            clone.transform.SetParent(parent);
            map[source] = clone;
            foreach (var component in source.Components)
            {
                map[component] = component is Transform ? clone.transform : clone.AddComponent(component.GetType(), false);
            }
            foreach (var child in source.transform.Children)
            {
                Clone(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            // Every field not marked NonSerialized is copied here, private ones without
            // SerializeField included, unlike Unity, which copies only fields it serializes.
            foreach (var field in Fields(source.GetType()).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))))
            {
                var value = field.GetValue(source);
                if (value is Object reference && map.TryGetValue(reference, out var mapped))
                {
                    value = mapped;
                }
                else if (value is UnityEventBase unityEvent)
                {
                    // The clone here keeps listeners added with AddListener, unlike Unity, whose
                    // instantiate copies only the listeners saved with the object.
                    value = unityEvent.Clone();
                }
                field.SetValue(target, value);
            }
        }

        /// <summary>
        /// The instance fields that a component declares below Component.
        /// </summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects can be destroyed here: a component throws InvalidCastException,
            // unlike Unity, which removes that component from its object.
            Engine.DestroyQueue.Add((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).Persistent = true;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject> gives an empty array
            // here, unlike Unity, which returns the game objects.
            return Engine.Objects
                .Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o.Components.OfType<T>())
                .ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        internal bool Persistent;

        public string tag { get; set; } = "Untagged";
        public RectTransform transform { get; }
        public bool activeSelf => ActiveSelf;
        public bool activeInHierarchy => ActiveSelf && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            AddComponent(transform);
            Engine.Objects.Add(this);
        }

        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
            {
                return;
            }
            ActiveSelf = value;
            Engine.Print($"[{name}] {(value ? "shown" : "hidden")}");
            Refresh();
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var text in GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(t => !string.IsNullOrEmpty(t.text)))
            {
                Engine.Print($"[{text.name}] {text.text}");
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, true);
        }

        /// <summary>
        /// Serialized UnityEvent fields start empty, never null, as the engine deserializes them.
        /// </summary>
        internal Component AddComponent(Type type, bool refresh)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            foreach (var field in Fields(type).Where(f => typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract))
            {
                if (field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            AddComponent(component);
            if (refresh && !SceneManager.Building)
            {
                (component as Behaviour)?.Refresh();
            }
            return component;
        }

        private void AddComponent(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return Components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Tree(includeInactive).SelectMany(o => o.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Engine.Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        /// <summary>
        /// This object and those below it, depth first; without the inactive ones, those that are
        /// set inactive below it and theirs are left out.
        /// </summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive = true)
        {
            yield return this;
            foreach (var child in transform.Children.Where(c => includeInactive || c.gameObject.ActiveSelf).SelectMany(c => c.gameObject.Tree(includeInactive)))
            {
                yield return child;
            }
        }

        internal void Refresh()
        {
            if (SceneManager.Building)
            {
                return;
            }
            foreach (var behaviour in Tree().SelectMany(o => o.Components.OfType<Behaviour>()).ToList())
            {
                behaviour.Refresh();
            }
        }

        internal void DestroyNow()
        {
            foreach (var obj in Tree().ToList())
            {
                obj.Destroyed = true;
                foreach (var behaviour in obj.Components.OfType<Behaviour>())
                {
                    behaviour.Refresh();
                    if (behaviour.Awoken)
                    {
                        behaviour.Call("OnDestroy");
                    }
                }
                Engine.Objects.Remove(obj);
            }
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        /// <summary>
        /// Prints a value as a player would see it change, on a shown object.
        /// </summary>
        internal void PrintChange(string before, string after)
        {
            if (before != after && gameObject.activeInHierarchy)
            {
                Engine.Print($"[{name}] {after}");
            }
        }
    }

    public class Transform : Component
    {
        [NonSerialized] private Transform _parent;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent => _parent;

        public void SetParent(Transform parent)
        {
            _parent?.Children.Remove(this);
            _parent = parent;
            parent?.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 _anchoredPosition;

        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; } = new Vector2(1, 1);
        /// <summary>
        /// The rect is set from outside here, unlike Unity, where it is read-only and computed from
        /// the anchors and size.
        /// </summary>
        public Rect rect { get; set; }

        public Vector2 anchoredPosition
        {
            get => _anchoredPosition;
            set
            {
                PrintChange($"at {_anchoredPosition.x}, {_anchoredPosition.y}", $"at {value.x}, {value.y}");
                _anchoredPosition = value;
            }
        }
    }

    /// <summary>
    /// Calls the engine's messages (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable,
    /// OnDestroy) by name, as the engine finds them.
    /// </summary>
    public class Behaviour : Component
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        private bool _enabled = true;
        [NonSerialized] internal bool Awoken;
        [NonSerialized] internal bool Started;
        [NonSerialized] private bool _onEnableCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        internal void Refresh()
        {
            if (gameObject.activeInHierarchy && !Awoken)
            {
                Awoken = true;
                Call("Awake");
            }
            var on = Awoken && isActiveAndEnabled;
            if (on == _onEnableCalled)
            {
                return;
            }
            _onEnableCalled = on;
            Call(on ? "OnEnable" : "OnDisable");
            if (!gameObject.activeInHierarchy)
            {
                (this as MonoBehaviour)?.StopAllCoroutines();
            }
        }

        internal void Tick(string message)
        {
            if (!Started)
            {
                Started = true;
                Call("Start");
            }
            if (message != null && isActiveAndEnabled)
            {
                Call(message);
            }
        }

        internal void Call(string message)
        {
            var type = GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                // The return value is dropped, so a Start that returns an IEnumerator never runs
                // past its first line here, unlike Unity, which runs it as a coroutine.
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Engine.LogException(e.InnerException);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] private readonly List<(IEnumerator Routine, int Frame)> _coroutines = new List<(IEnumerator, int)>();

        /// <summary>
        /// Runs to the first yield now, then one step a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                _coroutines.Add((routine, Engine.FrameCount));
            }
        }

        public void StopAllCoroutines()
        {
            _coroutines.Clear();
        }

        internal void StepCoroutines()
        {
            foreach (var coroutine in _coroutines.ToList())
            {
                var index = _coroutines.IndexOf(coroutine);
                if (index < 0 || coroutine.Frame == Engine.FrameCount)
                {
                    continue;
                }
                _coroutines[index] = (coroutine.Routine, Engine.FrameCount);
                try
                {
                    // The yielded Current is never read, so each yield waits exactly one frame,
                    // WaitForSeconds and nested routines included, unlike Unity, which waits the
                    // time or runs the nested routine first.
                    if (coroutine.Routine.MoveNext())
                    {
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
                _coroutines.Remove((coroutine.Routine, Engine.FrameCount));
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
