/*
 * Shows the end-of-game results. Auto-play leaves straight for the menu scene, and a null result
 * opens the fail window. Otherwise DisplayResult fills the counts, notes whether the score and
 * rank beat the stored record, and activates the panel. Once the animation calls SetCounter,
 * Update counts the shown score up to the final value, then reveals the rank, its colour and the
 * new-record badges.
 */
using System.Linq;
using KeyboardKaraoke.Core.Rhythm;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace KeyboardKaraoke.UI
{
    public class ResultDisplay : MonoBehaviour
    {
        [SerializeField]
        private GameObject _failWindow;

        [SerializeField]
        private TextMeshProUGUI _perfectAmount;
        [SerializeField]
        private TextMeshProUGUI _goodAmount;
        [SerializeField]
        private TextMeshProUGUI _badAmount;
        [SerializeField]
        private TextMeshProUGUI _missAmount;
        [SerializeField]
        private TextMeshProUGUI _score;
        [SerializeField]
        private TextMeshProUGUI _rank;
        [SerializeField]
        private GameObject _scoreNew;
        [SerializeField]
        private GameObject _rankNew;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Selectable _selectable;

        private float _scoreValue;
        private float _currentDisplayScore;
        private string _rankValue;
        private Rank _rankData;
        private bool _updatingScore = false;
        /// <summary>
        /// Makes the tick sound play once per ten-percent step rather than on every frame inside
        /// that step.
        /// </summary>
        private bool _isSoundPlayedInThisPercentage = false;

        [Header("Rank Colour")]
        [SerializeReference]
        private RankEffectManager _rankEffectManager = new RankEffectManager();

        [Header("Sound effects")]
        [SerializeField]
        private AudioClip _soundCount;
        [SerializeField]
        private AudioClip _soundScore;
        [SerializeField]
        private AudioClip _soundRank;

        private bool _isNewScore;
        private bool _isNewRank;

        public void DisplayResult(GameResult result)
        {
            if (RhythmTimer.Current.Environment.AutoHit)
            {
                // Auto-play results are never shown; the scene changes straight to the menu.
                SceneManager.LoadScene("SelectMenu");
                return;
            }

            if (result is null)
            {
                _failWindow.SetActive(true);
                // Selects the fail window's first button so keyboard navigation works at once.
                _failWindow.GetComponentInChildren<Button>().Select();
                return;
            }

            _perfectAmount.text = result.PerfectNumber.ToString();
            _goodAmount.text = result.GoodNumber.ToString();
            _badAmount.text = result.BadNumber.ToString();
            _missAmount.text = result.MissNumber.ToString();

            _score.text = "";

            _rankEffectManager.Init(_rank);

            _scoreValue = result.Score;
            _rankData = result.Rank;
            _rankValue = result.Rank.ToString();

            GameRecord record = GameManager.Current.GetRecord();
            // Counts as new only if strictly greater, or if no record exists; equal values do not
            // count.
            _isNewScore = record is null || result.Record.Score > record.Score;
            _isNewRank = record is null || result.Record.Rank > record.Rank;

            gameObject.SetActive(true);

            // Gives the panel keyboard focus at once.
            _selectable.Select();
        }

        /// <summary>
        /// Called by the animation
        /// </summary>
        public void SetCounter()
        {
            _updatingScore = true;
        }

        private void Update()
        {
            if (!_updatingScore)
                return;

            // The last frame can step past the target, so the value is snapped back to the exact
            // score before display.
            if (_currentDisplayScore >= _scoreValue)
            {
                // Display final result
                _currentDisplayScore = _scoreValue;
                _updatingScore = false;

                _rank.text = _rankValue;

                if (_isNewScore)
                    _scoreNew.SetActive(true);

                _rankEffectManager.SetColor(_rankData);

                PlaySoundIncrease();

                // Tells the animator that counting is done, so its next step can start.
                _animator.SetBool("ScoreDone", true);
            }
            else if (!_isSoundPlayedInThisPercentage && (int)(_currentDisplayScore * 100) % 10 == 0)
            {
                PlaySoundIncrease();
                _isSoundPlayedInThisPercentage = true;
            }
            else if ((int)(_currentDisplayScore * 100) % 10 != 0)
            {
                // Leaving a multiple of ten re-arms the tick for the next one.
                _isSoundPlayedInThisPercentage = false;
            }

            _score.text = _currentDisplayScore.ToString("P3");

            // The shown value rises by one full unit, or 100%, per second, so a score of 0.85
            // takes about 0.85 seconds to reach.
            if (_updatingScore)
                _currentDisplayScore += Time.deltaTime;
        }

        /// <summary>
        /// Called by the animation
        /// </summary>
        public void OnAfterRank()
        {
            if (_isNewRank)
                _rankNew.SetActive(true);
        }

        public void PlaySoundCount() => SoundManager.Play(_soundCount);
        public void PlaySoundIncrease() => SoundManager.Play(_soundScore);
        public void PlaySoundRank() => SoundManager.Play(_soundRank);
    }
}
