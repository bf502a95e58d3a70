/*
 * Plays a hit sound chosen by grade at the saved hit volume, using a separate set of clips for
 * release hits.
 */
using KeyboardKaraoke.Core.Rhythm.Setting;
using UnityEngine;
using System;

namespace KeyboardKaraoke.Core.Rhythm {
	class RhythmHitPlayer : MonoBehaviour {
		[SerializeField]
		private AudioSource _audioSource;
		[Header("Hit")]
		[SerializeField]
        private AudioClip _perfectSound;
        [SerializeField]
        private AudioClip _goodSound;
		[SerializeField]
		private AudioClip _badSound;
		[Header("Release")]
		[SerializeField]
        private AudioClip _perfectRelease;
        [SerializeField]
		private AudioClip _goodRelease;
		[SerializeField]
		private AudioClip _badRelease;

		private AudioClip[] _soundsMap;
		private AudioClip[] _soundsMapRelease;

		private void Start() {
			_audioSource.volume = AudioSetting.Current.GetVolume(AudioSettingType.Hit);
			// Array order must match the status values (perfect, good, bad), since the status
			// indexes the arrays directly.
			_soundsMap = new AudioClip[] { _perfectSound, _goodSound, _badSound };
			_soundsMapRelease = new AudioClip[] { _perfectRelease, _goodRelease, _badRelease };
		}

		public void PlayHitSound(RhythmInputModel inputModel) {
			// A miss returns early because it has no slot in either array.
			if (inputModel.Status == HitStatus.Miss) {
				return;
			}
			AudioClip[] soundMap = inputModel.Type == HitType.Release ? _soundsMapRelease : _soundsMap;
			_audioSource.PlayOneShot(soundMap[(int)inputModel.Status]);
		}
	}
}
