// Stand-in for RenderHeads.Media.AVProVideo: MediaPlayer keeps the media it was told to open (path
// resolved as the package does) and whether it was asked to play; no video is decoded or shown.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>The full path of the open media, or null when closed.</summary>
        public string MediaPath { get; private set; }
        public bool IsPlaying { get; private set; }

        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            MediaPath = pathType == MediaPathType.RelativeToStreamingAssetsFolder
                ? System.IO.Path.Combine(Application.streamingAssetsPath, path) : path;
            IsPlaying = autoPlay;
            return !string.IsNullOrEmpty(path);
        }

        public void CloseMedia()
        {
            MediaPath = null;
            IsPlaying = false;
        }
    }
}
