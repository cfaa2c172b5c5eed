// Stand-in for the Chivox AIEngine SDK (namespace ChivoxAIEngine): Engine, RetValue, EvalResult,
// IEvalResultListener, CHErrorCode, AIEngineUtility. AudioSrc, RecordParam and ChivoxException are
// the SDK's own files, already in src/; this assembly cannot see them, so Start takes the source as object.
using System;
using System.IO;
using LitJson;
using UnityEngine;

namespace ChivoxAIEngine
{
    public enum CHErrorCode { CH_OK = 0 }

    /// <summary>Status of an engine call: ErrID 0 is success.</summary>
    public class RetValue
    {
        public int ErrID;
        public RetValue(int errId = 0) { ErrID = errId; }
    }

    /// <summary>One engine event: the JSON text and the session it belongs to.</summary>
    public class EvalResult
    {
        public string Text { get; set; }
        public string TokenID { get; set; }
        public string RecFilePath { get; set; }
    }

    public interface IEvalResultListener
    {
        void OnBinResult(string tokenID, EvalResult result);
        void OnError(string tokenID, EvalResult result);
        void OnEvalResult(string tokenID, EvalResult result);
        void OnOther(string tokenID, EvalResult result);
        void OnSoundIntensity(string tokenID, EvalResult result);
        void OnVad(string tokenID, EvalResult result);
    }

    /// <summary>
    /// One engine; one session at a time. Start takes the request (coreType, refText) and the
    /// listener, Feed collects the audio (16 kHz mono 16-bit PCM), Stop ends the session and
    /// reports through the listener: only OnEvalResult or OnError, never VAD or intensity events.
    /// </summary>
    public class Engine
    {
        readonly JsonData config;
        JsonData request;
        IEvalResultListener listener;
        string token;
        MemoryStream pcm;

        Engine(JsonData config) { this.config = config; }

        public static void Create(JsonData cfg, Action<Engine> onOk, Action<RetValue> onFail)
        {
            onOk?.Invoke(new Engine(cfg));
        }

        public RetValue Start(object audioSrc, out string tokenId, JsonData param, IEvalResultListener l)
        {
            // Recorder mode (AudioSrc.InnerRecorder: the engine records by itself for
            // recordParam.Duration) is filled by the speech-scoring issue; audio now comes only through Feed.
            tokenId = token = Guid.NewGuid().ToString("N");
            request = param;
            listener = l;
            pcm = new MemoryStream();
            return new RetValue();
        }

        public RetValue Feed(byte[] data, int len)
        {
            if (pcm == null) return new RetValue(1);
            pcm.Write(data, 0, len);
            return new RetValue();
        }

        public RetValue Stop()
        {
            if (pcm == null) return new RetValue(1);
            IEvalResultListener l = listener;
            string t = token;
            pcm = null;
            listener = null;
            // Scoring the fed audio against request["request"] is filled by the speech-scoring
            // issue; until then every session ends with an error result.
            l?.OnError(t, new EvalResult { TokenID = t, Text = "{\"errId\":1,\"error\":\"no scorer yet\",\"tokenId\":\"" + t + "\"}" });
            return new RetValue();
        }

        public RetValue Cancel()
        {
            pcm = null;
            listener = null;
            return new RetValue();
        }

        public RetValue Destroy() => Cancel();
    }

    public static class AIEngineUtility
    {
        /// <summary>Copies StreamingAssets/fileName to persistentDataPath (when it exists) and returns the copy's path.</summary>
        public static string CopyStreamingAssets(string fileName)
        {
            string from = Path.Combine(Application.streamingAssetsPath, fileName);
            string to = Path.Combine(Application.persistentDataPath, fileName);
            if (File.Exists(from))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(from, to, true);
            }
            return to;
        }
    }
}
