// Stand-in for the SingSound (先声) speech SDK: GameLink.SingsoundEngine records and evaluates one
// request at a time; SSoundEngine holds the app credentials the game fills in (appKey, secretKey).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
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

        /// <summary>
        /// Ends the request, scores the audio against refText (stubs/Unity/SpeechScoring) and
        /// delivers the result in SingSound's shape through CallBack before returning; "" when there
        /// was no audio (no microphone) or the record type is not one it scores.
        /// </summary>
        public void Stop()
        {
            if (refText == null) return;
            float length = fromMicrophone ? Math.Min(seconds, Time.unscaledTime - started) : seconds;
            if (fromMicrophone) Microphone.End(null);
            string text = refText, kind = type?.ToString();
            AudioClip audio = clip;
            refText = null;
            clip = null;
            CallBack?.Invoke(audio == null ? "" : Evaluate(text, kind, SpeechStandIn.Scorer.FromClip(audio, length)));
        }

        static string Evaluate(string refText, string kind, float[] audio)
        {
            string core = kind == "WORD" ? "en.word.score" : kind == "SENTENCE" ? "en.sent.score"
                : kind == "LIMITED" ? "en.pcha.score" : kind == "PARAGRAPH" ? "en.pred.score" : null;
            if (core == null) return "";
            var request = new JsonData { ["coreType"] = core, ["refText"] = refText };
            var r = new JsonData();
            var words = SpeechStandIn.Scorer.Tokens(refText);
            if (core == "en.word.score")
            {
                var s = SpeechStandIn.Scorer.Score(audio, words);
                r["overall"] = s.Accuracy;
                r["pron"] = s.Accuracy;
                r["details"] = List(s.Words.Select(w => new JsonData
                {
                    ["char"] = w.Text, ["score"] = w.Score,
                    ["phone"] = List(w.Phones.Select(p => new JsonData { ["char"] = Own(p.Key), ["score"] = p.Value })),
                }));
            }
            else if (core == "en.sent.score")
            {
                var s = SpeechStandIn.Scorer.Score(audio, words);
                r["overall"] = s.Overall;
                r["integrity"] = s.Integrity;
                r["accuracy"] = s.Accuracy;
                r["fluency"] = new JsonData { ["overall"] = s.Fluency };
                r["details"] = List(s.Words.Select(w => new JsonData { ["char"] = w.Text, ["score"] = w.Score }));
            }
            else if (core == "en.pcha.score")
            {
                string[] candidates = refText.Split('|');
                request["lm"] = List(candidates.Select(c => new JsonData { ["text"] = c }));
                int i = SpeechStandIn.Scorer.Choose(audio, candidates, out int confidence);
                var s = SpeechStandIn.Scorer.Score(audio, SpeechStandIn.Scorer.Tokens(candidates[i]));
                r["overall"] = (int)Math.Round(s.Overall * confidence / 100.0);
                r["index"] = i + 1;
            }
            else
            {
                var s = SpeechStandIn.Scorer.Score(audio, words);
                r["overall"] = s.Overall;
                r["integrity"] = s.Integrity;
                r["pron"] = s.Accuracy;
                r["fluency"] = s.Fluency;
                int at = 0;
                r["details"] = List(SpeechStandIn.Scorer.Sentences(refText).Select(sentence =>
                {
                    var part = s.Words.GetRange(at, SpeechStandIn.Scorer.Tokens(sentence).Count);
                    at += part.Count;
                    return new JsonData
                    {
                        ["text"] = sentence, ["score"] = (int)Math.Round(part.Average(w => w.Score)),
                        ["snt_details"] = List(part.Select(w => new JsonData { ["char"] = w.Text, ["score"] = w.Score })),
                    };
                }));
            }
            string id = Guid.NewGuid().ToString("N");
            return new JsonData { ["recordId"] = id, ["tokenId"] = id, ["refText"] = refText, ["params"] = new JsonData { ["request"] = request }, ["result"] = r }.ToJson();
        }

        /// <summary>SingSound's own symbols for a few phonemes (the game maps them back).</summary>
        static string Own(string phone) => phone == "ua" ? "ur" : phone == "oh" ? "oo" : phone == "ia" ? "ir" : phone == "ea" ? "ar" : phone;

        static JsonData List(IEnumerable<JsonData> items)
        {
            var a = new JsonData();
            a.SetJsonType(JsonType.Array);
            foreach (var i in items) a.Add(i);
            return a;
        }
    }
}
