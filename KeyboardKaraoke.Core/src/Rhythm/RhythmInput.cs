/*
 * Each frame, once a RhythmKeyStatus exists, judges every key released or pressed this frame, a
 * release before a press of the same key. The chosen note is hit and OnDrumHit is raised; keys
 * with no matching note are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace KeyboardKaraoke.Core.Rhythm {
	public class RhythmInput : MonoBehaviour {
		public UnityEvent<RhythmInputModel> OnDrumHit;

		private void Update() {
			if (RhythmKeyStatus.Current == null) { return; }
			foreach (var key in Keyboard.current.allKeys) {
				if (key.wasReleasedThisFrame) {
					Judge(key.keyCode, false);
				}
				if (key.wasPressedThisFrame) {
					Judge(key.keyCode, true);
				}
			}
		}

		private void Judge(Key key, bool down) {
			var keyText = RhythmKeyStatus.Current.FindNote(key, down, out var model);
			if (keyText == null) { return; }
			var inputModel = new RhythmInputModel(key, model);
			keyText.Hit(inputModel);
			OnDrumHit.Invoke(inputModel);
		}
	}
}
