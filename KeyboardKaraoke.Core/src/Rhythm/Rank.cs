/*
 * Result ranks, declared so their numeric value rises from F to P.
 */
namespace KeyboardKaraoke.Core.Rhythm {
	public enum Rank {
		F,
		D,
		C,
		B,
		A,
		S,
		P
	}
}
