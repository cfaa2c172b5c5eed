using UnityEngine;

namespace AILayer
{
    /// <summary>
    /// The "Ailas" engine. No such engine ships with the game, so none is ever created:
    /// _mAiEngine_Ailas stays null and a request fails with the error dialog.
    /// </summary>
    public class AilasAiEngineManager : Singleton<AilasAiEngineManager>
    {
        public AiEngine_Ailas _mAiEngine_Ailas;

        public void DeleteEngin()
        {
            _mAiEngine_Ailas = null;
        }

        public void StopRecordInWin(string text, AiEngine_Ailas.RecordType type, AudioClip clip)
        {
            Debug.LogWarning("No Ailas engine for: " + text);
            CoreEngine core = CoreEngine.Get;
            if (core != null) core.ErrorCallBack("Ailas");
        }
    }

    /// <summary>Wrapper of the Ailas engine; only its record type is named in the code (no member is used).</summary>
    public class AiEngine_Ailas
    {
        public enum RecordType { }
    }
}
