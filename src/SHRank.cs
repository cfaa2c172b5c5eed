/*
 * Shows a leaderboard fetched from the web. Show activates the panel and requests SHRankData. On
 * success, Refresh sorts the entries by the chosen criterion (land count by default), rebuilds one
 * row per entry from the hidden prefab, marks the active sort button, and shows the player's own
 * rank. The sort buttons only re-sort cached data, so they do nothing before the first load. The
 * layout depends on child order: child 2 is the self-rank row, and child 3 is shown only while
 * child 2 is hidden.
 */
using System.Collections.Generic;
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SHRank : MonoBehaviour
{
    public enum RankAccord
    {
        QuestionCount = 1,
        BlockCount = 2,
        Rate = 3
    };
    /// <summary>
    /// 玩家排名预制
    /// </summary>
    public Transform itemPrefab;
    List<GameObject> playerObjs = null;
    SHRankData shRankData = null;

    RankAccord rankAccord = RankAccord.BlockCount;

    public Button rateBtn;
    public Button numBtn;
    public Button blockBtn;

    private void Start()
    {
        // The prefab stays hidden as a template, and each clone is activated in Create.
        itemPrefab.gameObject.SetActive(false);
        SetBtnEvents();
    }

    private void Update()
    {

    }

    void SetBtnEvents()
    {
        rateBtn.onClick.AddListener(delegate
        {
            OnRankAccordBtnEvent(RankAccord.Rate);
        });
        numBtn.onClick.AddListener(delegate
        {
            OnRankAccordBtnEvent(RankAccord.QuestionCount);
        });
        blockBtn.onClick.AddListener(delegate
        {
            OnRankAccordBtnEvent(RankAccord.BlockCount);
        });
    }


    public void Show()
    {
        gameObject.SetActive(true);
        LoadRankData();
    }

    public void Close()
    {
        // Stops a pending request so that its callback cannot refresh the panel after it is
        // closed.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    void LoadRankData()
    {
        // The self-rank row stays hidden until Refresh finds a personal rank.
        transform.GetChild(2).gameObject.SetActive(false);
        StartCoroutine(WebTools.GetWebDataWithoutForm<SHRankData>(Constants.base_url + Constants.GetRankingUrl, (value, info, result) =>
        {
            Debug.Log("获取太空家园排行榜：" + info);
            if (value)
            {
                // Runs only on success. On failure nothing changes and no rows are built.
                transform.parent.GetChild(0).gameObject.SetActive(false);
                shRankData = result;
                if (shRankData != null && shRankData.data != null)
                {
                    Refresh();
                }
            }
        }, true));
    }

    /// <summary>
    /// 设置个人排名
    /// </summary>
    void SetSelfRank(int index, SHRankRoot value)
    {
        transform.GetChild(2).gameObject.SetActive(true);
        transform.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = index.ToString();
        transform.GetComponentInChildren<HeadRoot>().SetSelfHead();

        TextMeshProUGUI[] infos = transform.GetChild(2).GetChild(2).GetComponentsInChildren<TextMeshProUGUI>();
        infos[0].text = "正确率：" + value.rate.ToString("0") + "%";
        infos[1].text = "答题量：" + value.num.ToString();
        infos[2].text = "土地量：" + value.blocks.ToString();
    }

    /// <summary>
    /// Shows the rank as a single left-aligned line and hides the row's children 1 and 2, which
    /// hold the avatar and the statistics.
    /// </summary>
    void SetSelfRank(int index)
    {
        transform.GetChild(2).gameObject.SetActive(true);
        var t = transform.GetChild(2).GetComponentInChildren<TextMeshProUGUI>();
        t.text = "本人排名：" + index.ToString();
        t.alignment = TextAlignmentOptions.Left;
        t.enableWordWrapping = false;
        transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).GetChild(2).gameObject.SetActive(false);
    }


    /// <summary>
    /// 生成个人信息UI
    /// </summary>
    void Create(int index, SHRankRoot value)
    {
        var item = Instantiate(itemPrefab, itemPrefab.parent);
        item.gameObject.SetActive(true);

        item.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = index.ToString();
        item.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = value.nickname;
        item.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = value.rate.ToString("0") + "%";
        item.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = value.num.ToString();
        item.GetChild(4).GetComponentInChildren<TextMeshProUGUI>().text = value.blocks.ToString();

        // index starts at 1. Ranks 1 and 2 get their own badge colour, and rank 3 falls into the
        // default case.
        if (index < 4)
        {
            Image image = item.GetChild(0).GetComponentInChildren<Image>(true);
            image.gameObject.SetActive(true);
            switch (index)
            {
                case 1:
                    image.color = Tools.HexToColor("FFC047");
                    break;
                case 2:
                    image.color = Tools.HexToColor("C2BFC2");
                    break;
                default:
                    image.color = Tools.HexToColor("E9A553");
                    break;
            }
        }

        // Created lazily, and filled with every row so that Clear can destroy them.
        if (playerObjs == null)
        {
            playerObjs = new List<GameObject>();
        }
        playerObjs.Add(item.gameObject);

    }

    /// <summary>
    /// Resets all three sort markers and then turns on only the marker for the active criterion.
    /// Each sort is descending and works in place on the cached list. List.Sort is not stable, so
    /// entries with equal values may change order between refreshes.
    /// </summary>
    public void Refresh()
    {
        rateBtn.transform.GetChild(1).gameObject.SetActive(false);
        numBtn.transform.GetChild(1).gameObject.SetActive(false);
        blockBtn.transform.GetChild(1).gameObject.SetActive(false);
        switch (rankAccord)
        {
            case RankAccord.QuestionCount:
                shRankData.data.rank.Sort((root1, root2) =>
                {
                    return root2.num.CompareTo(root1.num);
                });
                numBtn.transform.GetChild(1).gameObject.SetActive(true);
                break;
            case RankAccord.BlockCount:
                shRankData.data.rank.Sort((root1, root2) =>
                {
                    return root2.blocks.CompareTo(root1.blocks);
                });
                blockBtn.transform.GetChild(1).gameObject.SetActive(true);
                break;
            case RankAccord.Rate:
                shRankData.data.rank.Sort((root1, root2) =>
                {
                    return root2.rate.CompareTo(root1.rate);
                });
                rateBtn.transform.GetChild(1).gameObject.SetActive(true);
                break;
            default:
                break;
        }
        Clear();
        int index = 0;
        foreach (var item in shRankData.data.rank)
        {
            index++;
            Create(index, item);
        }
        // A negative personal rank leaves the self row as it was, hidden after a fresh load, so
        // child 3 is shown in its place.
        if(shRankData.data.personal >= 0)
        {
            SetSelfRank(shRankData.data.personal);
        }
        transform.GetChild(3).gameObject.SetActive(!transform.GetChild(2).gameObject.activeSelf);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so old rows still exist while the new ones are
    /// being created.
    /// </summary>
    void Clear()
    {
        if (playerObjs != null && playerObjs.Count > 0)
        {
            for (int i = 0; i < playerObjs.Count; i++)
            {
                Destroy(playerObjs[i]);
            }
        }
    }

    void OnRankAccordBtnEvent(RankAccord value)
    {
        // Ignored until the first successful load.
        if (shRankData == null)
        {
            return;
        }
        rankAccord = value;
        Refresh();
    }
}
