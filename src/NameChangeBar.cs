/*
 * Lets the player rename themselves. While the input is empty, the mask graphic stays visible.
 * Click rejects empty text and any name the word filter flags, then posts a signed form; SenPost
 * applies the new name to the login data and to every label in names when the server reports
 * success. isclick blocks further submissions until the reply arrives. SetHint and CloseHint share
 * Show_hint to keep a message visible for five seconds, or longer if another message arrives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NameChangeBar : MonoBehaviour
{
    public GameObject Bar_Hint;
    bool Show_hint = false;

    public TMP_InputField inputField;
    public Mask mask;

    public TextMeshProUGUI[] names;

    bool isclick = false;
    string userName;
    void Start()
    {
        inputField.onValueChanged.AddListener(onValueChange);
    }

    void onValueChange(string str)
    {
        if(str == null || str.Length == 0)
        {
            mask.showMaskGraphic = true;
        }
        else
        {
            mask.showMaskGraphic = false;
        } 
    }

    public void Click()
    {
        if (isclick) { return; }

        if (inputField.text == null || inputField.text.Length == 0)
        {
            return;
        }

        // Filter replaces flagged words with "*", so the code treats any "*" in the result as a
        // flagged word and stops before sending anything.
        string filterText = IllegalWordDetection.Filter(inputField.text, "*");

        if (filterText.Contains("*"))
        {
            SetHint("昵称包含敏感词");
            Debug.Log(inputField.text + " " + IllegalWordDetection.Filter(inputField.text, "*"));
            return;
        }
        isclick = true;
        WWWForm from = new WWWForm();
        string timestamp = Tools.GetTimeStamp(true);
        // safekey is the MD5 of the secret id joined with the timestamp, and the same timestamp is
        // sent beside it.
        from.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timestamp), System.Text.Encoding.UTF8);
        from.AddField("timestamp", timestamp, System.Text.Encoding.UTF8);
        from.AddField("account", Data.loginData.data.account, System.Text.Encoding.UTF8);
        // The trimmed text is stored so that SenPost applies exactly the name that was sent. The
        // emptiness check above uses the untrimmed text.
        userName = inputField.text.Trim();
        from.AddField("name", userName, System.Text.Encoding.UTF8);
        StartCoroutine(SenPost(from));

    }

    IEnumerator SenPost(WWWForm from)
    {

        WWW postData = new WWW(Constants.SetUserName, from);

        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            SetHint("修改失败");
        }
        else
        {
            Debug.Log(postData.text);
            // Only the last line of the reply is parsed as JSON, and an errorid of 1 counts as
            // success.
            string[] result = postData.text.Split('\n');
            var resultData = LitJson.JsonMapper.ToObject(result[result.Length - 1]);
            if (int.Parse(resultData["errorinfo"]["errorid"].ToString()) == 1)
            {
                Data.loginData.data.username = userName;
                foreach (var item in names)
                {
                    item.text = userName;
                }

                gameObject.SetActive(false);
            }
            else
            {
                SetHint("修改失败");
            }
        }
        // Reached on both success and failure, so the button works again after any reply.
        isclick = false;
    }

    /// <summary>
    /// Always replaces the text. If a hint is already showing, it only clears Show_hint, and
    /// CloseHint then waits one more round. For example, a hint at 0 s and a second at 2 s: at 5 s
    /// CloseHint sees false, sets it true and reschedules, and the bar hides at 10 s.
    /// </summary>
    public void SetHint(string str)
    {
        Bar_Hint.GetComponent<TextMeshProUGUI>().text = str;

        if (Show_hint)
        {
            Show_hint = false;
            return;
        }

        Bar_Hint.SetActive(true);
        Show_hint = true;
        Invoke("CloseHint", 5);
    }
    void CloseHint()
    {
        if (Show_hint)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
            return;
        }

        Show_hint = true;
        Invoke("CloseHint", 5);
    }

}
