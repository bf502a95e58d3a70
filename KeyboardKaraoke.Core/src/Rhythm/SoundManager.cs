/*
 * Plays one-shot sound effects at the saved sound volume through a static Current instance, which
 * is cleared on destroy.
 */
using KeyboardKaraoke.Core.Rhythm.Setting;
using UnityEngine;

namespace KeyboardKaraoke.Core.Rhythm {
	public class SoundManager : MonoBehaviour {
		[SerializeField]
		protected AudioSource _audio;
		public static SoundManager Current { get; private set; }

		private void Start() {
			Current = this;
			_audio.volume = AudioSetting.Current.GetVolume(AudioSettingType.Sound);
		}

		public static void Play(AudioClip clip) {
			// Calls do nothing when no instance exists, e.g. before Start or after the object is
			// destroyed.
			if (Current != null) {
				Current._audio.PlayOneShot(clip);
			}
		}

		private void OnDestroy() {
			Current = null;
		}

		public static void SetVolume(float value) {
			if (Current != null) {
				Current._audio.volume = value;
			}
		}
	}
}
