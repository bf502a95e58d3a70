/*
 * Counts fixed steps as the rhythm clock, once Prepare has given it an environment. The first step
 * after Prepare raises OnStart without counting, and each later step adds one to CountTotal.
 * Whenever the count is a multiple of Frequency, the metronome plays if enabled and OnTime is
 * raised. OnNext is raised as well when the count equals KeyText.StayFrequency.
 */
using KeyboardKaraoke.Core.Display;
using KeyboardKaraoke.Core.Rhythm.Setting;
using UnityEngine;
using UnityEngine.Events;

namespace KeyboardKaraoke.Core.Rhythm {
	public class RhythmTimer : MonoBehaviour {
		[SerializeField]
		private AudioClip _metronome;

		public UnityEvent OnStart;
		public UnityEvent OnTime;
		public UnityEvent OnNext;

		public static RhythmTimer Current { get; private set; }
		public static int Frequency { get; private set; }
		public static int CountTotal { get; private set; }
		public RhythmEnvironment Environment { get; private set; }

		private bool _counting;

		private void Awake() {
			Current = this;
		}

		public static void Prepare(RhythmEnvironment environment) {
			Current.Environment = environment;
			Current._counting = false;
			// Frequency is the number of steps per input interval, truncated: 0.5 s at 1/128 s
			// steps gives 64.
			Frequency = (int)(environment.InputInterval / Time.fixedDeltaTime);
			CountTotal = 0;
		}

		/// <summary>
		/// Position of the beat against the model's hit tick: negative early, positive late.
		/// </summary>
		public static int GetHitTiming(RhythmKeyModel model) => CountTotal - model.HitOffset;

		private void FixedUpdate() {
			if (Environment == null) { return; }
			if (_counting) {
				CountTotal++;
			} else {
				_counting = true;
				OnStart.Invoke();
			}
			if (CountTotal % Frequency != 0) { return; }
			if (AudioSetting.Current.UseMetronome) {
				SoundManager.Play(_metronome);
			}
			OnTime.Invoke();
			if (CountTotal == KeyText.StayFrequency) {
				OnNext.Invoke();
			}
		}

		private void OnDestroy() {
			Current = null;
		}
	}
}
