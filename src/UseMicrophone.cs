using UnityEngine;

/// <summary>
/// Microphone helper: whether a microphone exists, the microphone test (Init records, StopRecord
/// plays back what was heard) and, during an evaluation, the clip the engine manager records.
/// </summary>
public class UseMicrophone : Singleton<UseMicrophone>
{
    AudioClip clip;
    bool testing;
    AudioSource player;

    public bool IsAvailable()
    {
        return Microphone.devices.Length > 0;
    }

    /// <summary>Starts the test recording (the test stops it after 5 s).</summary>
    public void Init()
    {
        StopRecord();
        if (!IsAvailable()) return;
        clip = Microphone.Start(null, false, 6, 16000);
        testing = clip != null;
    }

    /// <summary>Follows an evaluation's recording (AiEngineManager records it).</summary>
    public void StartRecord(AudioClip clip)
    {
        this.clip = clip;
        testing = false;
    }

    public void StopRecord()
    {
        if (testing)
        {
            Microphone.End(null);
            if (player == null) player = new GameObject("UseMicrophone").AddComponent<AudioSource>();
            player.clip = clip;
            player.Play();
        }
        testing = false;
        clip = null;
    }
}
