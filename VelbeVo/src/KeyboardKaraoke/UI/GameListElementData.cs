using KeyboardKaraoke.Core.Rhythm;
using VelbeVo.UICommon;
using UnityEngine;

namespace KeyboardKaraoke.UI
{
    class GameListElementData : MonoBehaviour, IInputScrollElementData<GameModel>
    {
        public GameModel Data { get; set; }
        /// <summary>
        /// The scroll list shows the song title as the element name.
        /// </summary>
        public string Name => Data.Title;
    }
}
