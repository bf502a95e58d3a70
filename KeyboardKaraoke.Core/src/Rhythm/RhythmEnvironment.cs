/*
 * Checks a song's timing settings and derives the beat interval. The fixed step must be at most
 * about 15 ms and the BPM must lie in 80–240. One beat divided by the maximum text per block must
 * leave at least 0.05 seconds per item.
 */
using System;
using UnityEngine;

namespace KeyboardKaraoke.Core.Rhythm {
	public class RhythmEnvironment {
		public const int MinBpm = 80;
		public const int MaxBpm = 240;
		public const int MaxStartTime = 100;
		private const float _minSeconds = .05F;

		public readonly float InputInterval;
		public readonly float HalfInputInterval;

		/// <summary>
		/// Fractions of a key's timing range that set the limits for perfect, good and bad hits.
		/// </summary>
		public const float PerfectRange = 0.3f;
		public const float GoodRange = .5f;
		public const float BadRange = .7f;

		public readonly bool AutoHit;

		public RhythmEnvironment(int bpm, int maxLength, bool autoHit = false) {
			if (Time.fixedUnscaledDeltaTime > 0.015000001F) {
				throw new InvalidOperationException("Internal Error: Allowed seconds range is too fast, cannot cover real seconds. Check settings to change fixedupdate time, or adjust the variables.");
			}
			if (!IsValidBpm(bpm)) {
				throw new FormatException($"Invalid BPM range {bpm}. BPM must be range of {MinBpm} - {MaxBpm}.");
			}
			// Seconds per beat; e.g. 120 BPM gives 0.5 s and a half interval of 0.25 s. With
			// maxLength 8 the per-item interval is 0.0625 s, which passes.
			InputInterval = 60f / bpm;
			HalfInputInterval = InputInterval / 2f;
			var minInterval = InputInterval / maxLength;
			if (minInterval < _minSeconds) {
				throw new FormatException($"Minimal interval is too short ({minInterval}), less than {_minSeconds}. Try reducing max text per block (currently {maxLength}).");
			}
			AutoHit = autoHit;
		}

		public static bool IsValidBpm(int bpm) {
			return bpm >= MinBpm && bpm <= MaxBpm;
		}
	}
}
