using System;
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// Readies the SingSound engine before PKMain: GetKey fetches the app key and secret into
/// SSoundEngine, GetWarrantId gets a warrant (WebTools.GetWarrantId → Chivox.warrantId).
/// Both always call done, so a failure does not stop the loading.
/// </summary>
public class SingsoundEngineManager : Singleton<SingsoundEngineManager>
{
    const string KeyUrl = "https://api.app.example/aiapp_api.php?action=getSSoundKey";

    public IEnumerator GetKey(Action done)
    {
        string timeStamp = Tools.GetTimeStamp();
        WWWForm form = new WWWForm();
        form.AddField("safekey", Tools.UserMd5(Constants.TKsecretid + timeStamp));
        form.AddField("timestamp", timeStamp);
        form.AddField("account", Data.loginData.data.account);
        WWW www = new WWW(KeyUrl, form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
        }
        else
        {
            JsonData json = JsonMapper.ToObject(www.text);
            if (json["errorinfo"]["errorid"].ToString() == "1")
            {
                SSoundEngine.appKey = json["data"]["appKey"].ToString();
                SSoundEngine.secretKey = json["data"]["secretKey"].ToString();
            }
            else
            {
                Debug.Log("SingSound key refused: " + www.text);
            }
        }
        done?.Invoke();
    }

    public IEnumerator GetWarrantId(Action done)
    {
        yield return WebTools.GetWarrantId();
        done?.Invoke();
    }
}
