/*
 * Lists the courses opened for the logged-in account. GetData fetches the records and creates one
 * item for every book in every record. Each item's button calls ChangeOpeningEvent, which tells
 * OpenBookManager to switch to that book's subject and closes MyInfo. Items are kept in
 * courseObjs, so ClearData can destroy them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using BeldeMex;
using UnityEngine.UI;

public class MyOpenBook : MyBase
{
    ListData<CourseOpeningRecordData> courseOpeningData;
    public Transform prefab;
    List<GameObject> courseObjs;

    private void Start()
    {
        // The template stays hidden; only its clones are shown.
        prefab.gameObject.SetActive(false);
    }

    protected override void GetData()
    {
        Debug.Log("获取开通课本数据");

        base.GetData();

        if (IsGetData)
        {
            StartCoroutine(WebTools.GetCourseOpening(Data.loginData.data.account, delegate (bool result, ListData<CourseOpeningRecordData> info)
            {
                // The loading overlay is closed whether the request succeeds or fails.
                UnityUISingleton<MyInfo>.Instance.CloseLoading();
                if (result)
                {
                    courseOpeningData = info;
                    if (courseOpeningData == null || courseOpeningData.data == null || courseOpeningData.data.Count <= 0)
                    {
                        // An empty reply leaves IsGetData set, so the next Show fetches again.
                        UnityUISingleton<MyInfo>.Instance.ShowNoData();
                        return;
                    }

                    // Init then calls ClearData, which through MyBase sets IsGetData back to true
                    // unless IsLoopGetData is on.
                    IsGetData = false;
                    UnityUISingleton<MyInfo>.Instance.CloseNoData();
                    Init();
                }
            }));
        }
    }

    void Init()
    {
        // Destroys the items from an earlier fetch before new ones are created.
        ClearData();

        InstantiateOpeningBooks();
    }

    void InstantiateOpeningBooks()
    {
        foreach (CourseOpeningRecordData dataInfo in courseOpeningData.data)
        {
            foreach (CourseOpeningRecordData.CourseOpeningBook book in dataInfo.list)
            {
                CreateOpeningBook(book);
            }
        }
    }

    void CreateOpeningBook(CourseOpeningRecordData.CourseOpeningBook book)
    {
        // The clone is placed under the template's parent and gets this panel's handler for its
        // button.
        Transform bookItem = Instantiate(prefab, prefab.parent);
        bookItem.gameObject.SetActive(true);

        bookItem.GetComponent<MyOpenBookItem>().Init(book, ChangeOpeningEvent);
        if (courseObjs == null)
        {
            courseObjs = new List<GameObject>();
        }
        courseObjs.Add(bookItem.gameObject);
    }

    void ChangeOpeningEvent(CourseOpeningRecordData.CourseOpeningBook book)
    {
        UnityUISingleton<OpenBookManager>.Instance.UpdateOpenBook(book.subjectId);
        UnityUISingleton<MyInfo>.Instance.Close();
    }

    public override void Show()
    {
        if (IsGetData)
        {
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        base.Show();
    }

    public override void ClearData()
    {
        base.ClearData();

        Debug.Log("清空开通课本数据");

        // Only the clones in courseObjs are destroyed; the template is kept.
        if (courseObjs != null && courseObjs.Count > 0)
        {
            for (int i = 0; i < courseObjs.Count; i++)
            {
                Destroy(courseObjs[i]);
            }
            courseObjs.Clear();
        }
    }
}
