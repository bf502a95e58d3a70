/*
 * Counts graded hits per status and keeps a running weighted score. It ends the game when the
 * score turns negative after enough hits. GetResult packages the counts and the score.
 */
using UnityEngine;
using UnityEngine.Events;

namespace KeyboardKaraoke.Core.Rhythm {
	class HitCalculator : MonoBehaviour {
		private int[] _statistics = new int[4];
		private int _hitCount;

		[SerializeField]
		private UnityEvent<float> _onStatusCalculated;
		[SerializeField]
		private RhythmInput _rhythmInput;
		[SerializeField]
		private RhythmKeyStatus _rhythmKeyStatus;

		public void CalculateHit(RhythmInputModel model) {
			_hitCount++;
			// The status value indexes the four counts, which GetResult reads in the order
			// perfect, good, bad, miss.
			_statistics[(int)model.Status]++;
			var score = GetScore();
			if (IsGameOver(score)) {
				_rhythmInput.OnDrumHit.RemoveListener(CalculateHit);
				_rhythmKeyStatus.StopGame(false);
				gameObject.SetActive(false);
			} else {
				_onStatusCalculated.Invoke(GetScore());
			}
		}

		public GameResult GetResult() {
			return new GameResult(_statistics[0], _statistics[1], _statistics[2], _statistics[3], GetScore());
		}

		private float GetScore() {
			if (_hitCount == 0) return 0;
			// Weights of 1, 0.5, 0.1 and -0.3 are averaged over all hits; e.g. 6 perfect and 4
			// miss give (6 - 1.2) / 10 = 0.48.
			return (_statistics[0] + _statistics[1] * 0.5f + _statistics[2] * 0.1f - _statistics[3] * 0.3f) / _hitCount;
		}

		/// <summary>
		/// More than 10 hits are required, so the first few misses alone cannot end the game.
		/// </summary>
		private bool IsGameOver(float score) => _hitCount > 10 && score < 0f;
	}
}
