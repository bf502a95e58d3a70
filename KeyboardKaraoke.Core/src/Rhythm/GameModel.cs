/*
 * Holds a song's settings and the scoring records built from a play. GameResult stores hit counts
 * and a score and builds a GameRecord, which grades the score into a rank. A stored record is read
 * back from PlayerPrefs as JSON under the song's id.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KeyboardKaraoke.Core.Rhythm {
	public class GameModel {
		public readonly int Bpm;
		public readonly int StartOffset;
		public readonly string Title;
		public readonly string Id;
		public readonly string FullPath;

		public GameModel(string title, int bpm, int startOffset, string id, string fullPath) {
			Title = title;
			Bpm = bpm;
			StartOffset = startOffset;
			Id = id;
			FullPath = fullPath;
		}

		/// <summary>
		/// JsonUtility fills the private serialized fields _rank and _score.
		/// </summary>
		public GameRecord GetRecord() =>
			JsonUtility.FromJson<GameRecord>(PlayerPrefs.GetString(Id));
	}

	[Serializable]
	public class GameRecord {
		[SerializeField]
		private Rank _rank;
		[SerializeField]
		private float _score;

		public Rank Rank { get => _rank; }
		public float Score { get => _score; }

		public GameRecord(float score) {
			_score = score;
			_rank = CalculateRank();
		}

		/// <summary>
		/// Thresholds: below 0.1 is F, below 0.4 D, below 0.6 C, below 0.8 B, below 0.9 A, below
		/// 0.99 S and below 1.01 P; e.g. 0.85 gives A, and negative scores fall to F.
		/// </summary>
		private Rank CalculateRank() {
			Rank rank;
			if (Score < 0.8f) {
				if (Score < .4f) {
					if (Score < .1f) {
						rank = Rank.F;
					} else {
						rank = Rank.D;
					}
				} else if (Score < .6f) {
					rank = Rank.C;
				} else {
					rank = Rank.B;
				}
			} else if (Score < .99f) {
				if (Score < .9f) {
					rank = Rank.A;
				} else {
					rank = Rank.S;
				}
			} else if (Score < 1.01f) {
				rank = Rank.P;
			} else {
				// Scores of 1.01 or more throw instead of getting a rank.
				throw new ArgumentException($"Invalid score value {Score}");
			}
			return rank;
		}

		/// <summary>
		/// A missing (null) old record always counts as beaten; otherwise only a strictly higher
		/// score counts as new.
		/// </summary>
		public bool IsNewRecord(GameRecord old) {
			if (old == null) {
				return true;
			} else {
				return Score > old.Score;
			}
		}
	}
	public class GameResult {
		public readonly int PerfectNumber;
		public readonly int GoodNumber;
		public readonly int BadNumber;
		public readonly int MissNumber;
		public readonly float Score;

		public GameRecord Record { get; }
		public Rank Rank { get => Record.Rank; }

		public GameResult(int perfectNumber, int goodNumber, int badNumber, int missNumber, float score) {
			PerfectNumber = perfectNumber;
			GoodNumber = goodNumber;
			BadNumber = badNumber;
			MissNumber = missNumber;
			Score = score;
			Record = new GameRecord(score);
		}
	}
}
