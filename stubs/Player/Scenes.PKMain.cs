// The main scene the loading panel opens. Each area adds its objects in its own file.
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
            PKMainMyInfo(canvas);
            PKMainBooks(canvas);
        }

        /// <summary>Header, profile card, nickname, password, photo, CoreEngine and PKHint.</summary>
        static partial void PKMainProfile(GameObject canvas);
        /// <summary>Pronunciation practice (VoiceModule), the microphone test, the GameController object.</summary>
        static partial void PKMainSpeech(GameObject canvas);
        /// <summary>The PK menu and ranking boards.</summary>
        static partial void PKMainPK(GameObject canvas);
        /// <summary>Textbook choice, unlock and change.</summary>
        static partial void PKMainBooks(GameObject canvas);
        /// <summary>"My info": learning report, calendar, wrong words and questions, medals.</summary>
        static partial void PKMainMyInfo(GameObject canvas);
    }
}
