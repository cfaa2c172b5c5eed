/*
 * Intercepts application quit through Application.wantsToQuit so that a logged-in session gets a
 * confirmation panel and a shutdown sequence before the process exits. RunOnStart registers the
 * handler. The first quit request shows the panel and, while logged in, returns false to cancel
 * the quit. Confirming unsubscribes the handler and closes both database connections. It then
 * reports the whole seconds of Data.runTime, logs out, and finally calls Application.Quit with
 * isWantQuit set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ApplicationQuitControl : MonoBehaviour
{
    /// <summary>
    /// Set true only just before the final Application.Quit calls, so OnWantQuitEvent then lets the
    /// quit through.
    /// </summary>
    private bool isWantQuit;
    public Text contentText;
    public Button OkBtn, CancleBtn;

    /// <summary>
    /// Attempt counters for the two web calls; Show resets them to zero and each call gives up
    /// after its third failure.
    /// </summary>
    private int updateCardTime;
    private int LoginOutTime;

    private bool isQuiting;

    public void Start()
    {
        RunOnStart();
    }

    public void Update()
    {
        if (Director.isLogin)
        {
            // Seconds accumulate frame by frame only while logged in and outside the BeldeMex
            // scene.
            if (SceneManager.GetActiveScene().name != "BeldeMex")
            {
                Data.runTime += Time.deltaTime;
            }
        }
    }

    public void RunOnStart()
    {
        Debug.Log("<color=yellow>注册离开程序的事件</color>");
        isWantQuit = false;
        Application.wantsToQuit += OnWantQuitEvent;
    }

    private bool OnWantQuitEvent()
    {
        if (!isWantQuit)
        {
            Show();
        }
        // When not logged in, the quit proceeds at once even though the panel was just shown.
        if (!Director.isLogin) return true;
        return isWantQuit;
    }

    private void Show()
    {
        Debug.Log("<color=yellow>显示离开面板</color>");
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;
        contentText.text = "是否确认退出？";
        OkBtn.gameObject.SetActive(true);
        CancleBtn.gameObject.SetActive(true);

        LoginOutTime = 0;
        updateCardTime = 0;
    }

    public void OnOkBtnEvent()
    {
        isQuiting = true;
        Application.wantsToQuit -= OnWantQuitEvent;
        // Clearing the login flag also stops Update from adding to Data.runTime during the
        // shutdown calls.
        Director.isLogin = false;
        contentText.text = "正在退出，请稍等...";

        OkBtn.gameObject.SetActive(false);
        CancleBtn.gameObject.SetActive(false);

        Singleton<MySqlAcces>.Instance.CloseSql();
        DevelopEngine.MonoSingleton<OperatingDB>.Instance.CloseDB();

        UpdateUserCardTime();
    }

    private void UpdateUserCardTime()
    {
        updateCardTime++;
        // Example: runTime 125.7 is sent as 125. On success it goes to logout. On failure it
        // retries until updateCardTime reaches 3 and then logs out anyway, so a failing report
        // never blocks quitting.
        StartCoroutine(WebTools.UpdateUserCardTime(Mathf.FloorToInt(Data.runTime), () =>
        {
            LoginOut();
        }, () =>
        {
            if (updateCardTime >= 3)
            {
                LoginOut();
            }
            else
            {
                UpdateUserCardTime();
            }
        }));
        
    }

    private void LoginOut()
    {
        // A login id of -1 skips the web logout and quits directly.
        if (Data.BeldeMex_LoginID == -1)
        {
            isWantQuit = true;
            Application.Quit();
            return;
        }
        LoginOutTime++;
        StartCoroutine(WebTools.LoginOut((result, info) =>
        {
            if (result)
            {
                isWantQuit = true;
                Application.Quit();
            }
            else
            {
                // After the third failed logout the application quits regardless.
                if (LoginOutTime >= 3)
                {
                    isWantQuit = true;
                    Application.Quit();
                }
                else
                {
                    LoginOut();
                }
            }
        }));
    }

    public void OnCancleBtnEvent()
    {
        Close();
    }

    private void Close()
    {
        // Hiding only changes the CanvasGroup, so the object stays active and the quit handler
        // stays registered.
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }
}
