/*
 * Static network helpers for PK scores and rankings. Each coroutine posts a form built from the
 * logged-in user's data, parses the reply with LitJson, and treats code 200 as success. The save
 * methods report the outcome through a bool callback. GetRank and GetAllRank fill static caches
 * that the getters return, and they run their callback only on success, so callers should read the
 * caches from inside that callback. All of them must be run with StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PKRankData : MonoBehaviour
{
    /// <summary>
    /// Filled by GetRank. Null until the first successful request of that type, and replaced, not
    /// merged, on each later one.
    /// </summary>
    static PKSelfRankAllData Rank_Self;
    static PKTeamRankAllData Rank_Team;

    /// <summary>
    /// 保存个人成绩
    /// </summary>
    public static IEnumerator SaveSelfRank(string gameID, int score, int startTime, int timeSpent, int results, PKSelfReportData reports,string textbook = "1", Action<bool> action = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("nickname", Data.loginData.data.username);
        form.AddField("avatar", Data.loginData.data.avatar);
        form.AddField("gameID", gameID);
        form.AddField("textbook", textbook);
        form.AddField("score", score);
        form.AddField("timeSpent", timeSpent);
        form.AddField("startTime", startTime);
        form.AddField("results", results);
        // The whole report object is serialized by JsonUtility into one form field.
        form.AddField("reports", JsonUtility.ToJson(reports));


        WWW www = new WWW(Constants.SavePKSelfURL, form);

        yield return www;
        // A network error and a code other than 200 both end in action(false). The code is read
        // with int.Parse, so it must be numeric.
        if (www.error == null)
        {
            var data = LitJson.JsonMapper.ToObject(www.text);
            if (int.Parse(data["code"].ToString()) == 200)
            {
                Debug.Log("保存成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log(data["code"].ToString() + ":" + data["info"].ToString());
                action?.Invoke(false);
            }
        }
        else
        {
            Debug.Log(www.error);
            action?.Invoke(false);
        }
    }

    /// <summary>
    /// The team variant sends the member list as JSON in one field and the score as totalScore.
    /// Unlike SaveSelfRank, it sends no nickname or avatar.
    /// </summary>
    public static IEnumerator SaveTeamRank(string gameID, string RoomID, PKTeamSaveData member, string Team_name, int score, int startTime, int timeSpent, int results, PKSelfReportData reports, string textbook = "1", Action<bool> action = null)
    {
        Debug.Log("开始上传成绩！");
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("gameID", gameID);
        form.AddField("idRooms", RoomID);
        form.AddField("member", JsonUtility.ToJson(member));
        form.AddField("team_name", Team_name);
        form.AddField("textbook", textbook);
        form.AddField("totalScore", score);
        form.AddField("timeSpent", timeSpent);
        form.AddField("startTime", startTime);
        form.AddField("results", results);
        form.AddField("reports", JsonUtility.ToJson(reports));

        WWW www = new WWW(Constants.SavePKTeamURL, form);

        yield return www;
        if (www.error == null)
        {
            var data = LitJson.JsonMapper.ToObject(www.text);
            if (int.Parse(data["code"].ToString()) == 200)
            {
                Debug.Log("保存成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log(data["code"].ToString() + ":" + data["info"].ToString());
                action?.Invoke(false);
            }
        }
        else
        {
            Debug.Log(www.error);
            action?.Invoke(false);
        }
    }

    public static IEnumerator GetRank(string gameID, PKRankType type, Action action = null)
    {
        Debug.Log("gameID:" + gameID);
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("gameID", gameID);

        WWW www = null;
        // Any type other than Team, including Self, uses the self endpoint.
        switch (type)
        {
            case PKRankType.Self:
                www = new WWW(Constants.GetPKSelfURL, form);
                break;
            case PKRankType.Team:
                www = new WWW(Constants.GetPKTeamURL, form);
                break;
            default:
                www = new WWW(Constants.GetPKSelfURL, form);
                break;
        }
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            // On a network error, the callback is never invoked and the cache keeps its old value.
            yield break;
        }
        else
        {
            var data = LitJson.JsonMapper.ToObject(www.text);
            if (int.Parse(data["code"].ToString()) == 200)
            {
                Debug.Log("获取成功：" + www.text);
                switch (type)
                {
                    case PKRankType.Self:
                        // Only data.result is used. It is turned back into JSON text so that
                        // JsonUtility can map its fields by name onto the container class.
                        Rank_Self = JsonUtility.FromJson<PKSelfRankAllData>(data["data"]["result"].ToJson());
                        break;
                    case PKRankType.Team:
                        Rank_Team = JsonUtility.FromJson<PKTeamRankAllData>(data["data"]["result"].ToJson());
                        break;
                    // For an unhandled type, nothing is cached, but the callback below still runs.
                    default:
                        break;
                }
                action?.Invoke();
            }
            else
            {
                Debug.Log(data["code"].ToString() + ":" + data["info"].ToString());
            }
        }
    }

    /// <summary>
    /// The records from GetAllRank, grouped by gameID and kept in reply order within each group.
    /// </summary>
    static Dictionary<string, List<PKSelfAllRankData>> Record_All = new Dictionary<string, List<PKSelfAllRankData>>();
    public static IEnumerator GetAllRank(Action action = null)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);

        WWW www = new WWW(Constants.GetPKSelfAllURL, form);

        yield return www;
        if (www.error == null)
        {
            var data = LitJson.JsonMapper.ToObject(www.text);
            if (int.Parse(data["code"].ToString()) == 200)
            {
                Debug.Log("获取成功：" + www.text);
                PKSelfRecord record = JsonUtility.FromJson<PKSelfRecord>(data["data"].ToJson());
                // Cleared only after a successful reply, so a failed request keeps the previous
                // records. For example, records for games a, b, a become {a: [first, third], b:
                // [second]}.
                Record_All.Clear();
                foreach (var item in record.record)
                {
                    if (!Record_All.ContainsKey(item.gameID))
                    {
                        Record_All.Add(item.gameID, new List<PKSelfAllRankData>() { });
                    }

                    Record_All[item.gameID].Add(item);
                }

                action?.Invoke();

            }
            else
            {
                Debug.Log(data["code"].ToString() + ":" + data["info"].ToString());
            }
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    public static PKSelfRankAllData GetSelfRank()
    {
        return Rank_Self;
    }

    public static PKTeamRankAllData GetTeamRank()
    {
        return Rank_Team;
    }

    /// <summary>
    /// Returns the live cache, so callers see, and can change, what GetRank and GetRecord use.
    /// </summary>
    public static Dictionary<string, List<PKSelfAllRankData>> GetAllRecord() {
        return Record_All;
    }

    /// <summary>
    /// Returns null for a null or unknown id. Otherwise it returns the cached list itself, not a
    /// copy.
    /// </summary>
    public static List<PKSelfAllRankData> GetRecord(string GameId) {
        if (GameId == null || !Record_All.ContainsKey(GameId)) {
            Debug.Log("无记录！" + GameId);
            return null;
        }
        Debug.Log("有记录！");
        return Record_All[GameId];
    }
}
