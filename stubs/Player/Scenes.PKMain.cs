// The main scene the loading panel opens. Each area adds its objects in its own file (the textbook
// and "My info" panels are the homeland's: Scenes.BeldeMex.Books.cs, Scenes.BeldeMex.MyInfo.cs).
using UnityEngine;
using UnityEngine.EventSystems;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static void PKMain()
        {
            Root("EventSystem", typeof(EventSystem));
            var canvas = Root("Canvas", typeof(Canvas));
            PKMainProfile(canvas);
            PKMainSpeech(canvas);
            PKMainPK(canvas);
        }

        /// <summary>Header, profile card, nickname, password, photo, CoreEngine and PKHint.</summary>
        static partial void PKMainProfile(GameObject canvas);
        /// <summary>Pronunciation practice (VoiceModule), the GameController object.</summary>
        static partial void PKMainSpeech(GameObject canvas);
        /// <summary>The PK menu and ranking boards.</summary>
        static partial void PKMainPK(GameObject canvas);
    }
}
