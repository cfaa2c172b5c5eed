/*
 * A UI widget that shows an optional title and runs a fixed five-second microphone recording. Show
 * resets the recording flag before showing the widget. StartRecord initializes the shared
 * UseMicrophone instance, sets the flag and starts a coroutine that stops the recording after five
 * seconds.
 */
using DevionGames.UIWidgets;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(AudioListener))]
public class MicphoneCheckCtrl : UIWidget
{
    public bool autoClose = true;

    [Header("Reference")]
    public Text title;
    private bool isRecording = false;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void Show(string title)
    {
        if (this.title != null)
        {
            if (!string.IsNullOrEmpty(title))
            {
                this.title.text = title;
                this.title.gameObject.SetActive(true);
            }
            else
            {
                this.title.gameObject.SetActive(false);
            }
        }
        isRecording = false;
        base.Show();
    }

    public void StartRecord()
    {
        Debug.Log("开始录音");
        UseMicrophone.Instance.Init();
        isRecording = true;
        StartCoroutine(RecordCoroutines());
    }

    /// <summary>
    /// The flag is cleared only after the wait. Calling StartRecord again before then starts a
    /// second coroutine, and the first one to finish stops the recording.
    /// </summary>
    IEnumerator RecordCoroutines()
    {
        yield return new WaitForSeconds(5);
        isRecording = false;
        UseMicrophone.Instance.StopRecord();
    }
}
