// Stands in for the Unity engine's API: the player loop, time, the application and the log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The engine's loop. Each frame is one fixed step: the posted continuations, Start for new
    /// behaviours, FixedUpdate, the input, Update, coroutines, audio, a pending scene load, then
    /// the destructions.
    /// </summary>
    public static class Engine
    {
        private static readonly LoopContext _context = new LoopContext();
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> DestroyQueue = new List<GameObject>();

        private static bool _running;

        public static bool Printing { get; set; } = true;
        internal static int FrameCount { get; private set; }

        /// <summary>
        /// Runs the action on the loop's thread at the start of the next frame.
        /// </summary>
        public static void Post(Action action)
        {
            _context.Post(_ => action(), null);
        }

        /// <summary>
        /// Runs frames until Application.Quit, in real time or as fast as it can.
        /// </summary>
        public static void Run(bool realTime)
        {
            var clock = Stopwatch.StartNew();
            _running = true;
            while (_running)
            {
                Step();
                var wait = FrameCount * Time.fixedDeltaTime - clock.Elapsed.TotalSeconds;
                if (realTime && wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
        }

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            FrameCount++;
            _context.RunPosted();
            ForEachBehaviour(b => b.Tick(null));
            // FixedUpdate runs exactly once per frame here, unlike Unity, which can run it zero,
            // one or several times in a frame to keep up with real time.
            ForEachBehaviour(b => b.Tick("FixedUpdate"));
            Keyboard.current.Update();
            ForEachBehaviour(b => b.Tick("Update"));
            foreach (var behaviour in Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<MonoBehaviour>()).ToList())
            {
                behaviour.StepCoroutines();
            }
            foreach (var audio in Objects.SelectMany(o => o.Components.OfType<AudioSource>()).ToList())
            {
                audio.Advance(Time.deltaTime);
            }
            SceneManager.LoadPending();
            foreach (var obj in DestroyQueue.Where(o => !o.Destroyed).ToList())
            {
                obj.DestroyNow();
            }
            DestroyQueue.Clear();
            Time.time += Time.deltaTime;
        }

        internal static void Quit()
        {
            _running = false;
        }

        /// <summary>
        /// Destroys every object and forgets the loaded scene, as a new start of the player.
        /// </summary>
        public static void Reset()
        {
            foreach (var obj in Objects.Where(o => o.transform.parent == null).ToList())
            {
                obj.DestroyNow();
            }
            DestroyQueue.Clear();
            _context.RunPosted();
            SceneManager.Reset();
            Keyboard.current = new Keyboard();
        }

        internal static void Print(string line)
        {
            if (Printing && !SceneManager.Building)
            {
                Console.WriteLine(Regex.Replace(line, "<[^>]*>", ""));
            }
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
        }

        private static void ForEachBehaviour(Action<Behaviour> action)
        {
            foreach (var behaviour in Objects.SelectMany(o => o.Components.OfType<Behaviour>()).ToList())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    action(behaviour);
                }
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                _posted.Enqueue((d, state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void RunPosted()
            {
                for (var count = _posted.Count; count > 0 && _posted.TryDequeue(out var posted); count--)
                {
                    try
                    {
                        posted.Callback(posted.State);
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
            }
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// Here deltaTime always equals fixedDeltaTime, so every frame lasts exactly one fixed step
        /// (0.02 s by default), unlike Unity, where deltaTime is the measured length of the frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static string dataPath { get; set; }

        public static void Quit()
        {
            Engine.Print("quit");
            Engine.Quit();
        }

        public static void OpenURL(string url)
        {
            // The URL is only printed here, unlike Unity, which hands it to the system to open.
            Engine.Print($"open {url}");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print(message?.ToString());
        }
    }
}
