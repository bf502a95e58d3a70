/*
 * Holds an AudioSource to the rhythm clock, which is the step count times the fixed step length.
 * Init stores the offset and stops syncing. Sync anchors the start time and seeks the source to
 * minus the offset. Each UpdateMusic call while the source plays seeks back whenever the drift
 * passes the tolerance, until Stop.
 */
using UnityEngine;

namespace KeyboardKaraoke.Core.Rhythm {
	/// <summary>
	/// Keeps the music on the rhythm timer's clock, which counts fixed steps.
	/// </summary>
	class MusicSynchronizer {
		private const float _tolerance = 0.05f;

		private readonly AudioSource _audioSource;
		private float _shift;
		private float _startTime;
		private bool _syncing;

		private static float Clock => RhythmTimer.CountTotal * Time.fixedDeltaTime;

		public MusicSynchronizer(AudioSource audioSource) {
			_audioSource = audioSource;
		}

		public void Init(float shift) {
			_shift = shift;
			_syncing = false;
		}

		public void Sync() {
			_startTime = Clock + _shift;
			_audioSource.time = -_shift;
			_syncing = true;
		}

		public void UpdateMusic() {
			if (!_syncing || !_audioSource.isPlaying) { return; }
			var time = Clock - _startTime;
			if (Mathf.Abs(_audioSource.time - time) > _tolerance) {
				_audioSource.time = time;
			}
		}

		public void Stop() {
			_syncing = false;
		}
	}
}
