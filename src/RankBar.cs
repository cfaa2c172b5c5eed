/*
 * Shows either a personal or a team leaderboard for a game id. RankInit stores the type and id in
 * static fields and re-activates the bar; OnEnable then shows loadObj and starts
 * PKRankData.GetRank, whose callback fills the Self or Team panel with up to ten entries.
 * OpenSHRank sets IsSH so that enabling skips the fetch and Rank_SH is shown instead. OnDisable
 * hides all three panels. Because Rank_Type and Rank_GameID are static, every RankBar uses the
 * last choice made.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class RankBar : MonoBehaviour
{
    private static PKRankType Rank_Type = PKRankType.Self;
    private static string Rank_GameID = "";

    public GameObject loadObj;
    public GameObject Rank_Self;
    public GameObject Rank_Team;
    public SHRank Rank_SH;

    /// <summary>
    /// Set by OpenSHRank and cleared by RankInit; while true, OnEnable starts no rank fetch.
    /// </summary>
    private bool IsSH;
    public void RankInit(PKRankType type, string gameID)
    {
        Rank_Type = type;
        Rank_GameID = gameID;
        Debug.Log("Rank_GameID:" + Rank_GameID);
        IsSH = false;
        this.gameObject.SetActive(false); // an open bar runs OnEnable again, so the new choice is fetched
        this.gameObject.SetActive(true);
        // As last sibling the bar draws above the others under the same parent.
        this.transform.SetAsLastSibling();
    }

    void OnEnable()
    {
        loadObj.SetActive(true);
        if (!IsSH)
        {
            Debug.Log("打开排行榜：" + Rank_GameID);
            // The callback hides the loader and fills from PKRankData's stored results; a
            // Rank_Type other than Self or Team shows no panel.
            StartCoroutine(PKRankData.GetRank(Rank_GameID, Rank_Type, () => {
                loadObj.SetActive(false);
                switch (Rank_Type)
                {
                    case PKRankType.Self:
                        SetSelfRank(PKRankData.GetSelfRank());
                        Rank_Self.SetActive(true);
                        break;

                    case PKRankType.Team:
                        SetTeamRank(PKRankData.GetTeamRank());
                        Rank_Team.SetActive(true);
                        break;
                }
            }));
        }
    }
    /// <summary>
    /// Uses ten row children of the ScrollRect content; rows past data.ranking.Count are hidden, so
    /// 4 entries fill rows 0-3 with ranks 1-4 and hide rows 4-9, and entries past the tenth never
    /// show.
    /// </summary>
    void SetSelfRank(PKSelfRankAllData data)
    {
        Rank_Self.transform.GetChild(2).GetComponent<HeadRoot>().SetSelfHead();
        // Child 1 shows the user's own position from data.user.ix.
        Rank_Self.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = data.user.ix.ToString();
        RectTransform content = Rank_Self.transform.GetChild(0).GetComponent<ScrollRect>().content;
        for (int i = 0; i < 10; i++)
        {
            if (i + 1 > data.ranking.Count)
            {
                content.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                content.GetChild(i).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = (i + 1).ToString();
                content.GetChild(i).GetChild(1).GetComponent<HeadRoot>().SetHead(data.ranking[i].avatar, data.ranking[i].nickname);
                content.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same ten-row layout as SetSelfRank, but each row's child 1 holds one head per team member.
    /// </summary>
    void SetTeamRank(PKTeamRankAllData data)
    {
        Rank_Team.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = data.user.ix.ToString();
        SetPresonData(Rank_Team.transform.GetChild(2), data.user.member);
        RectTransform content = Rank_Team.transform.GetChild(0).GetComponent<ScrollRect>().content;
        for (int i = 0; i < 10; i++)
        {
            if (i + 1 > data.ranking.Count)
            {
                content.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                content.GetChild(i).GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = (i + 1).ToString();
                SetPresonData(content.GetChild(i).GetChild(1), data.ranking[i].member);
                content.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides every head under par, then fills one per member, cloning child 0 when members
    /// outnumber heads; with 3 heads and 5 members two clones are added. Surplus heads stay hidden
    /// rather than destroyed, and par needs a child 0 to clone.
    /// </summary>
    void SetPresonData(Transform par, List<PKPlayerData> member)
    {
        Debug.Log(par);
        Debug.Log(member);
        for (int i=0; i< par.childCount; i++)
        {
            par.GetChild(i).gameObject.SetActive(false);
        }
        for (int i=0; i<member.Count; i++)
        {
            Debug.Log(member[i]);
            Debug.Log(member[i].avatar);

            Debug.Log(member[i].nickname);
            // Index i does not exist yet; the clone is appended last, so it becomes index i.
            if (par.childCount-1 < i)
            {
                Instantiate(par.GetChild(0).gameObject, par);
            }
            par.GetChild(i).GetComponent<HeadRoot>().SetHead(member[i].avatar, member[i].nickname);

            par.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Activating an inactive bar runs OnEnable with IsSH already true, so no fetch starts.
    /// </summary>
    public void OpenSHRank() {
        IsSH = true;
        this.gameObject.SetActive(true);
        Rank_SH.Show();
    }

    /// <summary>
    /// Clears all panels so the next enable shows only what its fetch or OpenSHRank turns on.
    /// </summary>
    void OnDisable()
    {
        Rank_Self.SetActive(false);
        Rank_Team.SetActive(false);
        Rank_SH.Close();
    }
}
