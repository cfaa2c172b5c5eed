/*
 * Asks the server for the current version at startup and decides which update dialog the player
 * sees. The response's data.version object is read into PkVerData. System.Version comparisons of
 * the installed, latest and minimum versions decide whether the update and close buttons show and
 * whether the notes bar opens. A scheduled update date is kept in the static Time_up, and the
 * login screen polls IsStick every frame so the stick bar appears from ten minutes before that
 * time onward.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PKUpdate : MonoBehaviour
{

    public GameObject UpdateBar;
    public GameObject NoUpdateBar;
    public GameObject Btn_Close;
    public GameObject Btn_Update;

    private static GameObject StickBar;
    public Text UpTime;//更新时间
    public TextMeshProUGUI UpEssay;//更新内容
    public AIAndroid.ADVerManager adVerManager;

    public static PKVersion PkVerData;
    /// <summary>
    /// Year 1 marks that no update is scheduled; VerUpdate replaces it when the server sends a
    /// nextUpdateDate.
    /// </summary>
    private static DateTime Time_up = new DateTime(1, 1, 1);//目标时间

    private List<string> storeList = new List<string> { "com.tencent.android.qqdownloader", "com.huawei.appmarket", "com.pp.assistant" };//可引导下载应用市场包名列表

    private static TimeSpan Time_Span;
    
    /// <summary>
    /// True from 600 seconds before Time_up onward. Example: with a target of 12:00, at 11:50 the
    /// span is -600 seconds and this returns true, while at 11:49 it returns false.
    /// </summary>
    public static bool IsUpdate
    {
        get
        {
            if(Time_up.Year != 1)
            {
                Time_Span = DateTime.Now - Time_up;
                if (Time_Span.TotalSeconds >= -600)
                    return true;
            }
            return false;
        }
    }
    private void Start()
    {
        // StickBar is static and assigned here, so IsStick depends on this Start having run.
        // IsUpdate stays false until VerUpdate sets Time_up, which only happens after this line.
        StickBar = transform.GetChild(0).GetChild(1).gameObject;
        StartCoroutine(VerUpdate());
    }

    public static void IsStick()
    {
        if (IsUpdate)
        {
            StickBar.SetActive(true);
        }
    }

    IEnumerator VerUpdate(System.Action action = null)
    {        
        WWW www = new WWW("https://game.example/ai/aisys/game/ver");
        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            Debug.Log("版本更新获取失败！");
        }
        else
        {
            Debug.Log(www.text);
            // The version object is re-serialised with LitJson and then read by JsonUtility, so
            // the PKVersion field names must match its keys.
            PkVerData = JsonUtility.FromJson<PKVersion>(JsonMapper.ToObject(www.text)["data"]["version"].ToJson());
            Version appver = DisVer(Application.version);//本地版本
            Version Ver = DisVer(PkVerData.version);//最新版
            Version MinVer = DisVer(PkVerData.miniVer);//最低版本

            if (appver.Equals(Ver))//最新
            {
                Btn_Close.gameObject.SetActive(true);
                if (PkVerData.nextUpdateDate != -1)
                {
                    Debug.Log("有版本更新预告！");
                    Time_up = Tools.GetDateTime(PkVerData.nextUpdateDate.ToString());
                    // UpdateHint makes the announcement open once per installed version.
                    if (!PlayerPrefs.HasKey("UpdateHint"))
                    {
                        PlayerPrefs.SetString("UpdateHint", "");
                    }
                    if (!PlayerPrefs.GetString("UpdateHint").Equals(Application.version))
                    {
                        UpdateShow();
                        PlayerPrefs.SetString("UpdateHint", Application.version);
                    }
                }
                // On the first run VerHint is seeded with the current version so the notes do not
                // show; after the app version changes, they open once.
                if (!PlayerPrefs.HasKey("VerHint"))
                {
                    PlayerPrefs.SetString("VerHint", Application.version);
                }
                if (!PlayerPrefs.GetString("VerHint").Equals(Application.version))
                {
                    UpdateShow();
                    PlayerPrefs.SetString("VerHint", Application.version);
                }

                action?.Invoke();
            }
            else
            {
                UnityEngine.Debug.Log("版本可更新！");
                if (appver < Ver)
                {
                    Btn_Update.gameObject.SetActive(true);
                }
                // Below the minimum version the close button stays hidden, so the dialog cannot be
                // dismissed. An installed version newer than the server's gets no update button
                // and no notes.
                if (appver >= MinVer)
                {
                    Btn_Close.gameObject.SetActive(true);
                }
                if (appver < Ver)
                {
                    UpdateShow();
                }
            }
        }
    }

    void UpdateShow()
    {
        // A link of -1 means there are no notes, so nothing opens; a nowDate of -1 leaves the date
        // row unchanged.
        if (PkVerData.link != "-1")
        {
            if (PkVerData.nowDate != "-1")
            {
                UpTime.transform.parent.gameObject.SetActive(true);
                UpTime.text = PkVerData.nowDate;
            }
            UpEssay.text = PkVerData.link;
            UpdateBar.SetActive(true);
        }

    }

    Version DisVer(string ver)
    {
        return new Version(ver);
    }

    /// <summary>
    /// Starts updater.exe from the working directory, then quits at once.
    /// </summary>
    public void UpdateGame()
    {
        System.Diagnostics.Process.Start(Path.Combine(Environment.CurrentDirectory, "updater.exe"));
        QuitGame();
    }
    public void QuitGame()
    {
        Application.Quit();
    }
}
