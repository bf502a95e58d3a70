/*
 * Fills the selection screen's detail fields with a game's BPM and its stored score and rank. If
 * there is no record, the score and rank fields show a placeholder.
 */
using KeyboardKaraoke.Core.Rhythm;
using TMPro;
using UnityEngine;

namespace KeyboardKaraoke.UI
{
    public class DetailDisplay : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _bpmText;
        [SerializeField]
        private TextMeshProUGUI _scoreText;
        [SerializeField]
        private TextMeshProUGUI _rankText;

        private const string _defaultText = "???";

        public void UpdateData(GameModel game, GameRecord record)
        {
            // With no game, all three fields keep their previous text.
            if (game == null)
                return;

            _bpmText.text = game.Bpm.ToString();
            if (record != null)
            {
                // "P2" shows the fraction as a percentage with two decimals in the current
                // culture's format, so 0.8765 shows as about 87.65%.
                _scoreText.text = record.Score.ToString("P2");
                _rankText.text = record.Rank.ToString();
            }
            else
            {
                _scoreText.text = _defaultText;
                _rankText.text = _defaultText;
            }
        }
    }
}
