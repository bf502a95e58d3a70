/*
 * When its list row is selected, sends the game model given to Init, together with the record that
 * model returns, to the detail display. Init must run before selection for anything to happen.
 */
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    /// <summary>
    /// 楽曲リストの一つ分の固有データ。表示や選択時のリアクションを決める。
    /// </summary>
    public class GameListItem : MonoBehaviour, ISelectHandler
    {
        [SerializeField] private InputScrollElement _element = null;
        private GameModel _gameModel = null;
        private DetailDisplay _display = null;

        public void Init(DetailDisplay display, GameModel model)
        {
            _display = display;
            _gameModel = model;
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Rows that are selected before Init has supplied a display are ignored.
            if (_display == null) return;
            _display.UpdateData(_gameModel, _gameModel.GetRecord());
        }
    }
}
