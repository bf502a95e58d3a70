/*
 * Builds and reuses falling key notes through a Unity ObjectPool. Generate takes a note from the
 * pool and sets it up from a key model, and the pool callbacks only switch the object's active
 * state. New notes are instantiated under the target transform with the pool attached.
 */
using UnityEngine;
using UnityEngine.Pool;
using KeyboardKaraoke.Core.Rhythm;

namespace KeyboardKaraoke.Core.Display {
	public class KeyTextGenerator : MonoBehaviour {
		[SerializeField]
		private RectTransform _instanceTarget;
		[SerializeField]
		private KeyText _text;

		private ObjectPool<KeyText> _textPool;
		internal ObjectPool<KeyText> TextPool { get => _textPool; }

		private void Start() {
			// Collection check is off, the default capacity is 60 and the maximum kept size is
			// 100; released notes beyond 100 are destroyed through DestroyObj.
			_textPool = new ObjectPool<KeyText>(Create, Get, Release, DestroyObj, false, 60, 100);
		}

		private void DestroyObj(KeyText obj) {
			Destroy(obj.gameObject);
		}
		private void Release(KeyText obj) => obj.gameObject.SetActive(false);
		private void Get(KeyText obj) => obj.gameObject.SetActive(true);
		private KeyText Create() => Instantiate(_text.gameObject, _instanceTarget).GetComponent<KeyText>().SetPool(_textPool);

		internal void Generate(RhythmKeyModel model) => _textPool.Get().Init(model, _textPool);
	}
}
