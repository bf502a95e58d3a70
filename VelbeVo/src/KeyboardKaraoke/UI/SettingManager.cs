/*
 * Settings panel that shows and edits volume and metronome settings. Opening the panel loads the
 * current values into the controls, turns its child interaction sounds on and plays an open sound.
 * Closing reverses this. Control changes reach the shared setting only through ChangeVolume or
 * Save, so a value left unsaved is overwritten by Load the next time the panel opens.
 */
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Rhythm.Setting;
using KeyboardKaraoke.Core.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelbeVo.UICommon;

namespace KeyboardKaraoke.UI
{
    class SettingManager : MonoBehaviour
    {
        [SerializeField]
        private Scrollbar _musicVolume;
        [SerializeField]
        private Scrollbar _soundVolume;
        [SerializeField]
        private Scrollbar _notesVolume;
        [SerializeField]
        private Toggle _isMetronome;

        private InteractionSoundPlayer[] _players;
        [SerializeField]
        private AudioClip _openSound;
        [SerializeField]
        private AudioClip _closeSound;

        void Awake()
        {
            // The true argument includes inactive children, so players under hidden parts of the
            // panel are also switched.
            _players = GetComponentsInChildren<InteractionSoundPlayer>(true);
        }

        void OnEnable()
        {
            Load();
            SetActivateStatus(true);
            SoundManager.Play(_openSound);
        }

        void OnDisable()
        {
            SetActivateStatus(false);
            SoundManager.Play(_closeSound);
        }

        void SetActivateStatus(bool status)
        {
            foreach (var p in _players)
            {
                p.Active = status;
            }
        }

        public void ChangeVolume(float value, AudioSettingType audioType)
        {
            // Writes straight to the shared setting, without touching the control values or the
            // playing audio.
            AudioSetting.Current.SetVolume(audioType, value);
        }

        public void Load()
        {
            _musicVolume.value = AudioSetting.Current.MusicVolume;
            _soundVolume.value = AudioSetting.Current.SoundVolume;
            _notesVolume.value = AudioSetting.Current.HitVolume;
            _isMetronome.isOn = AudioSetting.Current.UseMetronome;
        }

        public void Save()
        {
            AudioSetting.Current.MusicVolume = _musicVolume.value;
            AudioSetting.Current.SoundVolume = _soundVolume.value;
            AudioSetting.Current.HitVolume = _notesVolume.value;
            AudioSetting.Current.UseMetronome = _isMetronome.isOn;
            // Applies the new volumes to the sound and music managers. The metronome flag is only
            // stored.
            SoundManager.SetVolume(_soundVolume.value);
            BgmManager.SetVolume(_musicVolume.value);
        }
    }
}
