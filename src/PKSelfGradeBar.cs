/*
 * Rebuilds a ranking list each time the object is enabled: it empties the container, requests all
 * rank data, then creates one row per record. Each row uses a self or team template depending on
 * the record's mold.
 */
using UnityEngine;
using UnityEngine.UI;

public class PKSelfGradeBar : MonoBehaviour
{

    public GameObject Obj_self;

    public GameObject Obj_Team;

    public Transform Obj_Par;

    void OnEnable()
    {
        BarInit();
    }

    void BarInit()
    {
        while (Obj_Par.childCount > 0)
        {
            // DestroyImmediate shrinks childCount at once; a deferred destroy would leave the loop
            // spinning on the same child.
            DestroyImmediate(Obj_Par.GetChild(0).gameObject);
        }
        StartCoroutine(PKRankData.GetAllRank(() =>
        {
            var allData = PKRankData.GetAllRecord();
            int i = 0;
            foreach (var item in allData)
            {
                foreach (var item2 in item.Value)
                {
                    // Numbering continues across groups, e.g. groups of 2 and 3 records give rows
                    // 1 to 5.
                    i++;
                    SetRank(item2, i);
                }
            }
        }));
    }

    void SetRank(PKSelfAllRankData data, int i)
    {
        Transform par;
        if (data.mold == 1)
        {
            par = Instantiate(Obj_self, Obj_Par).transform;
            par.GetChild(4).GetComponent<HeadRoot>().SetSelfHead();
        }
        else
        {
            par = Instantiate(Obj_Team, Obj_Par).transform;
            Transform headPar = par.GetChild(4);
            for (int j = 0; j < data.member.Count; j++)
            {
                // Head slots are cloned from the first one as needed, e.g. 3 members with 1 slot
                // clone it twice.
                if (headPar.childCount - 1 < j)
                {
                    Instantiate(headPar.GetChild(0).gameObject, headPar);
                }
                headPar.GetChild(j).GetComponent<HeadRoot>().SetHead(data.member[j].avatar, data.member[j].nickname);
            }
        }
        // Children 0 to 3 of both templates hold the row number, game id, score and ranking texts,
        // and child 4 holds the heads.
        par.GetChild(0).GetComponent<Text>().text = i.ToString();
        par.GetChild(1).GetComponent<Text>().text = data.gameID;
        par.GetChild(2).GetComponent<Text>().text = data.score.ToString();
        par.GetChild(3).GetComponent<Text>().text = data.ranking.ToString();
    }
}
