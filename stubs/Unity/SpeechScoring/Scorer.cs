// Stand-in scoring core shared by the two speech SDK stand-ins (stubs/Unity/Chivox, stubs/Unity/SingSound):
// it scores 16 kHz mono audio against a reference text. Frames of 20 ms are "voiced" when loud enough
// and with few zero crossings (so silence and hiss are not); each word gets a slice of the audio (its
// voiced segment when the counts agree, else a share of the spoken span by its expected length) and
// scores the share of voiced frames in it, weighed by how well its length fits; each phoneme scores a
// sub-slice. "Which sentence was said" goes by the length of the spoken span. Phonemes come from simple spelling rules, as ipaChart codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SpeechStandIn
{
    internal sealed class ScoredWord
    {
        public string Text;
        public int Score;
        public List<KeyValuePair<string, int>> Phones = new List<KeyValuePair<string, int>>();
    }

    internal sealed class Scored
    {
        public List<ScoredWord> Words = new List<ScoredWord>();
        public int Overall, Integrity, Accuracy, Fluency;
    }

    internal static class Scorer
    {
        public const int Rate = 16000;
        const int Frame = Rate / 50;
        const float FrameSeconds = 0.02f;

        public static float[] FromPcm16(byte[] pcm)
        {
            var s = new float[pcm.Length / 2];
            for (int i = 0; i < s.Length; i++) s[i] = BitConverter.ToInt16(pcm, 2 * i) / 32768f;
            return s;
        }

        /// <summary>The first seconds of clip, mixed to mono and resampled to 16 kHz.</summary>
        public static float[] FromClip(AudioClip clip, float seconds)
        {
            if (clip == null || clip.samples == 0) return new float[0];
            int ch = Math.Max(1, clip.channels);
            var data = new float[clip.samples * ch];
            clip.GetData(data, 0);
            int frames = Math.Min(clip.samples, (int)(Math.Max(0, seconds) * clip.frequency));
            var s = new float[(int)((long)frames * Rate / clip.frequency)];
            for (int i = 0; i < s.Length; i++)
            {
                long f = (long)i * clip.frequency / Rate;
                for (int c = 0; c < ch; c++) s[i] += data[f * ch + c] / ch;
            }
            return s;
        }

        /// <summary>The words of text as written there, in order.</summary>
        public static List<string> Tokens(string text)
            => Regex.Matches(text ?? "", "[A-Za-z0-9']+").Cast<Match>().Select(m => m.Value).ToList();

        /// <summary>The sentences of a paragraph (ended by . ! ?), trimmed.</summary>
        public static List<string> Sentences(string text)
            => Regex.Matches(text ?? "", @"[^.!?]+[.!?]*").Cast<Match>().Select(m => m.Value.Trim()).Where(t => Tokens(t).Count > 0).ToList();

        static float Expected(string word) => 0.08f + 0.05f * word.Length;
        static float Expected(List<string> words) => words.Sum(Expected);
        static float Fit(float a, float b) => a <= 0 || b <= 0 ? 0 : Math.Min(a, b) / Math.Max(a, b);

        static bool[] Voicing(float[] s)
        {
            var v = new bool[s.Length / Frame];
            for (int f = 0; f < v.Length; f++)
            {
                double e = 0;
                int crossings = 0;
                for (int i = f * Frame; i < (f + 1) * Frame; i++)
                {
                    e += s[i] * s[i];
                    if (i > f * Frame && (s[i] >= 0) != (s[i - 1] >= 0)) crossings++;
                }
                v[f] = Math.Sqrt(e / Frame) > 0.02 && crossings < Frame / 4;
            }
            return v;
        }

        /// <summary>Runs of voiced frames (gaps up to 60 ms bridged, runs under 60 ms dropped) as [start, end).</summary>
        static List<(int start, int end)> Segments(bool[] v)
        {
            var runs = new List<(int start, int end)>();
            for (int f = 0; f < v.Length; f++)
            {
                if (!v[f]) continue;
                if (runs.Count > 0 && f - runs[runs.Count - 1].end <= 3) runs[runs.Count - 1] = (runs[runs.Count - 1].start, f + 1);
                else runs.Add((f, f + 1));
            }
            return runs.Where(r => r.end - r.start >= 3).ToList();
        }

        static float Share(bool[] v, float from, float to)
        {
            int a = (int)from, b = Math.Max(a + 1, (int)Math.Ceiling(to)), n = 0;
            for (int f = a; f < b && f < v.Length; f++) if (v[f]) n++;
            return (float)n / (b - a);
        }

        public static Scored Score(float[] audio, List<string> words)
        {
            var v = Voicing(audio);
            var segs = Segments(v);
            var result = new Scored();
            float span = segs.Count == 0 ? 0 : (segs[segs.Count - 1].end - segs[0].start) * FrameSeconds;
            float fit = Fit(span, Expected(words));
            float total = words.Sum(Expected), at = segs.Count == 0 ? 0 : segs[0].start;
            for (int i = 0; i < words.Count; i++)
            {
                float from, to, wordFit = fit;
                if (segs.Count == words.Count)
                {
                    from = segs[i].start;
                    to = segs[i].end;
                    wordFit = Fit((to - from) * FrameSeconds, Expected(words[i]));
                }
                else
                {
                    from = at;
                    to = at += span / FrameSeconds * Expected(words[i]) / total;
                }
                float weight = segs.Count == 0 ? 0 : 0.3f + 0.7f * wordFit;
                var w = new ScoredWord { Text = words[i], Score = (int)Math.Round(100 * Share(v, from, to) * weight) };
                var phones = Phones(words[i]);
                float step = (to - from) / phones.Count;
                for (int p = 0; p < phones.Count; p++)
                    w.Phones.Add(new KeyValuePair<string, int>(phones[p], (int)Math.Round(100 * Share(v, from + p * step, from + (p + 1) * step) * weight)));
                result.Words.Add(w);
            }
            if (words.Count == 0) return result;
            result.Accuracy = (int)Math.Round(result.Words.Average(w => w.Score));
            result.Integrity = 100 * result.Words.Count(w => w.Score >= 30) / words.Count;
            result.Fluency = (int)Math.Round(100 * fit);
            result.Overall = (int)Math.Round(0.6 * result.Accuracy + 0.2 * result.Integrity + 0.2 * result.Fluency);
            return result;
        }

        /// <summary>Which candidate sentence was said: the one whose length best fits the spoken span.</summary>
        public static int Choose(float[] audio, IList<string> candidates, out int confidence)
        {
            var segs = Segments(Voicing(audio));
            float span = segs.Count == 0 ? 0 : (segs[segs.Count - 1].end - segs[0].start) * FrameSeconds;
            int best = 0;
            float bestFit = -1;
            for (int i = 0; i < candidates.Count; i++)
            {
                float f = Fit(span, Expected(Tokens(candidates[i])));
                if (f > bestFit) { bestFit = f; best = i; }
            }
            confidence = (int)Math.Round(100 * Math.Max(0, bestFit));
            return best;
        }

        static readonly string[][] Rules =
        {
            new[] { "tch", "ch" }, new[] { "igh", "ay" }, new[] { "ear", "ia" }, new[] { "air", "ea" }, new[] { "ure", "ua" },
            new[] { "th", "th" }, new[] { "sh", "sh" }, new[] { "ch", "ch" }, new[] { "ph", "f" }, new[] { "wh", "w" },
            new[] { "ck", "k" }, new[] { "ng", "ng" }, new[] { "qu", "k w" }, new[] { "ee", "iy" }, new[] { "ea", "iy" },
            new[] { "oo", "uw" }, new[] { "ou", "aw" }, new[] { "ow", "ow" }, new[] { "oa", "ow" }, new[] { "ai", "ey" },
            new[] { "ay", "ey" }, new[] { "oi", "oy" }, new[] { "oy", "oy" }, new[] { "au", "ao" }, new[] { "aw", "ao" },
            new[] { "er", "er" }, new[] { "ir", "er" }, new[] { "ur", "er" }, new[] { "ar", "aa" }, new[] { "or", "ao" },
            new[] { "a", "ae" }, new[] { "e", "eh" }, new[] { "i", "ih" }, new[] { "o", "oh" }, new[] { "u", "ah" },
            new[] { "c", "k" }, new[] { "j", "jh" }, new[] { "q", "k" }, new[] { "x", "k s" }, new[] { "h", "hh" },
        };

        /// <summary>The word's phonemes by spelling rules (ipaChart codes); never empty.</summary>
        public static List<string> Phones(string word)
        {
            string w = Regex.Replace(word.ToLowerInvariant(), "[^a-z]", "");
            if (w.Length > 2 && w.EndsWith("e") && "aeiou".IndexOf(w[w.Length - 2]) < 0) w = w.Substring(0, w.Length - 1);
            var phones = new List<string>();
            for (int i = 0; i < w.Length;)
            {
                if (i > 0 && w[i] == w[i - 1] && "aeiou".IndexOf(w[i]) < 0) { i++; continue; }
                if (w[i] == 'y') { phones.Add(i == 0 ? "y" : "iy"); i++; continue; }
                var rule = Rules.FirstOrDefault(r => string.CompareOrdinal(w, i, r[0], 0, r[0].Length) == 0);
                if (rule == null) { phones.Add(w[i].ToString()); i++; continue; }
                phones.AddRange(rule[1].Split(' '));
                i += rule[0].Length;
            }
            if (phones.Count == 0) phones.Add("ax");
            return phones;
        }
    }
}
