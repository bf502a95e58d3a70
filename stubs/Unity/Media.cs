// Stands in for the Unity engine's API: audio, images, particles, animation and async operations.
// Nothing is heard or drawn: what would be is printed.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum AudioType
    {
        OGGVORBIS = 14
    }

    public class AudioClip : Object
    {
        public float length { get; }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Its time advances with the frames while it plays, and it stops at the clip's end.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private float _volume = 1;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        /// <summary>
        /// A change is printed when its value rounded to one decimal changes, so a fade prints a
        /// line a tenth.
        /// </summary>
        public float volume
        {
            get => _volume;
            set
            {
                PrintChange($"volume {_volume:0.0}", $"volume {value:0.0}");
                _volume = value;
            }
        }

        public void Play()
        {
            isPlaying = clip != null;
            Engine.Print($"[{name}] plays {clip?.name} from {(time == 0 ? 0 : time):0.00} s at volume {volume:0.00}");
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Engine.Print($"[{name}] plays {oneShot?.name} at volume {volume:0.00}");
        }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying)
            {
                return;
            }
            // The playback time advances by deltaTime regardless of pitch, unlike Unity, where
            // pitch changes the playback speed.
            time += deltaTime;
            if (time >= clip.length)
            {
                time = loop ? time % clip.length : 0;
                isPlaying = loop;
            }
        }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect textureRect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored here, unlike Unity, where the sprite keeps it.
            return new Sprite { name = texture.name, textureRect = rect };
        }
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class CanvasGroup : Component
    {
        private float _alpha = 1;

        public float alpha
        {
            get => _alpha;
            set
            {
                PrintChange($"alpha {_alpha:0.0}", $"alpha {value:0.0}");
                _alpha = value;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// Emit, Play and Stop do nothing here, unlike Unity, which emits and simulates particles.
        /// </summary>
        public void Emit(int count)
        {
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public float rateOverTime
            {
                get => _system.RateOverTime;
                set => _system.RateOverTime = value;
            }
        }

        internal float RateOverTime;
    }

    /// <summary>
    /// Plays states by hash. A scene attaches the actions that a state's clip would call: when the
    /// object is enabled, and when a bool is set.
    /// </summary>
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        private readonly Dictionary<string, UnityEvent> _onBoolSet = new Dictionary<string, UnityEvent>();

        public UnityEvent OnEnabledClip { get; } = new UnityEvent();

        public static int StringToHash(string name)
        {
            // string.GetHashCode is randomized per process in .NET, so these hashes change from
            // one run to the next, unlike Unity's, which stay the same.
            var hash = name.GetHashCode();
            _names[hash] = name;
            return hash;
        }

        public UnityEvent OnBoolSetClip(string name)
        {
            if (!_onBoolSet.TryGetValue(name, out var clip))
            {
                _onBoolSet[name] = clip = new UnityEvent();
            }
            return clip;
        }

        public void Play(int stateNameHash)
        {
            Engine.Print($"[{name}] {_names[stateNameHash]}");
        }

        public void SetBool(string name, bool value)
        {
            // The value is not stored here, and setting false does nothing, unlike Unity, where
            // the animator keeps the parameter.
            if (value && _onBoolSet.TryGetValue(name, out var clip))
            {
                clip.Invoke();
            }
        }

        private void OnEnable()
        {
            OnEnabledClip.Invoke();
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            completed?.Invoke(this);
        }
    }
}
