/*
 * Sends an activation serial number for the logged-in account to Constants.CodeURL and reports the
 * outcome through two hint bars. Click rejects empty input and builds a form signed with an MD5
 * safekey. It starts SenPost, which parses the last line of the response as JSON and shows the
 * success bar or a failure hint based on errorinfo.errorid.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class CodePanel : MonoBehaviour
{
    public GameObject Bar_NoHint;
    public GameObject Bar_YesHint;
    private void OnEnable()
    {
        Bar_NoHint.SetActive(false);
        Bar_YesHint.SetActive(false);
    }

    public InputField code;
    /// <summary>
    /// Static, so the in-flight guard is shared by every CodePanel instance and only one request
    /// runs at a time.
    /// </summary>
    static bool isclick = false;

    public void Click()
    {
        if (isclick) return;
        if (code.text == null || code.text.Length == 0)
        {
            SetHint("激活码不能为空！");
            return;
        }
        isclick = true;
        WWWForm form = new WWWForm();
        string time = Tools.GetTimeStamp(true);
        // The safekey hashes TKsecretid concatenated with the same timestamp that is sent as its
        // own field.
        form.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + time), System.Text.Encoding.UTF8);
        form.AddField("timestamp", time, System.Text.Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
        form.AddField("serialnumber", code.text.Trim(), System.Text.Encoding.UTF8);
        StartCoroutine(SenPost(form, Constants.CodeURL));
    }

    IEnumerator SenPost(WWWForm from, string Url)
    {
        WWW postData = new WWW(Url, from);
        byte[] data = from.data;
        string str = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
        Debug.Log(postData.url + "?" + str);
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
            // Only the final line is parsed, so any text before the last newline is ignored; e.g.
            // "notice\n{...}" parses the JSON part.
            string[] re = postData.text.Split('\n');

            int i = int.Parse(JsonMapper.ToObject(re[re.Length - 1])["errorinfo"]["errorid"].ToString());
            // An errorid not matched below shows no hint, but the guard is still cleared
            // afterwards.
            if (i == 1)
            {
                Debug.Log("激活成功，请重新登录");
                Bar_YesHint.SetActive(true);
            }
            else if (i == 11 || i == 12)
            {
                SetHint("激活失败，安全认证没通过");
                LogManager.WebLog(postData.url, from, i.ToString());
            }
            else if (i == 13)
            {
                SetHint("激活失败，序列号错误");
                LogManager.WebLog(postData.url, from, i.ToString());
            }
            else if (i == 14)
            {
                SetHint("激活失败，序列号已经被激活过 ");
                LogManager.WebLog(postData.url, from, i.ToString());
            }
        }
        // Reached after both network errors and parsed replies, re-enabling Click.
        isclick = false;
    }

    public void SetHint(string str)
    {
        // The message goes into the first Text under Bar_NoHint; OnEnable hides both bars whenever
        // the panel opens.
        Bar_NoHint.GetComponentInChildren<Text>().text = str;
        Bar_NoHint.SetActive(true);
    }
}
