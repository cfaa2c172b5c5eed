/*
 * Plays one AudioSource through named clips and calls an optional callback once the chosen clip's
 * length has elapsed. Each play method stops running coroutines first, so only the latest
 * request's callback can fire, and Stop cancels both sound and callback. Awake registers the
 * component as Instance and caches the AudioSource, so it must run before any play call.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 音效播放
/// </summary>
public class GameSound : MonoBehaviour {

	public delegate void PlayEndDelegate();

	public AudioClip waitClip;

	public AudioClip winClip;

	public AudioClip loseClip;

	public AudioClip secondClip;

    public AudioClip startClip;

    protected AudioSource audioSource;

	/// <summary>
	/// Overwritten by every Awake, so the last awakened component is the one Instance returns.
	/// </summary>
	private static GameSound instance;

	public static GameSound Instance
	{
		get{
			return instance;
		}
		set{
			instance = value;
		}
	}

	// Use this for initialization
	virtual public void Awake () {
		Instance = this;
		audioSource = GetComponent<AudioSource>();
	}
	
	virtual public void Start () {
		
	}

	virtual public void PlayWaitClip(PlayEndDelegate playEnd){
		// A repeated wait request while the wait clip is still playing is ignored, keeping its
		// timing and callback.
		if (audioSource.clip == waitClip && audioSource.isPlaying) {
			return;
		}
		StopAllCoroutines();
		audioSource.clip = waitClip;
		StartCoroutine (PlaySound(playEnd));
	}

	virtual public void PlaySecondClip(PlayEndDelegate playEnd){
		StopAllCoroutines();
		audioSource.clip = secondClip;
		StartCoroutine (PlaySound(playEnd));
	}

    public void PlayStartClip(PlayEndDelegate playEnd)
    {
        StopAllCoroutines();
        audioSource.clip = startClip;
        StartCoroutine(PlaySound(playEnd));
    }

    virtual public void PlayWinClip(PlayEndDelegate playEnd){
		StopAllCoroutines();
		audioSource.clip = winClip;
		StartCoroutine (PlaySound(playEnd));
	}

	virtual public void PlayLoseClip(PlayEndDelegate playEnd){
		StopAllCoroutines();
		audioSource.clip = loseClip;
		StartCoroutine(PlaySound(playEnd));
	}

	virtual public IEnumerator PlaySound(PlayEndDelegate playEnd){
		audioSource.Play ();
		// Waits clip.length seconds of scaled time; a stopped coroutine never reaches the
		// callback.
		yield return new WaitForSeconds (audioSource.clip.length);
		if (playEnd != null) {
			playEnd ();
		}
	}

	virtual public void Stop(){
		StopAllCoroutines();
		audioSource.Stop ();
	}

	virtual public AudioSource GetAudioSource(){
		return audioSource;
	}
}
