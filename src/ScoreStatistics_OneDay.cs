/*
 * Shows one day's score summary and a per-difficulty breakdown for a subject. RefreshData stores
 * the subject id and Show stores the timestamp. GetData then clears the previous rows, shows the
 * loading object and requests that day's topics. On success it fills the totals and one cloned row
 * per list entry; on failure noDataEvent fires. RefreshData must be called before Show for its
 * subject to be used in the request.
 */
using System.Collections.Generic;
using DG.Tweening;
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScoreStatistics_OneDay : MonoBehaviour
{
    public UIEvent.SimpleEvent noDataEvent;
    public UIEvent.SimpleEvent hasDataEvent;
    public GameObject loadingObj;
    private TodayTopicsData dayTopicsData;
    public TextMeshProUGUI accuracyText;
    public TextMeshProUGUI totalText;
    public TextMeshProUGUI correct_numText;
    public TextMeshProUGUI dateTimeText;
    public Transform prefab;
    private List<GameObject> objs;

    private int subjectID;
    private int timestamp;


    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void RefreshData(int value)
    {
        // Only stored here; the next Show uses it.
        subjectID = value;
    }

    public void Show(int _timestamp, string timeString)
    {
        gameObject.SetActive(true);
        dateTimeText.text = timeString + "的成绩";
        timestamp = _timestamp;
        GetData();
    }


    private void GetData()
    {
        // Old rows and totals are cleared before the request, so a failed request leaves zeros and
        // no rows.
        DeleteObjs();
        loadingObj.SetActive(true);
        StartCoroutine(WebTools.GetTodaytopics(timestamp, subjectID, (result, data) =>
        {
            loadingObj.SetActive(false);
            if (result)
            {
                hasDataEvent?.Invoke();
                dayTopicsData = data;
                SetDayData();
                SetDetailData();
            }
            else
            {
                noDataEvent?.Invoke();
            }
        }));
    }

    private void SetDayData()
    {
        if (dayTopicsData != null)
        {
            accuracyText.text = dayTopicsData.accuracy + "%";
            totalText.text = dayTopicsData.total.ToString();
            correct_numText.text = dayTopicsData.correct_num.ToString();
        }
    }

    private void SetDetailData()
    {
        // Nothing is built when there is no data or the list is empty, so the table stays without
        // rows.
        if (dayTopicsData != null && dayTopicsData.list.Count > 0)
        {
            foreach (var topic in dayTopicsData.list)
            {
                CreateDetail(topic);
            }
        }
    }

    private void CreateDetail(TodayTopicsStruct topic)
    {
        // Clones the template under its own parent; the clone's first four children show
        // difficulty, accuracy percent, total and correct count, in that order.
        var obj = Instantiate(prefab, prefab.parent);

        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text =
            topic.diff.ToString();
        obj.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text =
            topic.accuracy + "%";
        obj.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text =
            topic.total.ToString();
        obj.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text =
            topic.correct_num.ToString();
        obj.gameObject.SetActive(true);
        // The list is created on first use and tracks the clones for DeleteObjs.
        if (objs == null)
            objs = new List<GameObject>();
        objs.Add(obj.gameObject);
    }

    private void DeleteObjs()
    {
        accuracyText.text = "0";
        totalText.text = "0";
        correct_numText.text = "0";
        if (objs != null && objs.Count > 0)
        {
            for (var i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }

            objs.Clear();
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // hasDataEvent is raised on close as well as after a successful load.
        hasDataEvent?.Invoke();
        loadingObj.SetActive(false);
    }

    public void ClearData()
    {
        dayTopicsData = null;
    }
    
}
