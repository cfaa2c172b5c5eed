/*
 * Serializable classes whose field names must match the JSON keys. JsonUtility maps them when
 * PKRankData sends reports and team members, and when it reads rankings and records from replies.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PKPlayerData
{
    public string account;
    public string nickname;
    public string avatar;

    public int score;

}

/// <summary>
/// A list alone is wrapped in a class because JsonUtility.ToJson serializes objects, not bare
/// lists.
/// </summary>
[System.Serializable]
public class PKTeamSaveData
{
    public List<PKPlayerData> member;
}


[System.Serializable]
public class PKSelfRankAllData 
{
    public List<PKPlayerData> ranking;
    public PKSelfRankUserData user;
}

[System.Serializable]
public class PKSelfRankUserData
{
    public string account;
    public string nickname;
    public string avatar;

    public int score;

    public int ix;
}

[System.Serializable]
public class PKTeamRankAllData
{
    public List<PKTeamRankData> ranking;
    public PKTeamRankUserData user;
}

[System.Serializable]
public class PKTeamRankData
{
    public int totalScore;
    public List<PKPlayerData> member;
    public string idRooms;
}
[System.Serializable]
public class PKTeamRankUserData
{
    public int totalScore;
    public List<PKPlayerData> member;
    public string idRooms;
    public int ix;
}

/// <summary>
/// One entry of the record array in GetAllRank's reply. PKRankData groups these entries by gameID.
/// </summary>
[System.Serializable]
public class PKSelfAllRankData
{
    public string gameID;
    public List<PKPlayerData> member;
    public int ranking;
    public int startTime;
    public int mold;
    public int score;
}

[System.Serializable]
public class PKSelfRecord
{
    public List<PKSelfAllRankData> record;
}

/// <summary>
/// Serialized into the reports field by both save methods.
/// </summary>
[System.Serializable]
public class PKSelfReportData
{
    public List<string> words;
    public List<string> sentences;
}
