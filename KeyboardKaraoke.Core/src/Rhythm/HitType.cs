/*
 * Kinds of note hit; NotationEnd shares the value of Release.
 */
namespace KeyboardKaraoke.Core.Rhythm {
	public enum HitType {
		Normal,
		Press,
		Release,
		NotationEnd = Release
	}
}
