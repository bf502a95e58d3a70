/*
 * Four grades a judged hit can get, Perfect through Miss.
 */
namespace KeyboardKaraoke.Core.Rhythm {
	public enum HitStatus {
		Perfect,
		Good,
		Bad,
		Miss
	}
}
