/*
 * Moves an effect anchor sideways to a key's column and bursts particles whose count shrinks as
 * the hit grade gets worse. For a press (hold) hit it also runs a continuous emitter, which runs
 * until StopParticles or a later non-press hit stops it.
 */
using UnityEngine;
using KeyboardKaraoke.Core.Rhythm;

namespace KeyboardKaraoke.Core.Display {
	public class EffectParticle : MonoBehaviour {
		[SerializeField]
		protected RectTransform _rectTransform;
		[SerializeField]
		protected ParticleSystem _particles;
		[SerializeField]
		protected ParticleSystem _pressParticles;
		[SerializeField]
		protected RectTransform _position;

		public void PlayParticles(float pos, RhythmInputModel model) {
			var v = _rectTransform.anchorMin;
			v.x = pos;
			_rectTransform.anchorMin = v;
			_rectTransform.anchorMax = v;

			// The count is (8 - status) * 4, so lower status values give more particles; e.g.
			// status 0 emits 32 and status 2 emits 24.
			_particles.Emit((8 - (int)model.Status) * 4);
			
			if (model.Type == HitType.Press) {
				var emission = _pressParticles.emission;
				emission.rateOverTime = (8 - (int)model.Status) * 4;
				_pressParticles.Play();
			} else {
				_pressParticles.Stop();
			}
		}

		public void StopParticles() {
			_particles.Stop();
			_pressParticles.Stop();
		}
	}
}
