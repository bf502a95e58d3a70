/*
 * Holds the volume and metronome settings in one lazily created instance. They are read from
 * PlayerPrefs when that instance is first made, defaulting to 1 for each volume and to metronome
 * off. Each setter stores the new value and writes it straight back to PlayerPrefs. GetVolume and
 * SetVolume route an AudioSettingType to the matching property, with Hit and any unknown value
 * going to HitVolume.
 */
using UnityEngine;

namespace KeyboardKaraoke.Core.Rhythm.Setting {
	public class AudioSetting {
		private const string _musicKey = "musicVolume";
		private const string _soundKey = "soundVolume";
		private const string _hitKey = "hitVolume";
		private const string _metronomeKey = "useMetronome";

		private static AudioSetting _current;
		public static AudioSetting Current => _current ??= new AudioSetting();

		private float _musicVolume = PlayerPrefs.GetFloat(_musicKey, 1);
		private float _soundVolume = PlayerPrefs.GetFloat(_soundKey, 1);
		private float _hitVolume = PlayerPrefs.GetFloat(_hitKey, 1);
		private bool _useMetronome = PlayerPrefs.GetInt(_metronomeKey, 0) == 1;

		public float MusicVolume {
			get => _musicVolume;
			set => PlayerPrefs.SetFloat(_musicKey, _musicVolume = value);
		}
		public float SoundVolume {
			get => _soundVolume;
			set => PlayerPrefs.SetFloat(_soundKey, _soundVolume = value);
		}
		public float HitVolume {
			get => _hitVolume;
			set => PlayerPrefs.SetFloat(_hitKey, _hitVolume = value);
		}
		public bool UseMetronome {
			get => _useMetronome;
			// Stored as 1 for on and 0 for off; on loading, only exactly 1 counts as on.
			set => PlayerPrefs.SetInt(_metronomeKey, (_useMetronome = value) ? 1 : 0);
		}

		public float GetVolume(AudioSettingType type) => type switch {
			AudioSettingType.Bgm => MusicVolume,
			AudioSettingType.Sound => SoundVolume,
			_ => HitVolume
		};

		public void SetVolume(AudioSettingType type, float value) {
			switch (type) {
				case AudioSettingType.Bgm:
					MusicVolume = value;
					break;
				case AudioSettingType.Sound:
					SoundVolume = value;
					break;
				default:
					HitVolume = value;
					break;
			}
		}
	}
}
