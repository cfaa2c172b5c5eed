/*
 * Drives the login screen: it switches between account-password and phone-code panels, checks the
 * input, posts timestamped forms to the login endpoints and routes the server's error id to a
 * hint, the no-permission bar or the loading panel. Each form carries a timestamp and a safekey,
 * which is the MD5 of Constants.TKsecretid followed by that same timestamp. The static isclick
 * flag blocks new logins from the start of a request until SenPost finishes. isCodeclick does the
 * same for code requests until the 120-second resend countdown ends. Errors passed to SetHint with
 * isErr, or to SetErrorNum, count toward errNum, and the third one locks the screen behind a
 * 30-second countdown.
 */
using LitJson;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PKLogin : MonoBehaviour
{

    public GameObject Bar_Hint, Bar_NoHint;
    /// <summary>
    /// Tracks whether a hint is up; SetHint and CloseHint flip it so that a new hint arriving while
    /// one is visible extends the display instead of starting a second timer.
    /// </summary>
    bool Show_hint = false;

    public InputField userName;
    public InputField passWord;
    /// <summary>
    /// Static, so the in-flight lock is shared by every PKLogin and survives a reload of the scene;
    /// it is set before a login post and cleared at the end of SenPost.
    /// </summary>
    static bool isclick = false;


    public InputField phone;//手机
    public InputField code;//验证码
    public Text codeText;//获取验证码
    public GameObject passWordObj;
    public GameObject phoneObj;
    public Toggle fullScreenToggle;
    public Toggle passWordToggle;
    public GameObject loadingPanelObj;
    public GameObject loadingImage;
    /// <summary>
    /// Counts failures reported through SetErrorNum; it is reset only when the AutoQuitLogin
    /// countdown ends.
    /// </summary>
    int errNum = 0;
    /// <summary>
    /// Set by GetCode when a code request starts, and cleared when that request fails or when the
    /// resend countdown ends.
    /// </summary>
    static bool isCodeclick;
    private bool isPassWord = false;

    /// <summary>
    /// Setting this both stores the mode and swaps the visible panel through ChangeObj; true means
    /// account-password login.
    /// </summary>
    public bool IsPassWord
    {
        get
        {
            return isPassWord;
        }
        set
        {
            isPassWord = value;
            ChangeObj(isPassWord);
        }
    }

    private void Awake()
    {
        // Done in Awake so the word list is loaded before Start or any user input runs.
        TextAsset text = Resources.Load<TextAsset>("敏感词");
        //初始化敏感词库
        IllegalWordDetection.Instance.ReadText(text);
    }
    void Start()
    {
        userName.Select();

        // The preference is stored as a string and parsed with bool.Parse; a missing key means
        // windowed. The toggle is set before its listener is attached so that this first
        // assignment does not call SetFullScreenState a second time.
        GlobalSet.Instance.SetFullScreenState(PlayerPrefs.HasKey("fullscreen") && bool.Parse(PlayerPrefs.GetString("fullscreen")));
        fullScreenToggle.isOn = PlayerPrefs.HasKey("fullscreen") && bool.Parse(PlayerPrefs.GetString("fullscreen"));
        fullScreenToggle.onValueChanged.AddListener(GlobalSet.Instance.SetFullScreenState);
        //把记住密码开关默认隐藏
        passWordToggle.gameObject.SetActive(false);

        UnityUISingletonDontDes<GlobalSet>.Instance.Close();
    }
    private void Update()
    {
        TabDown();
        // Polled every frame so that the stick bar appears as soon as PKUpdate's scheduled update
        // time is within ten minutes.
        PKUpdate.IsStick();
    }

    private void OnEnable()
    {
        loadingImage.SetActive(false);
        // Whenever the panel is enabled it returns to password mode and hides any loading image
        // left over from an earlier request.
        isPassWord = true;
        ChangeObj(isPassWord);
    }
    /// <summary>
    /// 切换登录方式
    /// </summary>
    /// <param name="isOn"></param>
    public void ChangeObj(bool isOn)
    {
        isPassWord = isOn;
        if (isPassWord)
        {
            passWordObj.SetActive(true);
            phoneObj.SetActive(false);
        }
        else
        {
            passWordObj.SetActive(false);
            phoneObj.SetActive(true);
        }
    }

    void TabDown()
    {
        // Tab only moves between the two password-mode fields; in phone mode it does nothing.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (userName.isFocused)
            {
                passWord.Select();
            }
            else if (passWord.isFocused)
            {
                userName.Select();
            }
        }

        // Enter submits in whichever mode is active, subject to the same isclick guard as the
        // button.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            Click();
        }
    }

    public void Click()
    {
        if (isclick)//如果正在请求登录，那么不响应重复的点击
            return;
        if (isPassWord)
        {
            Login(userName.text, passWord.text);
        }
        else
        {
            LoginPhone(phone.text, code.text);
        }
    }

    void Login(string UserName, string PassWord)
    {
        // Both fields must be non-empty; this hint is not counted as an error.
        if (UserName.Length == 0 || PassWord.Length == 0)
        {
            SetHint("账号或密码不能为空！");
            return;
        }
        isclick = true;
        loadingImage.SetActive(true);
        WWWForm from = new WWWForm();
        string timestamp = Tools.GetTimeStamp(true);
        // The timestamp is sent next to the safekey so the server can recompute it, and only the
        // MD5 hash of the password is posted.
        from.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp), Encoding.UTF8);
        from.AddField("timestamp", timestamp, Encoding.UTF8);
        from.AddField("account", UserName, Encoding.UTF8);
        from.AddField("password", Tools.UserMd5(PassWord), Encoding.UTF8);
        from.AddField("deviceid", SystemInfo.deviceUniqueIdentifier, Encoding.UTF8);
        // The callback runs only after a successful login reaches BeginGame. It saves the
        // credentials only when the remember toggle is on, and Start hides that toggle.
        StartCoroutine(SenPost(from, Constants.LoginURL, () =>
        {
            if (passWordToggle.isOn)
            {
                SavePlayerLoginInfo(UserName, PassWord);
            }
        }));
    }

    void LoginPhone(string Phone, string Code)
    {
        if (isclick)//如果正在请求登录，那么不响应重复的点击
            return;
        // The phone number must be exactly 11 characters long; its content is not checked.
        if (Phone.Length != 11)
        {
            SetHint("请输入正确的手机号");
            return;
        }
        if (Code.Length == 0)
        {
            SetHint("验证码不能为空");
            return;
        }
        isclick = true;
        loadingImage.SetActive(true);
        WWWForm from = new WWWForm();
        string timestamp = Tools.GetTimeStamp(true);
        from.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp), Encoding.UTF8);
        from.AddField("timestamp", timestamp, Encoding.UTF8);
        from.AddField("phone", Phone, Encoding.UTF8);
        from.AddField("code", Code, Encoding.UTF8);
        // No callback is passed, so a phone login saves nothing.
        StartCoroutine(SenPost(from, Constants.PhoneLoginURL));
    }


    /// <summary>
    /// Shared by both login modes. It waits for the POST, then parses only the last line of the
    /// response as JSON and lets errorinfo.errorid decide the outcome. isclick is cleared at the
    /// end on every path, including network errors.
    /// </summary>
    IEnumerator SenPost(WWWForm from, string Url, System.Action action = null)
    {
        WWW postData = new WWW(Url, from);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            loadingImage.SetActive(false);
            SetHint("网路错误", true);
            LogManager.WebLog(postData.url, from, postData.error);
        }
        else
        {
            loadingImage.SetActive(false);
            Debug.Log(postData.text);
            string[] Br = postData.text.Split('\n');
            // A body such as a notice line followed by a JSON line splits into two parts, and only
            // the second part is parsed.
            int Errorid = int.Parse(JsonMapper.ToObject(Br[Br.Length - 1])["errorinfo"]["errorid"].ToString());
            if (Errorid == 1)
            {
                Debug.Log("账号密码正确");
                Data.LoadLoginData(postData.text);
                // Only subject or AI-layer accounts go on, as loaded by Data.LoadLoginData; any
                // other account gets the no-permission bar and an error count.
                if (Data.IsSubject || Data.IsAiLayer)
                {
                    // A sales account needs a remaining card count above zero and a passing
                    // LoginCtrl check before the game starts. With countremain at 0 nothing
                    // further happens, and the spinner is already hidden.
                    if (Data.loginData.data.type == "sales")//显示充值界面
                    {
                        if (Data.cardObj.countremain > 0)
                            StartCoroutine(LoginCtrl((b, s) =>
                            {
                                if (b)
                                {
                                    action?.Invoke();
                                    BeginGame();
                                }
                                else
                                    SetHint(s);
                            }));
                    }
                    else if (Data.IsSubject || Data.IsAiLayer && Data.IsLeftTime)//显示开始游戏界面
                    {
                        action?.Invoke();
                        BeginGame();
                    }
                    else if (Data.IsAiLayer && !Data.IsLeftTime)//显示没有时间界面
                    {
                        Bar_NoHint.SetActive(true);
                        SetErrorNum();
                    }
                }
                else//显示没有权限界面
                {
                    Bar_NoHint.SetActive(true);
                    SetErrorNum();
                }

            }
            else if (Errorid == 11 || Errorid == 12)
            {
                SetHint("安全认证没通过", true);
                LogManager.WebLog(postData.url, from, Errorid.ToString());
            }
            else if (Errorid == 21)
            {
                if (isPassWord)
                {
                    SetHint("账号或密码错误", true);
                }
                else
                {
                    SetHint("验证码错误", true);
                }
                LogManager.WebLog(postData.url, from, Errorid.ToString());
            }
            else
            {
                SetHint("未知错误", true);
                LogManager.WebLog(postData.url, from, Errorid.ToString());
            }
        }
        isclick = false;
    }

    /// <summary>
    /// The text is replaced at once. If no hint is showing, the bar is shown and CloseHint is
    /// scheduled for 5 seconds later. If one is already showing, Show_hint is only cleared, so the
    /// pending CloseHint re-arms instead of hiding. Example: a hint at 0 s and another at 3 s; the
    /// CloseHint at 5 s re-arms, and the bar hides at 10 s.
    /// </summary>
    public void SetHint(string str, bool isErr = false)
    {
        Bar_Hint.GetComponent<Text>().text = str;
        if (Show_hint)
        {
            Show_hint = false;
        }
        else
        {
            Bar_Hint.SetActive(true);
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
        // Only hints flagged isErr count toward the lockout; input-validation hints do not.
        if (isErr)
            SetErrorNum();
    }

    void SetErrorNum()
    {
        errNum++;
        // The third counted error starts the lockout; errNum keeps rising if more errors arrive
        // during it.
        if (errNum >= 3)
            StartCoroutine(AutoQuitLogin());
    }
    void CloseHint()
    {
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
        }
        else
        {
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
    }

    /// <summary>
    /// Only shows the loading panel; nothing else happens here.
    /// </summary>
    void BeginGame()
    {
        loadingPanelObj.SetActive(true);
    }


    /// <summary>
    /// A second check for sales accounts. It posts a timestamp and an MD5 sign over it to
    /// Constants.GetLoginStatus, then reads code and data.status from the last response line. The
    /// callback reports success only for code 200 with status 1.
    /// </summary>
    IEnumerator LoginCtrl(System.Action<bool, string> action = null)
    {
        // The timestamp string goes through int.Parse, so a value outside the int range throws
        // here.
        int t = int.Parse(Tools.GetTimeStamp(true));
        string sign = Tools.UserMd5(t + "YOUR_SIGN_SALT");
        WWWForm from = new WWWForm();
        from.AddField("timestamp", t);
        from.AddField("sign", sign, Encoding.UTF8);
        WWW postData = new WWW(Constants.GetLoginStatus, from);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("登录控制：" + postData.error);
            action?.Invoke(false, "网络错误");
        }
        else
        {
            Debug.Log(postData.text);
            string[] Br = postData.text.Split('\n');
            JsonData cardData = JsonMapper.ToObject(Br[Br.Length - 1]);
            int Errorid = int.Parse(cardData["code"].ToString());
            if (Errorid == 200)
            {
                Debug.Log("获取成功");
                int status = int.Parse(cardData["data"]["status"].ToString());
                if (status == 1)
                {
                    action?.Invoke(true, "1");
                }
                else
                {
                    SetHint("该账号不允许登录", true);
                }
            }
            else if (Errorid == 401)
            {
                Debug.Log("签名错误");
                action?.Invoke(false, "签名错误");
            }
            else
            {
                Debug.Log("登陆控制：" + Errorid);
                action?.Invoke(false, "出现未知错误");
            }
        }
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void OnGetCodeButtonClicked()
    {
        // Ignored while a code request is out or the resend countdown is running.
        if (isCodeclick) return;

        if (phone.text.Length != 11)
        {
            SetHint("请输入正确的手机号");
            return;
        }
        // Success starts the countdown, which keeps isCodeclick set; failure clears it at once so
        // the user can retry.
        StartCoroutine(GetCode(phone.text, (b, str) =>
        {
            if (b)
            {
                StartCoroutine(AutoQuit());
            }
            else
            {
                isCodeclick = false;
                SetHint(str);
            }
        }));
    }



    IEnumerator GetCode(string Phone, System.Action<bool, string> action = null)
    {
        isCodeclick = true;
        WWWForm from = new WWWForm();
        string timestamp = Tools.GetTimeStamp(true);
        from.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp), Encoding.UTF8);
        from.AddField("timestamp", timestamp, Encoding.UTF8);
        from.AddField("phone", Phone);
        WWW postData = new WWW(Constants.GetLoginCodeURL, from);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("获取验证码：" + postData.error);
            action?.Invoke(false, "网络错误");
        }
        else
        {
            Debug.Log(postData.text);
            string[] Br = postData.text.Split('\n');
            int Errorid = int.Parse(JsonMapper.ToObject(Br[Br.Length - 1])["errorinfo"]["errorid"].ToString());
            if (Errorid == 1)
            {
                Debug.Log("获取成功");
                action?.Invoke(true, "获取成功");
            }
            else if (Errorid == 21)
            {
                // Error 21 from this endpoint is shown to the user as the 120-second resend
                // interval.
                Debug.Log("签名错误");
                action?.Invoke(false, "发送短信时间要间隔120秒 ");
            }
            else
            {
                Debug.Log("登陆控制：" + Errorid);
                action?.Invoke(false, "出现未知错误");
            }
        }
    }

    /// <summary>
    /// Counts from 120 down to 1 on the button label, one step per second, then restores the label
    /// and unlocks code requests.
    /// </summary>
    IEnumerator AutoQuit()
    {
        for (int t = 120; t > 0; t--)
        {
            codeText.text = "发送验证码(" + t + "s)";
            yield return new WaitForSeconds(1f);
        }
        codeText.text = "发送验证码";
        isCodeclick = false;
    }


    /// <summary>
    /// 回车提交
    /// </summary>
    public void UpdateInputField()
    {
        // In phone mode this clears the code field and does not submit; in password mode it
        // submits just as Enter does.
        if (!isPassWord)
        {
            code.text = "";
            return;
        }
        Click();
    }

    /// <summary>
    /// Stores the account and password exactly as passed, under keys taken from Constants.
    /// </summary>
    private void SavePlayerLoginInfo(string pAccount, string pPassword)
    {
        PlayerPrefs.SetString(Constants.ppLoginAccount, pAccount);
        PlayerPrefs.SetString(Constants.ppLoginPassword, pPassword);
    }

    /// <summary>
    /// Unchecking the toggle removes any saved credentials; checking it saves nothing until the
    /// next successful password login.
    /// </summary>
    public void onPasswordToggleValueChanged()
    {
        if (!passWordToggle.isOn)
        {
            if (PlayerPrefs.HasKey(Constants.ppLoginAccount))
            {
                PlayerPrefs.DeleteKey(Constants.ppLoginAccount);
            }
            if (PlayerPrefs.HasKey(Constants.ppLoginPassword))
            {
                PlayerPrefs.DeleteKey(Constants.ppLoginPassword);
            }
        }
    }

    /// <summary>
    /// Covers the screen with the loading image and hides its first child. It counts from 29 to 0
    /// in the second child's Text, about 30 seconds, then resets errNum and returns the image to
    /// its loading state.
    /// </summary>
    IEnumerator AutoQuitLogin()
    {
        loadingImage.SetActive(true);
        loadingImage.transform.GetChild(0).gameObject.SetActive(false);
        Text t = loadingImage.transform.GetChild(1).GetComponent<Text>();
        for (int i = 29; i >= 0; i--)
        {
            t.text = "请稍后再试  " + i;
            yield return new WaitForSeconds(1f);
        }
        errNum = 0;
        t.text = "登录中";
        loadingImage.transform.GetChild(0).gameObject.SetActive(true);
        loadingImage.SetActive(false);
    }

}
