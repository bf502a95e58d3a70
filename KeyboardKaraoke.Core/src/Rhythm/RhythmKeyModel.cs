/*
 * Describes one note: its key, display character, drop time and early and late grading ranges.
 * Linking a next note narrows both ranges to half the gap between the two notes.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace KeyboardKaraoke.Core.Rhythm {
	public class RhythmKeyModel {
		public readonly Key Key;
		/// <summary>Time when to display</summary>
		public int DropOffset { get; set; }
		/// <summary>Time when the key object reaches by the mouse</summary>
		public int HitOffset {
			get => DropOffset + Display.KeyText.StayFrequency;
		}
		public int RangeBefore { get; set; }
		public int RangeNext { get; set; }
		public readonly char DisplayedText;
		public HitType Type { get; private set; }
		private RhythmKeyModel _nextModel;

		public RhythmKeyModel NextModel {
			get => _nextModel;
			set {
				// Only the first assignment takes effect. E.g. with range 30 and a next note
				// dropping 40 counts later, RangeNext becomes 20 and then both ranges become
				// min(30, 20) = 20. A negative starting RangeBefore is first replaced by the half
				// gap.
				if (_nextModel == null) {
					_nextModel = value;
					RangeNext = (_nextModel.DropOffset - DropOffset) / 2;
					if (RangeBefore < 0) {
						RangeBefore = RangeNext;
					}
					RangeNext = RangeBefore = Mathf.Min(RangeBefore, RangeNext);
				}
			}
		}

		public RhythmKeyModel(Key key, int offset, int range, char displayedText, HitType type = HitType.Normal) {
			if (key == Key.None) throw new InvalidOperationException("Key cannot be none value");
			Key = key;
			DropOffset = offset;
			RangeBefore = RangeNext = range;
			DisplayedText = displayedText;
			Type = type;
		}

		public void SetPress() {
			Type = HitType.Press;
		}
	}
}
