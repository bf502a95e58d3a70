/*
 * Schedules and plays a song's clip against the rhythm timer. PlayWithDelay sets up a
 * MusicSynchronizer, then starts playback either on the timer's next signal or after counting down
 * timer ticks. SyncMusic and StopSyncing pass straight through to the synchronizer. A failed game
 * fades the song out while lowering its pitch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace KeyboardKaraoke.Core.Rhythm {
	public class RhythmMusicPlayer : MonoBehaviour {
		[SerializeField]
		private AudioSource _audioSource;
		private int _counter;
		public static RhythmMusicPlayer Current { get; private set; }
		public bool IsPlaying { get => _audioSource.isPlaying; }
		public int FrequencyLeft {
			// Remaining seconds are rounded up before multiplying by Frequency; e.g. 12.3 s left
			// at a Frequency of 50 gives 13 * 50 = 650.
			get => (int)Mathf.Ceil(_audioSource.clip.length - _audioSource.time) * RhythmTimer.Frequency;
		}

		private MusicSynchronizer _musicSynchronizer;

		private void Awake() {
			Current = this;
			_audioSource.loop = false;
		}
		private void Start() {
			_musicSynchronizer = new MusicSynchronizer(_audioSource);
		}

		public void PlayWithDelay(AudioClip clip, int offset) {
			// The offset is shifted back by 4. A non-negative result gives the synchronizer 0,
			// while a negative result gives it a negative lead time of real * InputInterval.
			int real = offset - 4;
			_musicSynchronizer.Init(Mathf.Min(real, 0) * RhythmTimer.Current.Environment.InputInterval);
			_audioSource.clip = clip;
			if (real >= 0) {
				RhythmTimer.Current.OnNext.AddListener(PlayMusic);
			} else {
				// E.g. offset 1 gives real = -3. After the next signal the music starts on the
				// third OnTime tick, and the synchronizer was set up with -3 * InputInterval.
				_counter = -real;
				RhythmTimer.Current.OnNext.AddListener(() => RhythmTimer.Current.OnTime.AddListener(CountDownToPlay));
			}

			void CountDownToPlay() {
				_counter--;
				if (_counter < 1) {
					PlayMusic();
					RhythmTimer.Current.OnTime.RemoveListener(CountDownToPlay);
				}
			}
		}

		private void PlayMusic() {
			_musicSynchronizer.Sync();
			_audioSource.Play();
		}

		public void SyncMusic() {
			_musicSynchronizer.UpdateMusic();
		}

		public void StopSyncing() {
			_musicSynchronizer.Stop();
		}

		public void Fadeout(bool success) {
			if (!success) {
				StartCoroutine(FadeoutCoroutine());
			}
		}

		private IEnumerator FadeoutCoroutine() {
			while (_audioSource.volume > 0) {
				// Pitch drops by 0.2 and volume by 0.5 per second, so from volume 1 the fade lasts
				// about two seconds.
				_audioSource.pitch -= Time.deltaTime * 0.2f;
				_audioSource.volume = Mathf.Clamp01(_audioSource.volume - Time.deltaTime * 0.5f);
				yield return null;
			}
		}

		private void OnDestroy() {
			Current = null;
		}
	}
}
