// Stand-in for the Chivox AIEngine SDK (namespace ChivoxAIEngine): Engine, RetValue, EvalResult,
// IEvalResultListener, CHErrorCode, AIEngineUtility. AudioSrc, RecordParam and ChivoxException are
// the SDK's own files, already in src/; this assembly cannot see them, so Start takes the source as object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// listener, Feed collects the audio (16 kHz mono 16-bit PCM), Stop scores it against refText
    /// (stubs/Unity/SpeechScoring) and reports through the listener: OnEvalResult with the result
    /// in Chivox's shape, or OnError for a core type it does not know; never VAD or intensity events.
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
            // Feed mode only: the game's one caller (AiEngineManager through Aiengine1.Run) feeds the
            // audio; recorder mode (AudioSrc.InnerRecorder) has no caller and records nothing here.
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
            MemoryStream audio = pcm;
            pcm = null;
            listener = null;
            JsonData req = request["request"];
            string core = req.ContainsKey("coreType") ? req["coreType"].ToString() : "";
            string refText = req.ContainsKey("refText") ? req["refText"].ToString() : "";
            JsonData result = Evaluate(core, refText, SpeechStandIn.Scorer.FromPcm16(audio.ToArray()));
            if (result == null)
            {
                l?.OnError(t, new EvalResult { TokenID = t, Text = "{\"errId\":20000,\"error\":\"unsupported coreType: " + core + "\",\"tokenId\":\"" + t + "\"}" });
                return new RetValue();
            }
            var json = new JsonData { ["tokenId"] = t, ["recordId"] = t, ["refText"] = refText, ["params"] = request, ["result"] = result };
            l?.OnEvalResult(t, new EvalResult { TokenID = t, Text = json.ToJson() });
            return new RetValue();
        }

        /// <summary>The result object for a core type (null when unsupported), in Chivox's shape.</summary>
        static JsonData Evaluate(string core, string refText, float[] audio)
        {
            var r = new JsonData();
            switch (core)
            {
                case "en.word.score":
                {
                    var s = SpeechStandIn.Scorer.Score(audio, SpeechStandIn.Scorer.Tokens(refText));
                    r["res"] = "eng.wrd.G4.P2.N1.0.2";
                    r["pron"] = s.Accuracy;
                    r["details"] = List(s.Words.Select(w => new JsonData
                    {
                        ["char"] = w.Text, ["score"] = w.Score,
                        ["phone"] = List(w.Phones.Select(p => new JsonData { ["char"] = p.Key, ["score"] = p.Value })),
                    }));
                    return r;
                }
                case "en.sent.score":
                {
                    var s = SpeechStandIn.Scorer.Score(audio, SpeechStandIn.Scorer.Tokens(refText));
                    r["res"] = "eng.snt.G4.P2.N1.0.2";
                    r["overall"] = s.Overall;
                    r["integrity"] = s.Integrity;
                    r["accuracy"] = s.Accuracy;
                    r["fluency"] = new JsonData { ["overall"] = s.Fluency };
                    r["details"] = List(s.Words.Select(w => new JsonData { ["rawchar"] = w.Text, ["score"] = w.Score }));
                    return r;
                }
                case "en.sent.rec":
                {
                    string[] candidates = refText.Split('|');
                    int i = SpeechStandIn.Scorer.Choose(audio, candidates, out int confidence);
                    r["res"] = "eng.rec.g4.offline.0.6";
                    r["conf"] = confidence;
                    r["rec"] = candidates[i];
                    return r;
                }
                case "en.pred.exam":
                {
                    var sentences = SpeechStandIn.Scorer.Sentences(refText);
                    var s = SpeechStandIn.Scorer.Score(audio, SpeechStandIn.Scorer.Tokens(refText));
                    r["res"] = "eng.pred.aux.P2.V5.4";
                    r["overall"] = s.Overall;
                    r["integrity"] = s.Integrity;
                    r["pron"] = s.Accuracy;
                    r["fluency"] = s.Fluency;
                    int at = 0;
                    r["details"] = List(sentences.Select(text =>
                    {
                        var words = s.Words.GetRange(at, SpeechStandIn.Scorer.Tokens(text).Count);
                        at += words.Count;
                        return new JsonData
                        {
                            ["text"] = text, ["score"] = (int)Math.Round(words.Average(w => w.Score)),
                            ["words"] = List(words.Select(w => new JsonData { ["text"] = w.Text, ["score"] = w.Score })),
                        };
                    }));
                    return r;
                }
                default:
                    return null;
            }
        }

        static JsonData List(IEnumerable<JsonData> items)
        {
            var a = new JsonData();
            a.SetJsonType(JsonType.Array);
            foreach (var i in items) a.Add(i);
            return a;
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
