/*
 * Runs a sign-up form: it validates the user name, phone, SMS code, two password entries, grade
 * and a province/city/county address, then posts them to Constants.SignupURL and on success copies
 * the returned account and password into pKLogin. The address dropdowns cascade, each choice
 * rebuilding the next list from addressData, and every list starts with a placeholder at index 0.
 * The code button posts the phone number to Constants.GetLoginCodeURL and, on success, runs a
 * 120-second countdown before another request is allowed. Hints appear in Bar_Hint and hide on a
 * 5-second timer.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SignUpPanelCtrl : MonoBehaviour
{
    public GameObject Bar_Hint;
    public Dropdown gradeDrop;

    public Dropdown dropList1;
    public Dropdown dropList2;
    public Dropdown dropList3;

    public InputField userName;
    public InputField phone;
    public InputField code;
    public InputField password;
    public InputField password1;
    public Text codeText;
  

    public GameObject yesHint;
    public PKLogin pKLogin;
    public Sprite yesSprite;
    public Sprite noSprite;
    //地址Json
    public AddressData addressData;

    /// <summary>
    /// The grade dropdown lists these after its placeholder; gradeIdx indexes this list, and the
    /// chosen text is posted as the grade field.
    /// </summary>
    List<string> gradeList = new List<string>() { "一年级","二年级","三年级","四年级","五年级","六年级","七年级","八年级","九年级","高一","高二","高三"};


    void OnEnable()
    {
        // A countdown cut off when the panel was closed starts again, so the code button frees itself.
        if (isCodeclick) StartCoroutine(AutoQuit());
    }

    void OnDisable()
    {
        // Closing the panel stops a sign-up request with its coroutine, so the button takes the next one.
        isclick = false;
    }

    void Start()
    {
        // Parses the ProvinceDatas text resource with JsonUtility into addressData, replacing
        // whatever the inspector held; the dropdowns are then built from it.
        addressData = JsonUtility.FromJson<AddressData>(Resources.Load<TextAsset>("ProvinceDatas").ToString());
        InitDropdown();

        // Listeners are added only after InitDropdown has filled the lists.
        dropList1.onValueChanged.AddListener(drop1ListenValueChanged);
        dropList2.onValueChanged.AddListener(drop2ListenValueChanged);
        dropList3.onValueChanged.AddListener(drop3ListenValueChanged);
        gradeDrop.onValueChanged.AddListener(GradeDropListenValueChanged);
    }


    /// <summary>
    /// Picking a province shows the city dropdown, hides the county one and rebuilds the city list
    /// with a placeholder first; picking the placeholder (index 0, so provinceIdx -1) hides both
    /// lower dropdowns instead.
    /// </summary>
    public void drop1ListenValueChanged(int index)
    {
        if (!dropList2.gameObject.activeSelf)
        {
            dropList2.gameObject.SetActive(true);
        }
        if (dropList3.gameObject.activeSelf)
        {
            dropList3.gameObject.SetActive(false);
        }
        dropList2.options.Clear();

        provinceIdx = index - 1;
        if (provinceIdx >= 0)
        {
            provinceData = addressData.provinceDatas[provinceIdx];
            Dropdown.OptionData op;
            op = new Dropdown.OptionData();
            op.text = "空";
            dropList2.options.Add(op);
            for (int i = 0; i < provinceData.cityDatas.Count; i++)
            {
                op = new Dropdown.OptionData();
                op.text = provinceData.cityDatas[i].cityName;
                dropList2.options.Add(op);
            }
            dropList2.captionText.text = "市/区/县";
            // Resets the city dropdown to its placeholder and clears cityIdx, so a city from the
            // previous province cannot carry over.
            dropList2.value = 0;
            cityIdx = -1;
        }
        else
        {
            if (dropList2.gameObject.activeSelf)
            {
                dropList2.gameObject.SetActive(false);
            }
            if (dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(false);
            }
        }
    }


    public void drop2ListenValueChanged(int index)
    {
        // cityIdx indexes provinceData.cityDatas, which the last province pick set; choosing
        // dropdown entry 2 selects cityDatas[1].
        cityIdx = index - 1;
        if (cityIdx >= 0)
        {
            cityData = provinceData.cityDatas[cityIdx];
            // With no counties, countyIdx is set to 0 so the submit check passes; for an empty
            // county list the county field is posted empty.
            if (cityData.countyList == null || cityData.countyList.Count <= 0)
            {
                //无第三级
                countyIdx = 0;
                Debug.Log(addressData.provinceDatas[provinceIdx].provinceName + addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].cityName);
                return;
            }
            if (!dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(true);
            }
            dropList3.options.Clear();
            Dropdown.OptionData op;
            op = new Dropdown.OptionData();
            op.text = "空";
            dropList3.options.Add(op);
            for (int i = 0; i < cityData.countyList.Count; i++)
            {
                // 单独遍历设置选项
                op = new Dropdown.OptionData();
                op.text = cityData.countyList[i];
                dropList3.options.Add(op);
            }
            dropList3.captionText.text = "区/县";
            // The county choice resets to the placeholder, so a county must be picked again.
            dropList3.value = 0;
            countyIdx = -1;
            Debug.Log(addressData.provinceDatas[provinceIdx].provinceName + addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].cityName);
        }
        else
        {
            if (dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(false);
            }
        }
    }


    public void drop3ListenValueChanged(int index)
    {
        // The placeholder gives -1, which fails the submit check.
        countyIdx = index - 1;
        if (countyIdx >= 0)
        {
            Debug.Log(addressData.provinceDatas[provinceIdx].provinceName + addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].cityName + addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].countyList[countyIdx]);
        }
    }

    public void GradeDropListenValueChanged(int index)
    {
        // gradeIdx -1 means the placeholder; otherwise it indexes gradeList.
        gradeIdx = index - 1;
        if (gradeIdx >= 0)
        {
            Debug.Log("选择年级：" + gradeList[gradeIdx]);
        }
    }

    /// <summary>
    /// 下拉框初始化
    /// </summary>
    void InitDropdown()
    {
        // Only the province and grade dropdowns show at first; the city and county ones appear as
        // choices are made.
        dropList2.gameObject.SetActive(false);
        dropList3.gameObject.SetActive(false);

        dropList1.options.Clear();
        Dropdown.OptionData option = new Dropdown.OptionData();
        option.text = "空";
        dropList1.options.Add(option);
        for (int i = 0; i < addressData.provinceDatas.Count; i++)
        {
            option = new Dropdown.OptionData();
            option.text = addressData.provinceDatas[i].provinceName;
            dropList1.options.Add(option);

        }

        dropList1.captionText.text = "省/市";
        provinceIdx = -1;

        // 年级列表
        gradeDrop.options.Clear();
        Dropdown.OptionData gradeOption = new Dropdown.OptionData();
        gradeOption.text = "空";
        gradeDrop.options.Add(gradeOption);
        for (int i = 0; i < gradeList.Count; i++)
        {
            gradeOption = new Dropdown.OptionData();
            gradeOption.text = gradeList[i];
            gradeDrop.options.Add(gradeOption);

        }

        gradeDrop.captionText.text = "年级";
        gradeIdx = -1;
    }

    //省份
    private ProvinceData provinceData;
    //城市
    private CityData cityData;

    /// <summary>
    /// Each is its dropdown's value minus one, because index 0 is the placeholder, so -1 means
    /// nothing chosen; countyIdx is also set to 0 for a city without counties.
    /// </summary>
    private int provinceIdx;
    private int cityIdx;
    private int countyIdx;

    private int gradeIdx;

    //获取验证码
    public void OnGetCodeButtonClicked()
    {
        // isCodeclick stays true from the start of the request through the countdown, so clicks in
        // that time are ignored.
        if (isCodeclick) { return; }
        // Only the length is checked, so any 11 characters pass.
        if (phone.text.Length != 11)
        {
            SetHint("请输入正确的手机号");
            return;
        }
        // On success the countdown clears the flag later; on failure it is cleared at once so the
        // user can try again.
        StartCoroutine(GetCode(phone.text, (bool b, string str) =>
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

    IEnumerator GetCode(string Phone, Action<bool, string> action = null)
    {
        // Set before the request is sent, so a second click while it is pending is ignored.
        isCodeclick = true;
        WWWForm data = new WWWForm();
        string timeStamp = Tools.GetTimeStamp(true);
        // safekey comes from Tools.UserMd5 over Constants.TKsecretid followed by the timestamp,
        // and that same timestamp is sent in its own field, so both must use one value.
        data.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timeStamp), Encoding.UTF8);
        data.AddField("timestamp", timeStamp, Encoding.UTF8);
        data.AddField("phone", Phone);
        WWW postData = new WWW(Constants.GetLoginCodeURL, data);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("获取验证码：" + postData.error);
            action?.Invoke(false, "网络错误");
        }
        else
        {
            Debug.Log(postData.text);
            // Only the last line of the response is parsed as JSON; a two-line body uses its
            // second line.
            string[] lines = postData.text.Split('\n');
            int code = int.Parse(JsonMapper.ToObject(lines[lines.Length - 1])["errorinfo"]["errorid"].ToString());
            // errorid 1 reports success and 21 gets the 120-second interval message; any other
            // value gives a generic failure.
            if (code == 1)
            {
                Debug.Log("获取成功");
                action?.Invoke(true, "获取成功");
            }
            else if (code == 21)
            {
                Debug.Log("签名错误");
                action?.Invoke(false, "发送短信时间要间隔120秒 ");
            }
            else
            {
                Debug.Log("登陆控制：" + code);
                action?.Invoke(false, "出现未知错误");
            }
        }
    }

    IEnumerator AutoQuit()
    {
        // Shows the remaining seconds once per second from 120 down to 1, then restores the label
        // and clears isCodeclick so the code button works again.
        int t = 120;

        while(t > 0)
        {
            codeText.text = "发送验证码(" + t + "s)";
            t--;
            yield return new WaitForSeconds(1);
        }

        codeText.text = "发送验证码";
        isCodeclick = false;
    }

    //显示提示
    public void SetHint(string str)
    {
        // Show_hint toggles rather than tracking visibility: a hint arriving while one is up only
        // replaces the text and clears the flag, so the pending CloseHint waits another 5 seconds
        // instead of hiding. A hint at 0 s and another at 3 s keep the bar up until 10 s.
        Bar_Hint.GetComponent<Text>().text = str;
        if (Show_hint)
        {
            Show_hint = false;
        }
        else
        {
            Bar_Hint.SetActive(true);
            Show_hint = true;
            Invoke("CloseHint", 5);
        }
    }
    private bool Show_hint = false;
    void CloseHint()
    {
        // Hides the bar when no hint arrived since it was scheduled; otherwise it sets the flag
        // and waits 5 more seconds.
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
        }
        else
        {
            Show_hint = true;
            Invoke("CloseHint", 5);
        }
    }

    public void onYesButtonClicked()
    {
        // Stops at the first failing check, marking most failing fields with noSprite and the
        // fields passed before it with yesSprite; fields after it keep their last sprite.
        if (isclick) { return; }
        if (userName.text == null || userName.text.Length == 0)
        {
            SetHint("请输入用户名");
            this.userName.GetComponent<Image>().sprite = noSprite;
            return;
        }
        if (IllegalWordDetection.Filter(userName.text, "*").Contains("*"))
        {
            SetHint("用户名包含敏感词");
            Debug.Log(userName.text + " " + IllegalWordDetection.Filter(userName.text, "*"));
            return;
        }

        if (userName.text.Length > 20)
        {
            SetHint("用户名过长");
            this.userName.GetComponent<Image>().sprite = noSprite;
            return;
        }
        this.userName.GetComponent<Image>().sprite = yesSprite;

        if (phone.text.Length != 11)
        {
            SetHint("请输入正确的手机号");
            this.phone.GetComponent<Image>().sprite = noSprite;
            return;
        }
        this.phone.GetComponent<Image>().sprite = yesSprite;

        if (code.text == null || code.text.Length == 0)
        {
            SetHint("请输入验证码");
            this.code.GetComponent<Image>().sprite = noSprite;
            return;
        }
        this.code.GetComponent<Image>().sprite = yesSprite;

        // Password checks run in order: both entries match, only allowed characters, length 8-16,
        // then a letter and a digit present; "abc12345" passes, "abcdefgh" fails the last check.
        if (!password.text.Equals(password1.text))
        {
            SetHint("两次输入的密码不一致");
            this.password.GetComponent<Image>().sprite = noSprite;
            this.password1.GetComponent<Image>().sprite = noSprite;
            return;
        }

        if(!isStrOk(password.text))
        {
            SetHint("密码包含非法字符");
            this.password.GetComponent<Image>().sprite = noSprite;
            this.password1.GetComponent<Image>().sprite = noSprite;
            return;
        }

        //判断密码长度
        if (password.text.Length < 8 || password.text.Length > 16)
        {
            SetHint("密码必须是8-16位");
            this.password.GetComponent<Image>().sprite = noSprite;
            this.password1.GetComponent<Image>().sprite = noSprite;
            return;
        }

        if (GetStrResult(password.text) != 2)
        {
            SetHint("需要包含字母和数字");
            this.password.GetComponent<Image>().sprite = noSprite;
            this.password1.GetComponent<Image>().sprite = noSprite;
            return;
        }

        this.password.GetComponent<Image>().sprite = yesSprite;
        this.password1.GetComponent<Image>().sprite = yesSprite;

        // Grade and address are checked after the text fields, in the order grade, province, city,
        // county.
        if (gradeIdx < 0)
        {
            this.gradeDrop.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择年级");
            return;
        }
        this.gradeDrop.GetComponent<Image>().sprite = yesSprite;

        if (provinceIdx < 0)
        {
            this.dropList1.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        this.dropList1.GetComponent<Image>().sprite = yesSprite;

        if (cityIdx < 0)
        {
            this.dropList2.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        this.dropList2.GetComponent<Image>().sprite = yesSprite;

        if (countyIdx < 0)
        {
            this.dropList3.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        this.dropList3.GetComponent<Image>().sprite = yesSprite;

        // Blocks repeat submits until SenPost has handled the reply.
        isclick = true;

        WWWForm form = new WWWForm();
        string timeStamp = Tools.GetTimeStamp(true);

        form.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timeStamp), Encoding.UTF8);
        form.AddField("timestamp", timeStamp, Encoding.UTF8);
        form.AddField("phone", phone.text, Encoding.UTF8);
        form.AddField("code", code.text, Encoding.UTF8);
        form.AddField("name", userName.text, Encoding.UTF8);
        form.AddField("grade", gradeList[gradeIdx], Encoding.UTF8);
        form.AddField("password", password.text, Encoding.UTF8);
        form.AddField("province", addressData.provinceDatas[provinceIdx].provinceName, Encoding.UTF8);

        form.AddField("city", addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].cityName, Encoding.UTF8);
        
        string countyName = "";
        if (addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].countyList.Count > 0)
        {
            countyName = addressData.provinceDatas[provinceIdx].cityDatas[cityIdx].countyList[countyIdx];  
        }
        form.AddField("county", countyName, Encoding.UTF8);

        StartCoroutine(SenPost(form, Constants.SignupURL));
    }
    /// <summary>
    /// Static, so both flags are shared by every instance of this panel; isclick guards the sign-up
    /// request, isCodeclick the code request and its countdown.
    /// </summary>
    private static bool isclick = false;
    private static bool isCodeclick = false;
    /// <summary>
    /// Handles the sign-up reply: the last line is parsed as JSON, and errorid 1 puts the returned
    /// account and password into pKLogin's fields, sets IsPassWord and shows yesHint with the
    /// account. Errorids 11, 12, 13 and 21 show a hint and are logged with LogManager.WebLog; other
    /// values show nothing.
    /// </summary>
    IEnumerator SenPost(WWWForm from, string Url)
    {
        WWW postData = new WWW(Url, from);
        Debug.Log(postData.url);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log(postData.error);
            SetHint("网路错误");
            LogManager.WebLog(postData.url, from, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            string[] lines = postData.text.Split('\n');
            JsonData resultData = JsonMapper.ToObject(lines[lines.Length - 1]);
            int errorid = int.Parse(resultData["errorinfo"]["errorid"].ToString());

            if (errorid == 1)
            {
                Debug.Log("注册成功");
                pKLogin.IsPassWord = true;
                pKLogin.userName.text = resultData["data"]["account"].ToString();
                pKLogin.passWord.text = resultData["data"]["password"].ToString();
                yesHint.gameObject.SetActive(true);
                yesHint.transform.GetChild(0).GetChild(0).GetComponent<Text>().text =
                    "√恭喜您，注册成功\n您的账号为：" + resultData["data"]["account"].ToString() + "\n您可以使用账号或手机号登录";
            }
            else if (errorid == 11 || errorid == 12)
            {
                SetHint("安全认证没通过");
                LogManager.WebLog(postData.url, from, errorid.ToString());
            }
            else if (errorid == 13)
            {
                SetHint("手机号码重复");
                LogManager.WebLog(postData.url, from, errorid.ToString());
            }

            else if (errorid == 21)
            {
                SetHint("短信验证码错误");
                LogManager.WebLog(postData.url, from, errorid.ToString());
            }
        }

        // Reached after both network errors and handled replies, so another submit is accepted.
        isclick = false;
    }

    public void onLoginButtonClicked()
    {
        pKLogin.Click();
    }

    /**
	 * 获取密码强度等级
	 * @param str
	 * @return 
	 */
    public int GetStrResult(string pStr)
    {
        // 密码强度
        int nMode = 0;
        // Scores 0 to 2: one point if any character is a letter and one if any is a number, each
        // loop stopping at its first hit; "abc123" scores 2, "abcdef" 1, an empty string 0.
        // onYesButtonClicked requires 2.
        char[] charArray = pStr.ToCharArray();

        foreach (char item in charArray)
        {
            if (char.IsLetter(item))
            {
                nMode++;
                Debug.Log(item.ToString() + " 包含字母");
                break;
            }
        }
        //数字
        foreach (char item in charArray)
        {
            if (char.IsNumber(item))
            {
                nMode++;
                Debug.Log(item.ToString() + " 包含数字");
                break;
            }
        }
        return nMode;
    }

    public bool isStrOk(string pStr)
    {
        //字母和数字
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[A-Za-z0-9]+$");
        // The pattern allows only ASCII letters and digits and needs at least one, so an empty
        // password fails here before the length check.
        return reg.Match(pStr).Success;
    }
}
