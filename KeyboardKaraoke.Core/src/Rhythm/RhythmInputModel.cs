/*
 * Grades one key input against a key model. The signed timing from the rhythm timer picks the
 * early or late range, and its absolute value as a share of that range sets the status. Miss
 * builds an ungraded miss.
 */
using System;
using UnityEngine.InputSystem;

namespace KeyboardKaraoke.Core.Rhythm {
	public struct RhythmInputModel {
		public HitStatus Status { get; }
		public Key Key { get; }
		public int Timing { get; }
		public HitType Type { get; }

		private bool _isLate;

		internal RhythmInputModel(Key key, RhythmKeyModel model) {
			this.Key = key;
			var timing = RhythmTimer.GetHitTiming(model);
			Timing = Math.Abs(timing);
			// Positive timing is late and uses RangeNext; zero or negative timing uses
			// RangeBefore.
			_isLate = timing > 0;
			int range = _isLate ? model.RangeNext : model.RangeBefore;
			Type = model.Type;

			Status = TimingToStatus(Math.Abs(timing), range);
		}

		private RhythmInputModel(Key key) {
			Key = key;
			Timing = 0;
			_isLate = false;
			Status = HitStatus.Miss;
			Type = HitType.Normal;
		}

		internal static RhythmInputModel Miss(Key key) => new RhythmInputModel(key);

		private static HitStatus TimingToStatus(int timing, int range) {
			// E.g. with a range of 20: up to 6 counts is perfect, up to 10 good, up to 14 bad, and
			// beyond that a miss.
			if (timing <= RhythmEnvironment.PerfectRange * range) {
				return HitStatus.Perfect;
			} else if (timing <= RhythmEnvironment.GoodRange * range) {
				return HitStatus.Good;
			} else if (timing <= RhythmEnvironment.BadRange * range) {
				return HitStatus.Bad;
			} else {
				return HitStatus.Miss;
			}
		}
	}
}
