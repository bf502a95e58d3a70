/*
 * Plays an interaction sound through SoundManager, but only while Active is set. Active starts
 * false and becomes true at Start when auto start is checked, or when other code sets it.
 * Subclasses supply the clip: the scroll player always returns the same clip, and the toggle
 * player chooses the on or off clip from the value last passed to PlayToggleSound.
 */
using UnityEngine;
using KeyboardKaraoke.Core.Rhythm;

namespace VelbeVo.UICommon
{
    public abstract class InteractionSoundPlayer : MonoBehaviour
    {
        [SerializeField] private bool _autoStart = false;
        public bool Active { get; set; } = false;

        protected abstract AudioClip _audioClip { get; }

        private void Start()
        {
            if(_autoStart)
            {
                Active = true;
            }
        }

        public void PlaySound()
        {
            if (Active)
            {
                SoundManager.Play(_audioClip);
            }
        }
    }

    public class ScrollSoundPlayer : InteractionSoundPlayer
    {
        [SerializeField] private AudioClip _scrollSound;
        protected override AudioClip _audioClip => _scrollSound;
    }

    public class ToggleSoundPlayer : InteractionSoundPlayer
    {
        [SerializeField] AudioClip _onToggleSound;
        [SerializeField] AudioClip _offToggleSound;
        bool _isOn = false;

        protected override AudioClip _audioClip
        {
            get
            {
                if(!_isOn)
                {
                    return _offToggleSound;
                }
                return _onToggleSound;
            }
        }

        public void PlayToggleSound(bool isOn)
        {
            // Stored before playing so that the clip getter sees the new value.
            _isOn = isOn;
            PlaySound();
        }
    }
}
