/*
 * Plays looping background music, fading it in from silence to the saved BGM volume. It exposes
 * itself through a static Current so volume changes can reach it.
 */
using KeyboardKaraoke.Core.Rhythm.Setting;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KeyboardKaraoke.Core.Rhythm {
	public class BgmManager : MonoBehaviour {
		[SerializeField]
		protected AudioSource _audio;
		public static BgmManager Current { get; private set; }

		private float _targetVolume;
		private bool _isReady;

		private void Start() {
			Current = this;
			_audio.loop = true;
			_audio.volume = 0;
			_targetVolume = AudioSetting.Current.GetVolume(AudioSettingType.Bgm);
			StartCoroutine(FadeIn());
			_audio.Play();
		}
		private void OnDestroy() {
			Current = null;
		}

		public static void SetVolume(float value) {
			if (Current != null) {
				// Before the fade-in ends, the value argument is ignored and the fade target is
				// read again from the saved setting, so the fade ends at the new level.
				if (Current._isReady) {
					Current._audio.volume = value;
				} else {
					Current._targetVolume = AudioSetting.Current.GetVolume(AudioSettingType.Bgm);
				}
			}
		}

		private IEnumerator FadeIn() {
			while (_audio.volume < _targetVolume) {
				// Volume rises by half a unit per second; e.g. reaching 0.8 takes about 1.6
				// seconds.
				_audio.volume = Mathf.Min(_targetVolume, _audio.volume + Time.deltaTime * 0.5f);
				yield return new WaitForEndOfFrame();
			}

			_isReady = true;
			yield return null;
		}
	}
}
