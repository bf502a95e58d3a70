// Stands in for the Unity engine's API: the input system's keyboard, with a US layout, and the
// object pool. The start and the tests press and release its keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash,
        LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0
    }

    public class KeyControl
    {
        public Key keyCode { get; }
        public string displayName { get; }
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
        public bool wasReleasedThisFrame { get; internal set; }

        internal KeyControl(Key keyCode, string displayName)
        {
            this.keyCode = keyCode;
            this.displayName = displayName;
        }
    }

    public class Keyboard
    {
        private const string _symbols = "`';,./\\[]-=";
        private readonly Queue<(Key Key, bool Down)> _events = new Queue<(Key, bool)>();

        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl[] allKeys { get; } = Enum.GetValues<Key>().Skip(1).Select(k => new KeyControl(k, DisplayName(k))).ToArray();

        public KeyControl this[Key key] => allKeys[(int)key - 1];

        /// <summary>
        /// Press and Release take effect at the input step of the next frame.
        /// </summary>
        public void Press(Key key) => _events.Enqueue((key, true));
        public void Release(Key key) => _events.Enqueue((key, false));

        internal void Update()
        {
            foreach (var key in allKeys)
            {
                key.wasPressedThisFrame = key.wasReleasedThisFrame = false;
            }
            while (_events.TryDequeue(out var e))
            {
                var key = this[e.Key];
                if (key.isPressed != e.Down)
                {
                    key.isPressed = e.Down;
                    key.wasPressedThisFrame |= e.Down;
                    key.wasReleasedThisFrame |= !e.Down;
                }
            }
        }

        private static string DisplayName(Key key)
        {
            if (key >= Key.A && key <= Key.Z)
            {
                return ((char)('A' + (key - Key.A))).ToString();
            }
            if (key >= Key.Digit1)
            {
                return ((key - Key.Digit1 + 1) % 10).ToString();
            }
            return key >= Key.Backquote ? _symbols[key - Key.Backquote].ToString() : key.ToString();
        }
    }
}

namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class
    {
        private readonly Stack<T> _inactive = new Stack<T>();
        private readonly Func<T> _create;
        private readonly Action<T> _onGet;
        private readonly Action<T> _onRelease;
        private readonly Action<T> _onDestroy;
        private readonly int _maxSize;

        /// <summary>
        /// collectionCheck and defaultCapacity are ignored here, so releasing an element twice puts
        /// it in the pool twice, unlike Unity, which throws when collectionCheck is on.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet, Action<T> actionOnRelease, Action<T> actionOnDestroy, bool collectionCheck, int defaultCapacity, int maxSize)
        {
            _create = createFunc;
            _onGet = actionOnGet;
            _onRelease = actionOnRelease;
            _onDestroy = actionOnDestroy;
            _maxSize = maxSize;
        }

        public T Get()
        {
            var item = _inactive.Count > 0 ? _inactive.Pop() : _create();
            // The actions are called without a null check here, so a pool built with a null action
            // throws, unlike Unity, which skips it.
            _onGet(item);
            return item;
        }

        public void Release(T element)
        {
            _onRelease(element);
            if (_inactive.Count < _maxSize)
            {
                _inactive.Push(element);
            }
            else
            {
                _onDestroy(element);
            }
        }
    }
}
