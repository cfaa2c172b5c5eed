using UnityEngine;

/// <summary>
/// Microphone helper: whether a microphone exists, the microphone test (Init records, StopRecord
/// plays back what was heard) and, during an evaluation, the clip the engine manager records.
/// </summary>
public class UseMicrophone : Singleton<UseMicrophone>
{
    AudioClip clip;
    bool testing;
    float startTime;
    AudioSource player;

    public bool IsAvailable()
    {
        return Microphone.devices.Length > 0;
    }

    /// <summary>Starts the test recording (the test stops it after 5 s); without a microphone the hall's dialog says so.</summary>
    public void Init()
    {
        StopRecord();
        if (!IsAvailable())
        {
            PKGameHallCtrl hall = Object.FindObjectOfType<PKGameHallCtrl>();
            if (hall != null)
                hall.micDialogueBox.Show("麦克风", "检测到麦克风不可用，请检查麦克风设备是否可以正常使用。", "确定");
            return;
        }
        clip = Microphone.Start(null, false, 6, 16000);
        testing = clip != null;
        startTime = Time.unscaledTime;
    }

    /// <summary>Follows an evaluation's recording (AiEngineManager records it).</summary>
    public void StartRecord(AudioClip clip)
    {
        this.clip = clip;
        testing = false;
    }

    /// <summary>Ends the test recording and plays back the part recorded.</summary>
    public void StopRecord()
    {
        if (testing)
        {
            Microphone.End(null);
            int frames = Mathf.Clamp((int)((Time.unscaledTime - startTime) * clip.frequency), 1, clip.samples);
            float[] data = new float[frames * clip.channels];
            clip.GetData(data, 0);
            AudioClip heard = AudioClip.Create("MicrophoneTest", frames, clip.channels, clip.frequency, false);
            heard.SetData(data, 0);
            if (player == null) player = new GameObject("UseMicrophone").AddComponent<AudioSource>();
            player.clip = heard;
            player.Play();
        }
        testing = false;
        clip = null;
    }
}
