/*
 * Saves a finished game's record to PlayerPrefs as JSON under the game's id, but only when it
 * beats the stored one. Null results and auto-play runs are never saved.
 */
using UnityEngine;
using KeyboardKaraoke.Core.Rhythm;

namespace KeyboardKaraoke.UI
{
    public class ResultSaver : MonoBehaviour
    {
        public void SaveResult(GameResult result)
        {
            if (result is null || RhythmTimer.Current.Environment.AutoHit)
                return;

            var rec = GameManager.Current.GetRecord();
            if (result.Record.IsNewRecord(rec))
            {
                Save(result.Record);
            }
        }

        private void Save(GameRecord record)
        {
            PlayerPrefs.SetString(GameManager.Current.GetGameId(), JsonUtility.ToJson(record));
        }
    }
}
