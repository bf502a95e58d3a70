/*
 * Drives one falling key note, which is a pooled object set up from a key model and moved down its
 * column as the rhythm timer counts. During its early hit window the note registers itself with
 * RhythmKeyStatus so that input can reach it. Hit plays particles and then either releases the
 * note or, for a hold, swaps to the paired release model and registers again. FixedUpdate fires
 * the hits itself when auto-hit is on; otherwise it drops the note past its late window and
 * reports a miss if the note was still registered. Unregister returns the object to the pool that
 * SetPool stored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Pool;
using TMPro;
using KeyboardKaraoke.Core.Rhythm;

namespace KeyboardKaraoke.Core.Display {
	public class KeyText : MonoBehaviour {
		[SerializeField]
		private TextMeshProUGUI _text;
		[SerializeField]
		private RectTransform _rectTransform;
		[SerializeField]
		private RhythmInput _rhythmInput;
		[SerializeField]
		private Image _image;
		[SerializeField]
		private EffectParticle _particles;

		private ObjectPool<KeyText> _pool;
		private RhythmKeyModel _model;

		/// <summary>
		/// _timer counts from the current model's drop offset, which moves to the release model
		/// during a hold. _positionTimer stays tied to the first drop offset, so the on-screen
		/// position does not jump.
		/// </summary>
		private int _timer {
			get => RhythmTimer.CountTotal - _model.DropOffset;
		}
		private int _positionTimer {
			get => RhythmTimer.CountTotal - _firstOffset;
		}
		private int _firstOffset;
		public static int StayFrequency => RhythmTimer.Frequency * StayTime;
		public const int StayTime = 4;
		private bool _registered = false;
		private float _anchorOffset;
		private int _length;
		private bool _autoHit;

		public KeyText SetPool(ObjectPool<KeyText> pool) {
			if (this._pool == null) {
				this._pool = pool;
			}
			_autoHit = RhythmTimer.Current.Environment.AutoHit;
			return this;
		}

		private float _anchorX;

		internal void Init(RhythmKeyModel model, ObjectPool<KeyText> pool) {
			var column = (int)model.Key;
			// Shifts the key's enum value by 11 and wraps it into 26 columns; e.g. a value of 20
			// gives (20 + 11) % 26 = 5, so the anchor x is 5/26 ≈ 0.192.
			column += 11;
			column %= 26;
			_anchorX = column / 26f;
			var v = new Vector2(_anchorX, 1);
			_rectTransform.anchorMin = v;
			_rectTransform.anchorMax = v;
			SetPool(pool);
			_model = model;
			_firstOffset = model.DropOffset;
			_registered = false;
			_text.text = model.DisplayedText.ToString();
			if (_model.Type == HitType.Press) {
				if (_model.NextModel.Type != HitType.Release) {
					throw new ArgumentException("Press found, but next isn't release");
				}
				_image.gameObject.SetActive(true);
				// The hold length in timer counts becomes a fraction of the fall span, and Update
				// raises the note's top edge by that fraction; e.g. a length of half of
				// StayFrequency gives an offset of 0.5.
				_length = model.NextModel.DropOffset - model.DropOffset;
				_anchorOffset = _length / (float)StayFrequency;
			} else {
				_anchorOffset = 0;
				_length = 0;
			}
		}

		internal void Hit(RhythmInputModel inputModel) {
			if (_model == null) { return; }
			if (_autoHit) {
				PlayEffect();
				return;
			}
			if (inputModel.Status == HitStatus.Miss) {
				UnregisterVisible();
				_particles.StopParticles();
				return;
			}
			// Only a registered note reacts. For a press, the model moves on to its release
			// partner and registers again, so the release input is graded against that model.
			if (_registered) {
				if (_model.Type != HitType.Press) {
					Unregister();
				} else {
					_model = _model.NextModel;
					RhythmKeyStatus.Register(_model, this);
				}
				PlayEffect();
			}

			void PlayEffect() {
				_particles.PlayParticles(_anchorX, inputModel);
			}
		}

		private void Update() {
			// Y falls from 1 to 0 as _positionTimer goes from 0 to StayFrequency.
			var v = new Vector2(_anchorX, 1 - _positionTimer / (float)StayFrequency);
			_rectTransform.anchorMin = v;
			v.y += _anchorOffset;
			_rectTransform.anchorMax = v;
		}

		private void FixedUpdate() {
			if (_model == null) { return; }
			if (_autoHit) {
				// Auto-hit grades at the exact hit count. A hold stays until the release count,
				// where the release model is hit and the note is returned to the pool.
				if (_timer == StayFrequency) {
					Hit(new RhythmInputModel(_model.Key, _model));
					if (_model.Type != HitType.Press) {
						Unregister();
						return;
					}
				} else if (_timer == StayFrequency + _length) {
					Hit(new RhythmInputModel(_model.NextModel.Key, _model.NextModel));
					Unregister();
					return;
				}
			} else {
				// Past the late window (plus hold length, counted from the first drop offset) the key
				// is dropped, reporting a miss only if it was still waiting for input.
				if (_positionTimer >= StayFrequency + _model.RangeNext + _length) {
					if (_registered) {
						_rhythmInput.OnDrumHit.Invoke(RhythmInputModel.Miss(_model.Key));
					}
					Unregister();
					return;
				} else if (_timer == StayFrequency - _model.RangeBefore) {
					RhythmKeyStatus.Register(_model, this);
					_registered = true;
				}
			}
		}
		/// <summary>
		/// Releases the note to the pool first. The registration and model are cleared only if the
		/// note was registered, so an unregistered note keeps its _model.
		/// </summary>
		internal void Unregister() {
			_image.gameObject.SetActive(false);
			_pool.Release(this);
			if (_registered) {
				UnregisterVisible();
			}
		}
		internal void UnregisterVisible() {
			_registered = false;
			RhythmKeyStatus.Unregister(_model, this);
			_model = null;
		}

		private void OnDestroy() {
			_registered = false;
		}
	}
}
