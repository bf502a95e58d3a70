/*
 * Shows the difference between the scaled and unscaled fixed time step as text, coloured early,
 * late or neutral by its sign.
 */
using KeyboardKaraoke.Core.Rhythm.Setting;
using TMPro;
using UnityEngine;

namespace KeyboardKaraoke.Core.Rhythm {
	public class DisplayDelay : MonoBehaviour {
		[SerializeField]
		private TextMeshProUGUI _text;

		[Header("Colors")]
		[SerializeField]
		private Color _neutral;
		[SerializeField]
		private Color _early;
		[SerializeField]
		private Color _late;

		public void PrintDelay() {
			var delay = Time.fixedDeltaTime - Time.fixedUnscaledDeltaTime;
			_text.text = delay.ToString("0.00000");
			Color color;
			// Differences within ±0.0001 seconds count as neutral.
			if (delay < -0.0001f) {
				color = _early;
			} else if (delay > 0.0001f) {
				color = _late;
			} else {
				color = _neutral;
			}
			_text.color = color;
		}
	}
}
