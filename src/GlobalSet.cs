/*
 * Wires the global icons found by child path: two full-screen icons, of which one is shown at a
 * time, and a quit button. Clicking an icon switches the display mode, collapses the GlobalIcons
 * group through its MyUIEvent, and stores the choice. Init runs before base.Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalSet : UnityUISingletonDontDes<GlobalSet>
{
    GameObject fullScreenIconObj;
    GameObject _fullScreenIconObj;
    Button _quitButton;
    #region 重写父类方法
    public override void Awake()
    {
        Init();
        base.Awake();
    }
    #endregion

    public void Init()
    {
        fullScreenIconObj = transform.Find("GlobalIcons/FullScreen").gameObject;
        _fullScreenIconObj = transform.Find("GlobalIcons/_FullScreen").gameObject;

        // FullScreen is the icon shown while windowed, so clicking it enters full screen;
        // _FullScreen does the reverse.
        fullScreenIconObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetFullScreenState(true);
            transform.Find("GlobalIcons").GetComponent<MyUIEvent>().ResetUI();
        });
        _fullScreenIconObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetFullScreenState(false);
            transform.Find("GlobalIcons").GetComponent<MyUIEvent>().ResetUI();
        });

        _quitButton = transform.Find("GlobalIcons/Quit").GetComponent<Button>();

        _quitButton.onClick.AddListener(() =>
        {
            _quitButton.transform.parent.GetComponent<MyUIEvent>().ResetUI();
            Application.Quit();
        });
        RefreshIcon();
    }

    void Update()
    {

    }

    public void RefreshIcon()
    {
        // Reads the real mode, so it is used on Init and Show rather than right after a switch.
        fullScreenIconObj.SetActive(!Screen.fullScreen);
        _fullScreenIconObj.SetActive(Screen.fullScreen);
        Debug.Log("currentresolution: " + Screen.currentResolution);
    }

    public void SetState(bool isFullScreen)
    {
        // Uses the requested mode because Screen.SetResolution takes effect only at the end of the
        // frame, so Screen.fullScreen would still hold the old value.
        fullScreenIconObj.SetActive(!isFullScreen);
        _fullScreenIconObj.SetActive(isFullScreen);
    }

    public void SetFullScreenState(bool isFullScreen)
    {
        SetState(isFullScreen);
        Screen.SetResolution(isFullScreen ? 1920 : 1280, isFullScreen ? 1080 : 720, isFullScreen);
        // Stored as "True" or "False", the strings bool.ToString produces.
        PlayerPrefs.SetString("fullscreen", isFullScreen.ToString());
    }

    public void Show()
    {
        gameObject.SetActive(true);
        RefreshIcon();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
