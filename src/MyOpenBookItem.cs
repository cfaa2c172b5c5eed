/*
 * Fills one opened-course item: its subject, its start and end dates as long dates, and a button
 * that passes the book to the given callback. It then clones the grade template once for each
 * grade string. Finally it starts Tools.UpdateLayout on its own RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BeldeMex;

public class MyOpenBookItem : MonoBehaviour
{
    public TextMeshProUGUI bookText, startdateTimeText, enddateTimeText;
    public Button changeBtn;
    public Transform gradePrefab;

    public void Init(CourseOpeningRecordData.CourseOpeningBook openingBook, Action<CourseOpeningRecordData.CourseOpeningBook> btnEvent)
    {
        bookText.text = "【科目·版本】" + openingBook.subject;
        // openDate and endDate are turned into text before Tools.GetDateTime converts them.
        startdateTimeText.text = "【开通时间】" + Tools.GetDateTime(openingBook.openDate.ToString()).ToLongDateString();
        enddateTimeText.text = "【结束时间】" + Tools.GetDateTime(openingBook.endDate.ToString()).ToLongDateString();

        // Earlier handlers are removed so one click invokes only this book's callback.
        changeBtn.onClick.RemoveAllListeners();
        changeBtn.onClick.AddListener(delegate ()
        {
            btnEvent?.Invoke(openingBook);
        });

        // The template is hidden; only the clones made below show grade text.
        gradePrefab.gameObject.SetActive(false);
        foreach (string str in openingBook.grade)
        {
            Component gradeLabel = Instantiate(gradePrefab, gradePrefab.parent);
            gradeLabel.GetComponentInChildren<TextMeshProUGUI>().text = str;
            gradeLabel.gameObject.SetActive(true);
        }
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>(), null));
    }
}
