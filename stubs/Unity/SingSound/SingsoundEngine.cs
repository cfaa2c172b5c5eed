// Stand-in for the SingSound (先声) speech SDK: GameLink.SingsoundEngine records and evaluates one
// request at a time; SSoundEngine holds the app credentials the game fills in (appKey, secretKey).
using System;
using UnityEngine;

public class SSoundEngine
{
    public static string appKey = "";
    public static string secretKey = "";
}

namespace GameLink
{
    public class SingsoundEngine
    {
        const int Rate = 16000;
        static SingsoundEngine get;

        public static SingsoundEngine Get => get ??= new SingsoundEngine();

        /// <summary>Receives the result JSON of each Stop, or "" when the evaluation failed (on the caller's thread).</summary>
        public Action<string> CallBack { get; set; }

        string refText;
        Enum type;
        AudioClip clip;
        bool fromMicrophone;
        float started;
        int seconds;

        /// <summary>
        /// Starts a request for refText. type is the game's record type (AILayer.AiEngine.RecordType:
        /// its name WORD, SENTENCE, LIMITED or PARAGRAPH picks the core type). With clip null the
        /// engine records from the microphone for at most seconds; otherwise it evaluates clip
        /// (at most seconds of it).
        /// </summary>
        public void StartRecorded(string refText, Enum type, int seconds, AudioClip clip)
        {
            this.refText = refText;
            this.type = type;
            this.seconds = Math.Max(1, seconds);
            fromMicrophone = clip == null;
            this.clip = fromMicrophone ? Microphone.Start(null, false, this.seconds, Rate) : clip;
            started = Time.unscaledTime;
        }

        /// <summary>Ends the request and delivers its result through CallBack before returning.</summary>
        public void Stop()
        {
            if (refText == null) return;
            if (fromMicrophone) Microphone.End(null);
            refText = null;
            clip = null;
            // Scoring clip against refText/type is filled by the speech-scoring issue; until then
            // every request fails.
            CallBack?.Invoke("");
        }
    }
}
