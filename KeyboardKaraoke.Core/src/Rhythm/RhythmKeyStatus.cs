using System.Collections.Generic;
using KeyboardKaraoke.Core.Display;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace KeyboardKaraoke.Core.Rhythm {
	public class RhythmKeyStatus : MonoBehaviour {
		[SerializeField]
		private KeyTextGenerator _generator;
		[SerializeField]
		private HitCalculator _hitCalculator;
		[SerializeField]
		private UnityEvent<bool> _onGameEnd;
		[SerializeField]
		private UnityEvent<GameResult> _onResult;

		public static RhythmKeyStatus Current { get; private set; }

		/// <summary>
		/// The notes that can be hit now; a note has one entry, under the model it waits for.
		/// </summary>
		private static readonly Dictionary<KeyText, RhythmKeyModel> _registered = new Dictionary<KeyText, RhythmKeyModel>();

		private RhythmKeyModel _next;
		private RhythmKeyModel _last;
		private bool _playing;

		private void Awake() {
			Current = this;
			_registered.Clear();
		}

		public void StartGame(RhythmKeyModel first) {
			_next = first;
			for (_last = first; _last.NextModel != null; _last = _last.NextModel) { }
			_playing = true;
		}

		public static void Register(RhythmKeyModel model, KeyText keyText) {
			_registered[keyText] = model;
		}

		public static void Unregister(RhythmKeyModel model, KeyText keyText) {
			_registered.Remove(keyText);
		}

		/// <summary>
		/// A key going down takes the earliest note of that key that is not a release; a key going
		/// up takes the release of that key.
		/// </summary>
		internal KeyText FindNote(Key key, bool down, out RhythmKeyModel model) {
			KeyText found = null;
			model = null;
			if (!_playing) { return null; }
			foreach (var pair in _registered) {
				if (pair.Value.Key != key || (pair.Value.Type == HitType.Release) == down) { continue; }
				if (model == null || pair.Value.HitOffset < model.HitOffset) {
					found = pair.Key;
					model = pair.Value;
				}
			}
			return found;
		}

		public void StopGame(bool success) {
			if (!_playing) { return; }
			_playing = false;
			_onGameEnd.Invoke(success);
			_onResult.Invoke(success ? _hitCalculator.GetResult() : null);
		}

		private void FixedUpdate() {
			if (!_playing) { return; }
			for (; _next != null && _next.DropOffset <= RhythmTimer.CountTotal; _next = _next.NextModel) {
				if (_next.Type != HitType.Release) {
					_generator.Generate(_next);
				}
			}
			if (RhythmTimer.CountTotal > _last.HitOffset + _last.RangeNext && !RhythmMusicPlayer.Current.IsPlaying) {
				StopGame(true);
			}
		}

		private void OnDestroy() {
			Current = null;
		}
	}
}
