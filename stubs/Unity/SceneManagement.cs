// Stands in for the Unity engine's API: scenes. The start registers a builder for each scene name,
// which makes the scene's objects as the engine would load them from the scene file.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static string _pending;
        private static Scene _active;

        internal static bool Building { get; private set; }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static void AddBuilder(string sceneName, Action build)
        {
            _builders[sceneName] = build;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
        }

        public static Scene GetActiveScene() => _active;

        internal static void LoadPending()
        {
            if (_pending == null)
            {
                return;
            }
            var old = _active;
            _active = new Scene { name = _pending };
            _pending = null;
            if (old.name != null)
            {
                foreach (var obj in Engine.Objects.Where(o => o.transform.parent == null && !o.Persistent).ToList())
                {
                    obj.DestroyNow();
                }
                sceneUnloaded?.Invoke(old);
            }
            Engine.Print($"scene {_active.name}");
            var first = Engine.Objects.Count;
            Building = true;
            try
            {
                // A name with no registered builder throws KeyNotFoundException here. Unity
                // instead logs an error for a scene that is not in the build and keeps the current
                // one.
                _builders[_active.name]();
            }
            finally
            {
                Building = false;
            }
            foreach (var obj in Engine.Objects.Skip(first).ToList())
            {
                foreach (var behaviour in obj.Components.OfType<Behaviour>())
                {
                    behaviour.Refresh();
                }
            }
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _pending = null;
            _active = default;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
