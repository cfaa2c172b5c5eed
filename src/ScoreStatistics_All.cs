/*
 * Lists per-day study records for one subject as rows cloned from a template, fetched once and
 * kept until ClearData. RefreshData sets the subject id, and Show activates the panel and calls
 * GetData, which requests records only when none are held. Records are sorted by date and each
 * becomes a row showing date, accuracy, total and correct count. Clicking a row passes its date to
 * clickEvent, and hasDataEvent or noDataEvent reports how the fetch ended.
 */
using BeldeMex;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreStatistics_All : MonoBehaviour
{
    public DelegateManager.SimpleDelegateString clickEvent;
    public UIEvent.SimpleEvent noDataEvent;
    public UIEvent.SimpleEvent hasDataEvent;
    public GameObject loadingObj;
    public Transform prefab;
    /// <summary>
    /// Rows created by CreateDetail; DeleteObjs destroys them before a new fetch so old rows are
    /// not shown twice.
    /// </summary>
    private List<GameObject> objs;

    private int subjectID;

    private ListData<StudyCalendarData> listData;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Show()
    {
        gameObject.SetActive(true);

        GetData();
    }

    /// <summary>
    /// Skips the request when records are held, so a new subjectID from RefreshData only takes
    /// effect after ClearData.
    /// </summary>
    private void GetData()
    {
        if (listData == null || listData.data.Count <= 0)
        {
            loadingObj.SetActive(true);
            DeleteObjs();
            StartCoroutine(WebTools.GetStudyCalendar(subjectID, (result, data) =>
            {
                loadingObj.SetActive(false);
                if (result)
                {
                    hasDataEvent?.Invoke();
                    listData = data;
                    CreateDetails();
                }
                else
                {
                    noDataEvent?.Invoke();
                }
            }));
        }
    }

    private void CreateDetails()
    {
        if (listData != null && listData.data.Count > 0)
        {
            // Compares the date strings, so rows come out in time order only when the strings sort
            // that way, such as fixed-width year-month-day text.
            listData.data.Sort((data1, data2) => data1.date.CompareTo(data2.date));
            foreach (var data in listData.data)
            {
                CreateDetail(data);
            }
        }
        else
        {
            noDataEvent?.Invoke();
        }
    }

    /// <summary>
    /// The template's first four children must each hold a TextMeshProUGUI, in the order date,
    /// accuracy, total, correct count; the template itself stays under the same parent.
    /// </summary>
    private void CreateDetail(StudyCalendarData data)
    {
        Transform obj = Instantiate(prefab, prefab.parent);
        obj.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = data.date;
        obj.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = data.accuracy + "%";
        obj.GetChild(2).GetComponentInChildren<TextMeshProUGUI>().text = data.total.ToString();
        obj.GetChild(3).GetComponentInChildren<TextMeshProUGUI>().text = data.correct_num.ToString(); ;
        // Each new row goes just before the parent's last child as it was before this clone, so
        // rows keep the sorted order.
        obj.SetSiblingIndex(obj.parent.childCount - 2);
        // The lambda captures this row's record, so each row reports its own date.
        obj.GetComponent<Button>().onClick.AddListener(() =>
        {
            Debug.Log("查看" + data.date + "的数据");
            clickEvent?.Invoke(data.date);
        });
        obj.gameObject.SetActive(true);
        if (objs == null)
        {
            objs = new List<GameObject>();
        }
        objs.Add(obj.gameObject);
    }

    public void SetEvent(DelegateManager.SimpleDelegateString _event)
    {
        clickEvent = _event;
    }

    private void DeleteObjs()
    {
        if (objs != null && objs.Count > 0)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }
            objs.Clear();
        }
    }

    public void RefreshData(int value)
    {
        subjectID = value;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        hasDataEvent?.Invoke();
        loadingObj.SetActive(false);
    }

    /// <summary>
    /// Only drops the records; the rows stay until the next GetData, which now runs because
    /// listData is null.
    /// </summary>
    public void ClearData()
    {
        listData = null;
    }
}
