// Stand-in for UnityEngine's audio: AudioClip (samples kept), AudioSource (plays nothing; isPlaying
// lasts the clip's length in game time), AudioListener, and Microphone, which records from the WAV
// file named by the environment variable UNITY_MICROPHONE (no device when it is unset).
using System;
using System.IO;

namespace UnityEngine
{

    public class AudioClip : Object
    {
        float[] data = new float[0];
        internal AudioClip() { }

        public int samples => data.Length / channels;
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        /// <summary>Copies interleaved samples from <paramref name="offsetSamples"/> on, wrapping at the end as Unity does.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }

        /// <summary>Reads a PCM 16-bit WAV file's samples; null when the bytes are not one.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            if (wav == null || wav.Length < 12 || System.Text.Encoding.ASCII.GetString(wav, 0, 4) != "RIFF") return null;
            int ch = 0, freq = 0, bits = 0;
            for (int at = 12; at + 8 <= wav.Length;)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, at, 4);
                int size = BitConverter.ToInt32(wav, at + 4);
                if (id == "fmt ")
                {
                    int format = BitConverter.ToUInt16(wav, at + 8);
                    if (format != 1 && format != 0xFFFE) return null;
                    ch = BitConverter.ToInt16(wav, at + 10);
                    freq = BitConverter.ToInt32(wav, at + 12);
                    bits = BitConverter.ToInt16(wav, at + 22);
                }
                else if (id == "data" && bits == 16 && ch > 0)
                {
                    size = Math.Min(size, wav.Length - at - 8) / (2 * ch) * ch;
                    var clip = Create(name, size / ch, ch, freq, false);
                    for (int i = 0; i < size; i++) clip.data[i] = BitConverter.ToInt16(wav, at + 8 + 2 * i) / 32768f;
                    return clip;
                }
                at += 8 + size + (size & 1);
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt, pausedTime, oneShotUntil = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public bool isPlaying => isActiveAndEnabled && (Time.time < oneShotUntil
            || (playing && clip != null && (loop || Time.time - startedAt < clip.length)));

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!playing || clip == null) return pausedTime;
                float t = Time.time - startedAt;
                return loop && clip.length > 0 ? t % clip.length : Math.Min(t, clip.length);
            }
            set { pausedTime = value; startedAt = Time.time - value; }
        }

        public void Play() { playing = true; startedAt = Time.time; pausedTime = 0; }
        public void Stop() { playing = false; pausedTime = 0; oneShotUntil = float.NegativeInfinity; }
        public void Pause() { if (!playing) return; pausedTime = time; playing = false; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored, as nothing is played; the one-shot only keeps isPlaying true
        /// until Time.time passes the end of its clip, and Stop clears it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShotUntil = Math.Max(oneShotUntil, Time.time + clip.length);
        }
    }

    public sealed class AudioListener : Behaviour { }

    /// <summary>The one device records the WAV file named by UNITY_MICROPHONE, resampled to the asked rate and
    /// mixed to mono; the recorded position advances with the game clock or real time, whichever is ahead.</summary>
    public static class Microphone
    {
        static AudioClip recording;
        static bool looping;
        static float startGameTime;
        static System.Diagnostics.Stopwatch clock;

        static string WavPath => Environment.GetEnvironmentVariable("UNITY_MICROPHONE");
        public static string[] devices => string.IsNullOrEmpty(WavPath) ? new string[0] : new[] { Path.GetFileName(WavPath) };

        /// <summary>
        /// The device name is ignored here and in End, IsRecording and GetPosition: any name
        /// records the one WAV file, while Unity takes null as the default device and otherwise
        /// records from the named device.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (devices.Length == 0) { Debug.LogError("Microphone: no recording device (UNITY_MICROPHONE is not set)"); return null; }
            var src = File.Exists(WavPath) ? AudioClip.FromWav("wav", File.ReadAllBytes(WavPath)) : null;
            if (src == null) { Debug.LogError("Microphone: " + WavPath + " is not a readable PCM 16-bit WAV file"); return null; }
            var input = new float[src.samples * src.channels];
            src.GetData(input, 0);
            var mono = new float[lengthSec * frequency];
            for (int i = 0; i < mono.Length; i++)
            {
                long at = (long)i * src.frequency / frequency;
                if (at >= src.samples) break;
                float sum = 0;
                for (int c = 0; c < src.channels; c++) sum += input[at * src.channels + c];
                mono[i] = sum / src.channels;
            }
            // The whole file is written into the clip at Start, so GetData can read samples ahead
            // of GetPosition; a real device fills the clip only as it records.
            recording = AudioClip.Create("Microphone", mono.Length, 1, frequency, false);
            recording.SetData(mono, 0);
            looping = loop;
            startGameTime = Time.unscaledTime;
            clock = System.Diagnostics.Stopwatch.StartNew();
            return recording;
        }

        static float Elapsed => Math.Max(Time.unscaledTime - startGameTime, (float)clock.Elapsed.TotalSeconds);

        public static void End(string deviceName) => recording = null;

        public static bool IsRecording(string deviceName) => recording != null && (looping || Elapsed < recording.length);

        public static int GetPosition(string deviceName)
        {
            if (!IsRecording(deviceName)) return 0;
            int pos = (int)(Elapsed * recording.frequency);
            return looping ? pos % recording.samples : Math.Min(pos, recording.samples);
        }
    }
}
