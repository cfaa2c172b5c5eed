using System;
using UnityEngine;
using GameLink;

namespace AILayer
{
    /// <summary>
    /// Records the learner from the microphone (16 kHz mono) and has the recording scored:
    /// StopRecordInWin by the Chivox engine through Aiengine1, StopsSoundEngineRecordInWin by the
    /// SingSound engine. Either result JSON goes to CoreEngine.startEngineCallback (handled in the
    /// next CoreEngine.Update); a failed SingSound evaluation ("") to CoreEngine.ErrorCallBack.
    /// The recording is kept as ReplayClip and replayed on AudioRecorder.
    /// </summary>
    public class AiEngineManager : Singleton<AiEngineManager>
    {
        const int Rate = 16000;

        Aiengine1 chivox;
        AudioClip recording;
        float startTime;
        bool recordingNow;

        public AudioSource AudioRecorder { get; set; }
        public AudioClip ReplayClip { get; set; }

        /// <summary>Starts recording (at most seconds); onStarted runs once the microphone runs.</summary>
        public void StartRecordInWin(float seconds, Action onStarted)
        {
            StopMicrophone();
            recording = Microphone.Start(null, false, Mathf.Max(1, Mathf.CeilToInt(seconds)), Rate);
            if (recording == null) return;
            recordingNow = true;
            startTime = Time.unscaledTime;
            onStarted?.Invoke();
        }

        /// <summary>The clip being recorded (or last recorded).</summary>
        public AudioClip GetAudioClip()
        {
            return recording;
        }

        /// <summary>Ends recording and has clip (if given, else the recording) scored by Chivox.</summary>
        public void StopRecordInWin(string refText, AiEngine.RecordType type, AudioClip clip)
        {
            float seconds = TakeRecording(ref clip);
            if (chivox == null) chivox = new Aiengine1();
            CoreEngine core = CoreEngine.Get;
            // startEngineCallback may be called from any thread; CoreEngine.Update handles the result.
            Aiengine1._CallBack = json =>
            {
                if (core != null) core.startEngineCallback(json);
            };
            chivox.Run(refText, type);
            chivox.Feed(ToPcm16(clip, seconds));
            chivox.Stop();
        }

        /// <summary>Ends recording and has clip (if given, else the recording) scored by SingSound.</summary>
        public void StopsSoundEngineRecordInWin(string refText, AiEngine.RecordType type, AudioClip clip)
        {
            float seconds = TakeRecording(ref clip);
            SingsoundEngine engine = SingsoundEngine.Get;
            Action<string> keep = engine.CallBack;
            engine.CallBack = OnSingsoundResult;
            // The engine answers inside Stop, so the caller's CallBack (PKAiEngineManager) is put back after.
            engine.StartRecorded(refText, type, Mathf.Max(1, Mathf.CeilToInt(seconds)), clip);
            engine.Stop();
            engine.CallBack = keep;
        }

        public void StartPlayback()
        {
            if (AudioRecorder == null || ReplayClip == null) return;
            AudioRecorder.clip = ReplayClip;
            AudioRecorder.Play();
        }

        public void StopPlayback()
        {
            if (AudioRecorder != null) AudioRecorder.Stop();
        }

        public void DeleteEngin()
        {
            StopMicrophone();
            if (chivox != null) chivox.DeleteEngine();
            chivox = null;
        }

        /// <summary>
        /// Stops the microphone; the clip to score is clip if given, else what was recorded (cut to
        /// the time it ran). Keeps it for replay and returns its length in seconds.
        /// </summary>
        float TakeRecording(ref AudioClip clip)
        {
            bool wasRecording = recordingNow;
            float seconds = Time.unscaledTime - startTime;
            StopMicrophone();
            if (clip == null) clip = recording = wasRecording ? Cut(recording, seconds) : recording;
            ReplayClip = clip;
            return clip != null ? clip.length : 0f;
        }

        static AudioClip Cut(AudioClip clip, float seconds)
        {
            if (clip == null || clip.samples == 0) return clip;
            int frames = Mathf.Clamp((int)(seconds * clip.frequency), 1, clip.samples);
            float[] data = new float[frames * clip.channels];
            clip.GetData(data, 0);
            AudioClip cut = AudioClip.Create("Recording", frames, clip.channels, clip.frequency, false);
            cut.SetData(data, 0);
            return cut;
        }

        void StopMicrophone()
        {
            if (!recordingNow) return;
            recordingNow = false;
            Microphone.End(null);
        }

        /// <summary>Results go to CoreEngine.Update like Chivox's; a failed evaluation ("") to the error dialog.</summary>
        void OnSingsoundResult(string json)
        {
            CoreEngine core = CoreEngine.Get;
            if (core == null) return;
            if (json == "") core.ErrorCallBack(json);
            else core.startEngineCallback(json);
        }

        /// <summary>The first seconds of clip as 16 kHz mono 16-bit little-endian PCM.</summary>
        static byte[] ToPcm16(AudioClip clip, float seconds)
        {
            if (clip == null || clip.samples == 0) return new byte[0];
            int ch = Math.Max(1, clip.channels);
            float[] data = new float[clip.samples * ch];
            clip.GetData(data, 0);
            int frames = Mathf.Clamp((int)(seconds * clip.frequency), 0, clip.samples);
            int count = (int)((long)frames * Rate / clip.frequency);
            byte[] pcm = new byte[count * 2];
            for (int i = 0; i < count; i++)
            {
                int f = (int)((long)i * clip.frequency / Rate);
                float s = 0;
                for (int c = 0; c < ch; c++) s += data[f * ch + c];
                short v = (short)Mathf.Clamp(s / ch * 32767f, -32768f, 32767f);
                pcm[2 * i] = (byte)v;
                pcm[2 * i + 1] = (byte)(v >> 8);
            }
            return pcm;
        }
    }
}
