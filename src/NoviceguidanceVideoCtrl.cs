/*
 * Plays the novice guidance video from StreamingAssets while the object is enabled, silencing
 * background music if it was playing and restoring it on disable.
 */
using RenderHeads.Media.AVProVideo;
using BeldeMex;
using UnityEngine;

public class NoviceguidanceVideoCtrl : MonoBehaviour
{
    public MediaPlayer mediaPlayer;
    private bool isAudioPlay = false;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        // Remembered so OnDisable turns music back on only when it was playing before the video.
        isAudioPlay = BeldeMexManager.Get.bgMusic.isPlaying;
        if (isAudioPlay)
        {
            BeldeMexManager.Get.ShowAudioSet(false);
        }

        mediaPlayer.OpenMedia(MediaPathType.RelativeToStreamingAssetsFolder,
            "Novice guidance.mp4", true);
    }

    private void OnDisable()
    {
        if (isAudioPlay)
        {
            BeldeMexManager.Get.ShowAudioSet(isAudioPlay);
        }

        mediaPlayer.CloseMedia();
    }
}
