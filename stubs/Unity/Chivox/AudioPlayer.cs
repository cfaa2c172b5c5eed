// Stand-in for the Chivox SDK's ChivoxMedia.AudioPlayer: plays a recorded WAV file on an AudioSource.
using System.IO;
using System.Threading;
using UnityEngine;

namespace ChivoxMedia
{
    public class AudioPlayer
    {
        static AudioPlayer shared;

        public static AudioPlayer SharedInstance() => shared ??= new AudioPlayer();

        public AudioSource MAudioSource { get; set; }

        /// <summary>Loads the WAV file and plays it; a missing file or source plays nothing.</summary>
        public void PlayOneShot(string wavPath)
        {
            if (MAudioSource == null || string.IsNullOrEmpty(wavPath) || !File.Exists(wavPath)) return;
            WWW www = new WWW(wavPath);
            while (!www.isDone) Thread.Sleep(1);
            if (!string.IsNullOrEmpty(www.error)) return;
            MAudioSource.clip = www.GetAudioClip();
            MAudioSource.Play();
        }
    }
}
