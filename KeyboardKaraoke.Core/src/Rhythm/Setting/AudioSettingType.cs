/*
 * Selects which stored volume AudioSetting reads or writes.
 */
namespace KeyboardKaraoke.Core.Rhythm.Setting {
	public enum AudioSettingType {
		Bgm,
		Sound,
		Hit
	}
}
