/*
 * Validates a new password typed twice and posts it with the logged-in account to a
 * password-change endpoint, showing the outcome in a hint bar. Click stops at the first failed
 * check, then UpdatePassword builds a timestamped signed form and SenPost sends it. A similar form
 * posts an account to a revoke endpoint. Hint timing is shared by SetHint and CloseHint through
 * Show_hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Networking;
using System.Text;

public class UpdateUserPassword : MonoBehaviour
{
    public GameObject Bar_Hint;


    private bool Show_hint;
    /// <summary>
    /// Static, so it is shared by every instance and blocks a request from any of them while one is
    /// pending.
    /// </summary>
    private static bool isclick = false;



    public InputField userName;         
    public InputField passWord;         
                                

    public RawImage Icon_image;

    private static Texture2D _Icon_Default;
    public static Texture2D Icon_Default
    {
        get
        {
            if (_Icon_Default == null)
            {
                _Icon_Default = Resources.Load<Texture2D>("Head_Default");
            }
            return _Icon_Default;
        }
    }

    private void Start()
    {
        Texture2D icon = WebTools.UserPortrait;
        // Falls back to the Head_Default resource, loaded once and cached in the static field.
        if (icon == null)
        {
            icon = Icon_Default;
        }
        Icon_image.texture = icon;
    }

    private void OnEnable()
    {
        Bar_Hint.GetComponent<Text>().text = "";
    }

    void Update()
    {

    }


    public void Click()
    {
        if (isclick)
        {
            return;
        }
        if (!passWord.text.Equals(userName.text))
        {
            SetHint("两次输入的密码不一致");
            return;
        }
        // Only ASCII letters and digits pass; an empty field is also rejected since the pattern
        // needs at least one character.
        if (!isStrOk(userName.text))
        {
            SetHint("密码包含非法字符");
            return;
        }

        if (userName.text.Length < 8 || userName.text.Length > 16)
        {
            SetHint("密码必须是8-16位");
            return;
        }
        // Requires at least one letter and one digit, e.g. "abcdefgh" scores 1 and is rejected,
        // "abc12345" scores 2.
        if (GetStrResult(userName.text) != 2)
        {
            SetHint("需要包含字母和数字");
            return;
        }
        UpdatePassword(Data.loginData.data.account, passWord.text);
    }

    void UpdatePassword(string UserName, string PassWord)
    {
        isclick = true;
        WWWForm from = new WWWForm();
        string time = Tools.GetTimeStamp(true);
        // safekey is Tools.UserMd5 over the secret id joined with the same timestamp sent in the
        // next field, so both come from one GetTimeStamp call.
        from.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + time), System.Text.Encoding.UTF8);
        from.AddField("timestamp", time, System.Text.Encoding.UTF8);
        from.AddField("account", UserName, System.Text.Encoding.UTF8);
        from.AddField("password", PassWord, System.Text.Encoding.UTF8);
        //请求地址
        StartCoroutine(SenPost(from));

    }

    IEnumerator SenPost(WWWForm from)
    {
        WWW postData = new WWW("https://api.app.example/aiapp_api_test.php?action=updateUserPassword", from);
        yield return postData;
        //请求失败
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            SetHint("修改失败");
        }
        //请求成功
        else
        {
            Debug.Log(postData.text);
            var lines = postData.text.Split('\n');
            // Only the last line of the body is parsed as JSON, so text printed before it is
            // tolerated; errorid 1 shows success, 11 or 12 failure, and any other value leaves the
            // hint unchanged.
            int errorID = int.Parse(JsonMapper.ToObject(lines[lines.Length - 1])["errorinfo"]["errorid"].ToString());
            if (errorID == 1)
            {
                SetHint("修改成功");
            }
            else if (errorID == 11 || errorID == 12)
            {
                SetHint("修改失败");
            }
        }
        // Cleared only after the response is handled, letting Click send again.
        isclick = false;
    }
    public void SetHint(string str)
    {
        Bar_Hint.GetComponent<Text>().text = str;
        // A hint arriving while one is shown only replaces the text and clears the flag, so the
        // pending CloseHint keeps the bar up for another 5 seconds instead of hiding it.
        if (Show_hint)
        {
            Show_hint = false;
            return;
        }
        Bar_Hint.SetActive(true);
        Show_hint = true;
        Invoke("CloseHint", 5.0f);
    }
    private void CloseHint()
    {
        // Hides only if no new hint came in since the last check; otherwise re-arms the flag and
        // checks again in 5 seconds.
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
            return;
        }
        Show_hint = true;
        Invoke("CloseHint", 5.0f);
    }
    public void onPasswordButtonClicked(Transform pButton)
    {
        CanHideInputField inputField = pButton.parent.GetComponent<CanHideInputField>();
        // Toggles between masked and plain text, swapping the two child icons to match, then
        // MyUpdateLabel redraws the field.
        if (inputField.contentType == InputField.ContentType.Password)
        {
            pButton.Find("NoPassword").gameObject.SetActive(true);
            pButton.Find("Password").gameObject.SetActive(false);
            inputField.contentType = InputField.ContentType.Standard;
        }
        else
        {
            pButton.Find("NoPassword").gameObject.SetActive(false);
            pButton.Find("Password").gameObject.SetActive(true);
            inputField.contentType = InputField.ContentType.Password;
        }

        inputField.MyUpdateLabel();
    }

    /// <summary>
    /// 判断字符串中是否包含字母和数字
    /// </summary>
    /// <param name="pStr"></param>
    /// <returns>
    /// 0 ：不包含
    /// 1 ：包含其中一个
    /// 2 ：包含字母和数字
    /// 
    /// </returns>
    public int GetStrResult(string pStr)
    {
        // Adds at most one for letters and one for digits, each loop stopping at its first match.
        int bResult = 0;
        char[] strArr = pStr.ToCharArray();

        //如果包含字母，flag=true
        foreach (char ch in strArr)
        {

            if (Char.IsLetter(ch))
            {
                bResult++;
                Debug.Log("包含字母");
                break;
            }
        }

        foreach (char ch in strArr)
        {
            if (Char.IsNumber(ch))
            {
                bResult++;
                Debug.Log("包含数字");
                break;
            }
        }
        return bResult;

    }
    public bool isStrOk(string pStr)
    {
        return Regex.Match(pStr, @"^[A-Za-z0-9]+$").Success;
    }













    void DeleteAccout(string UserName)
    {
        isclick = true;
        WWWForm from = new WWWForm();
        string time = Tools.GetTimeStamp(true);
        from.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + time), System.Text.Encoding.UTF8);
        from.AddField("timestamp", time, System.Text.Encoding.UTF8);
        from.AddField("account", UserName, System.Text.Encoding.UTF8);
        //请求地址
        StartCoroutine(SenPost1(from));

    }

    IEnumerator SenPost1(WWWForm from)
    {
        WWW postData = new WWW("https://api.app.example/aiapp_api_test.php?action=revokeUser", from);
        yield return postData;
        //请求失败
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            SetHint("修改失败");
        }
        //请求成功
        else
        {
            Debug.Log(postData.text);
            var lines = postData.text.Split('\n');
            // Same last-line errorid parsing as SenPost, showing the same success and failure
            // hints.
            int errorID = int.Parse(JsonMapper.ToObject(lines[lines.Length - 1])["errorinfo"]["errorid"].ToString());
            if (errorID == 1)
            {
                SetHint("修改成功");
            }
            else if (errorID == 11 || errorID == 12)
            {
                SetHint("修改失败");
            }
        }
        isclick = false;
    }
}
