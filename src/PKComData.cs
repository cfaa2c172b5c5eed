/*
 * Reads ComData.json from StreamingAssets into the static PKComData.data, a list of game entries
 * with id, name, time and icon path. The callback runs even after an error, and data then keeps
 * its previous value, null on the first load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PKComData
{
    public static ComData data;

    public static IEnumerator ReadJson(Action action = null)
    {
        string Path = Application.streamingAssetsPath + "/ComData.json";
        WWW www = new WWW(Path);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.text);

            data = JsonUtility.FromJson<ComData>(www.text);
        }
        action?.Invoke();
    }
}

/// <summary>
/// JsonUtility maps only [Serializable] types and public fields, so these field names must match
/// the JSON keys.
/// </summary>
[Serializable]
public class ComData
{
    public List<Data_Com> ComList;
}

[Serializable]
public class Data_Com {
    public string gameID;
    public string name;
    public string time;
    public string icon;
}
