/*
 * Plays audio through one AudioSource on its own GameObject and exposes itself through a static
 * Instance set in OnEnable. Word clips come from AssetbundleManager.WordBundle by a cleaned word
 * name. Essay and paragraph clips come from AssetbundleManager.BookBundle by ID, and the next
 * clips are found by adding an offset to the numeric suffix of a start ID. Only OnEnable, the
 * AudioSource property and PlayByClip make sure the AudioSource exists, and the other playback
 * methods expect it to be set already.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    static AudioController instance;
    public static AudioController Instance {
        get {
            return instance;
        }

        set {
            instance = value;
        }
    }

    AudioClip soundClip;
    AudioSource audioSource;

    private void OnEnable()
    {
        instance = this;
        SetAudioSourse();
    }

    public bool isPlaying {
        get {
            return audioSource.isPlaying;
        }
    }

    public AudioSource AudioSource {
        get {
            if (audioSource == null) {
                SetAudioSourse();
            }
            return audioSource;
        }

        
    }

    public AudioClip GetWordSound(string wordName)
    {
        // Colons, apostrophes, question marks and double quotes become spaces, then slashes and
        // dots are removed, so "don't." is looked up as "don t".
        string name = Regex.Replace(wordName, @"[:'?""]", " ");
        name = Regex.Replace(name, @"[\/...]", "");

        // The null-conditional gives null when the word bundle is not loaded, while PlayWordSound
        // reads WordBundle without that check.
        soundClip = AssetbundleManager.WordBundle?.LoadAsset<AudioClip>(name);
        return soundClip;
    }

    public void PlayByClip(AudioClip audioClip)
    {
        if (audioSource == null) {
            SetAudioSourse();
        }


        if (audioClip == null)
        {
            return;
        }

        // Stopping first makes the clip restart even when the same clip is already playing.
        audioSource.Stop();
        audioSource.clip = audioClip;
        audioSource.Play();
    }

    public void PlaySound(AudioClip audioClip)
    {
        if (audioClip == null)
        {
            return;
        }
     

        audioSource.clip = audioClip;
        audioSource.Play();
    }

    public void Play() {
        audioSource.Play();
    }

    public void Stop() {
        audioSource.Stop();
    }

    void SetAudioSourse()
    {
        // An existing AudioSource is reused and one is added only if missing, so repeated calls
        // never stack components.
        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
        }
        audioSource = GetComponent<AudioSource>();
    }

    public AudioClip GetClip() {
        return audioSource.clip;
    }

    public void SetClip(AudioClip clip) {
        audioSource.clip = clip;
    }

    public void PlayWordSound(string pSoundName){
        var audioName = Tools.RemoveAudioSymbol(pSoundName);
        soundClip = AssetbundleManager.WordBundle.LoadAsset<AudioClip>(audioName);
        audioSource.clip = soundClip;
        audioSource.Play();
    }

    /// <summary>
    /// Builds the clips from offset min up to count - 1 on startAudioID, whose last two characters
    /// must be digits. With min 0 the start ID itself is added and the loop begins at 1. For
    /// example, "p08" with min 0 and count 4 gives p08, p09, p10 and p11, and offsets below 10 get
    /// a leading zero, so the second ID is p09, not p9.
    /// </summary>
    public List<AudioClip> loadEssayAudioList(string startAudioID,int min,int count)
    {
        List<AudioClip> audios = new List<AudioClip>();

        int start = min;
        if (min == 0)
        {
            audios.Add(LoadAudio(startAudioID));
            Debug.Log(startAudioID);
            start = 1;
        }


        string prefix = startAudioID.Remove(startAudioID.Length - 2);

        for (int i = start; i < count; i++)
        {

            string id="";
            int idx = (int.Parse(startAudioID.Substring(startAudioID.Length - 2))) + i;
            if (idx < 10)
            {
                id = prefix + "0" + idx;
            }
            else
            {
                id = prefix + idx;
            }

            Debug.Log(id);
            audios.Add(LoadAudio(id));
        }
        Debug.Log(audios.Count);
        return audios;
    }

    /// <summary>
    /// Uses the same scheme with a four-digit suffix padded by the "0000" format, so "s0098" with
    /// min 0 and count 3 gives s0098, s0099 and s0100.
    /// </summary>
    public List<AudioClip> loadBBCEssayAudioList(string startAudioID, int min, int count)
    {
        List<AudioClip> audios = new List<AudioClip>();

        int start = min;
        if (min == 0)
        {
            audios.Add(LoadAudio(startAudioID));
            Debug.Log(startAudioID);
            start = 1;
        }


        string prefix = startAudioID.Remove(startAudioID.Length - 4);

        for (int i = start; i < count; i++)
        {

            string id = "";
            int idx = (int.Parse(startAudioID.Substring(startAudioID.Length - 4))) + i;
            id = prefix + idx.ToString("0000");

            Debug.Log(id);
            audios.Add(LoadAudio(id));
        }
 
        return audios;
    }

    //遍历段落音频
    public void loadEssayAudio(string startAudioID,int tIdx) {
        // Plays the single clip at offset tIdx from startAudioID, with the same two-digit suffix
        // rule as loadEssayAudioList.
        string prefix = startAudioID.Remove(startAudioID.Length - 2);
        string id = "";
        int idx = (int.Parse(startAudioID.Substring(startAudioID.Length - 2))) + tIdx;
        if (idx < 10)
        {
            id = prefix + "0" + idx;
        }
        else
        {
            id = prefix + idx;
        }
        soundClip = LoadAudio(id);
        Debug.Log(id);
        audioSource.clip = soundClip;
        audioSource.Play();
    }

    public void loadBBCEssayAudio(string startAudioID, int tIdx)
    {
        string prefix = startAudioID.Remove(startAudioID.Length - 4);
        // This is the four-digit form of the same offset, so "s0007" with tIdx 5 gives s0012.
        string id = prefix+ (int.Parse(startAudioID.Substring(startAudioID.Length - 4)) + tIdx).ToString("0000");

        soundClip = LoadAudio(id);
        Debug.Log(id);
        audioSource.clip = soundClip;
        audioSource.Play();
    }

    public AudioClip LoadAudio(string id) {
       // An unknown ID makes LoadAsset return null, and the list methods add that null to their
       // result.
       return AssetbundleManager.BookBundle.LoadAsset<AudioClip>(id);
    }

}
