/*
 * Builds the PK hall's game list and detail panel. The first Start creates the static caches,
 * loads ComData.json and then all rank data; later Starts only reload rank data, since the static
 * dictionaries persist. FeedData caches a sprite and an entry per game name, clones Pre_Game until
 * there are enough siblings, binds each sibling to an entry, and turns on the first toggle.
 * Through PKSelectBtn, that toggle calls SelectClick, which fills the detail view, rewires the
 * rank button and shows one history row per record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PKHallManager : MonoBehaviour
{
    public GameObject Pre_Game;
    public Image Icon_Game;
    public Text Name_Game;
    public Text Time_Game;
    public Button Btn_Rank;
    public Button Btn_Begin;
    /// <summary>
    /// Both static caches are keyed by game name, so a duplicate name keeps its first entry and
    /// first sprite.
    /// </summary>
    private static Dictionary<string, Data_Com> ComData;
    private static Dictionary<string, Sprite> IconData;
    public Transform HisBar;

    private void Start()
    {
        if (ComData == null)
        {
            ComData = new Dictionary<string, Data_Com>();
            IconData = new Dictionary<string, Sprite>();

            StartCoroutine(PKComData.ReadJson(()=> {
                StartCoroutine(PKRankData.GetAllRank(() =>
                {
                    FeedData();
                }));
            }));

        }
        else
        {
            StartCoroutine(PKRankData.GetAllRank(() =>
            {
                FeedData();
            }));
        }
        
        
    }

    private void FeedData()
    {
        foreach (var _com in PKComData.data.ComList)
        {
            if (!IconData.ContainsKey(_com.name))
            {
                IconData.Add(_com.name, WebTools.DownLoadSpriteByUrl(Application.streamingAssetsPath + _com.icon));
            }
        }

        for (int i = 0; i < PKComData.data.ComList.Count; i++)
        {
            if (!ComData.ContainsKey(PKComData.data.ComList[i].name))
            {
                ComData.Add(PKComData.data.ComList[i].name, PKComData.data.ComList[i]);
            }
        }

        Debug.Log("ComData:" + ComData.Count);

        // need counts every sibling, including Pre_Game itself; e.g. 2 siblings and 5 games give 3
        // clones. Extra siblings beyond the game count are left with whatever they held before.
        int need = Pre_Game.transform.parent.childCount;
        Transform p_tran = Pre_Game.transform.parent;
        if (need < ComData.Count)
        {
            need = ComData.Count - need;
            for (int i = 0; i < need; i++)
            {
                Instantiate(Pre_Game, p_tran);
            }
        }

        // Child i is bound to the i-th entry in the dictionary's enumeration order.
        var item = ComData.GetEnumerator();
        for (int i = 0; i < ComData.Count; i++)
        {
            item.MoveNext();
            p_tran.GetChild(i).GetComponent<PKSelectBtn>().SetData(item.Current.Key, item.Current.Value.gameID, SelectClick);
        }


        // Turning on the first toggle fires its value-changed listener, which selects the first
        // game.
        p_tran.GetChild(0).GetComponent<Toggle>().isOn = true;
    }

    private void SelectClick(string name, string gameID)
    {
        Icon_Game.sprite = IconData[name];
        Name_Game.text = name;
        Time_Game.text = ComData[name].time;
        // Removing earlier listeners first keeps the button bound only to the currently selected
        // game.
        Btn_Rank.onClick.RemoveAllListeners();
        Btn_Rank.onClick.AddListener(() =>
        {
            PKMainManager.Get.Rank_Bar.RankInit(PKRankType.Team, gameID);
        });
        Btn_Rank.interactable = true;
        Btn_Begin.interactable = true;

        List<PKSelfAllRankData> data = PKRankData.GetRecord(gameID);
        if (data != null)
        {
            Debug.Log("有记录！");
            HisBar.gameObject.SetActive(true);
            // All rows are hidden, then one is re-shown per record, cloning the first row when
            // short; e.g. 2 rows and 4 records add 2 clones.
            for (int j = 0; j < HisBar.childCount; j++)
            {
                HisBar.GetChild(j).gameObject.SetActive(false);
            }

            for (int i = 0; i < data.Count; i++)
            {
                if (HisBar.childCount - 1 < i)
                {
                    Instantiate(HisBar.GetChild(0).gameObject, HisBar);
                }
                Transform item = HisBar.GetChild(i);
                // Each row gets the game's icon and a button opening the team ranking for this
                // game id.
                item.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = IconData[name];
                item.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().onClick.RemoveAllListeners();
                item.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(
                    ()=> 
                    {
                        PKMainManager.Get.Rank_Bar.RankInit(PKRankType.Team, gameID);
                    });
                item.gameObject.SetActive(true);
            }
        }
        else
        {
            // No record for this game hides the whole history bar.
            HisBar.gameObject.SetActive(false);
        }
    }

}
