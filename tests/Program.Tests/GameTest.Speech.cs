using System;
using System.IO;
using UnityEngine;

namespace Program.Tests
{
    /// <summary>Speech helpers: generated recordings for the microphone.</summary>
    public abstract partial class GameTest
    {
        /// <summary>Points the microphone at a WAV file (null: no microphone).</summary>
        protected static void Mic(string wav) => Environment.SetEnvironmentVariable("UNITY_MICROPHONE", wav);

        /// <summary>A 16 kHz mono recording: one voiced burst (a 180 Hz buzz) per word, as long as the word
        /// takes to say, with pauses between; or, with noise, hiss of the same loudness throughout.</summary>
        protected string Recording(string name, bool noise, params string[] words)
        {
            const int rate = 16000;
            var rnd = new System.Random(1);
            var samples = new System.Collections.Generic.List<short>();
            void Add(float seconds, bool voiced)
            {
                for (int i = 0; i < (int)(seconds * rate); i++)
                {
                    double t = (double)i / rate, s = 0;
                    if (noise) s = (rnd.NextDouble() * 2 - 1) * 0.4;
                    else if (voiced) for (int h = 1; h <= 4; h++) s += Math.Sin(2 * Math.PI * 180 * h * t) * 0.25 / h;
                    samples.Add((short)(s * 32767));
                }
            }
            Add(0.2f, false);
            foreach (var w in words) { Add(0.08f + 0.05f * w.Length, true); Add(0.08f, false); }
            Add(1f, false);
            string path = Path.Combine(DataDir, name + ".wav");
            using (var f = new BinaryWriter(File.Create(path)))
            {
                f.Write("RIFF"u8.ToArray()); f.Write(36 + samples.Count * 2); f.Write("WAVEfmt "u8.ToArray());
                f.Write(16); f.Write((short)1); f.Write((short)1); f.Write(rate); f.Write(rate * 2); f.Write((short)2); f.Write((short)16);
                f.Write("data"u8.ToArray()); f.Write(samples.Count * 2);
                foreach (var s in samples) f.Write(s);
            }
            return path;
        }
    }
}
