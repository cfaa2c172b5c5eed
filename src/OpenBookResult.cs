/*
 * Submits course-opening requests for the subject rows the user left editable, and shows progress
 * and the outcome. OpenBook resets the panels and flags and filters the rows. OpenAbleOpen then
 * walks the list one request at a time: each server callback appends a line to tipText, removes
 * the head and recurses, so requests run in order and never overlap. When the list is empty,
 * isSucess and isWait pick the error, warning or success panel, and the OK button appears.
 */
using System.Collections.Generic;
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

public class OpenBookResult: MonoBehaviour
{
    public GameObject ingObj;
    public GameObject sucessObj;
    public GameObject waringObj;
    public GameObject errorObj;
    public GameObject okbtnObj;
    public Text tipText;
    
    /// <summary>
    /// Cleared by a failed request or an unknown server code; it selects the error panel and
    /// decides whether OK closes the whole manager.
    /// </summary>
    private bool isSucess;
    /// <summary>
    /// Set when a row had no complete stage, edition and grade selection and was skipped.
    /// </summary>
    private bool isWait;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenBook(List<OpenBookSubject> subjects)
    {
        ingObj.SetActive(true);
        sucessObj.SetActive(false);
        waringObj.SetActive(false);
        errorObj.SetActive(false);
        okbtnObj.SetActive(false);
        // A fresh list is needed because OpenAbleOpen removes entries as it goes; rows already
        // locked by a success are left out.
        var ableList = new List<OpenBookSubject>();
        foreach (var item in subjects)
        {
            if (item.IsUpData())
            {
                ableList.Add(item);
            }
        }

        tipText.text = "";
        isSucess = true;
        isWait = false;
        OpenAbleOpen(ableList);
    }

    private void OpenAbleOpen(List<OpenBookSubject> ableList)
    {
        if (ableList.Count > 0)
        {
            // Fails for hidden rows or an incomplete selection; those take the else branch without
            // a request.
            if (ableList[0].TryGetUpData(out var subject, out var pharse, out var edition, out var grade))
            {
                tipText.text += (tipText.text.Length <= 0 ? "" : "\n") + "正在开通【" + subject.subjectName + "】";
                tipText.text += "\n    阶段：" + pharse.pharseName;
                tipText.text += "\n    版本：" + edition.name;
                tipText.text += "\n    年级：" + grade.gradeName;
                StartCoroutine(WebTools.OpenCourse(Data.loginData.data.account, subject.subjectId, pharse.pharseId,
                    edition.editionId, grade.gradeId, "0", (result, info) =>
                    {
                        if (result)
                        {
                            // The response may list several accounts; only the entry for the
                            // logged-in account is read. With no such entry, nothing is appended
                            // and the flags stay unchanged.
                            var acc = Tools.JsonToClass<OpenBookResultData>(info).data.Find(acc =>
                                acc.account == Data.loginData.data.account);
                            var str = "";
                            if (acc != null)
                            {
                                switch (acc.open)
                                {
                                    case 0:
                                        str = "开通失败：课程卡未激活";
                                        break;
                                    case 1:
                                        // Locks the row and records it with OptionalBookManager,
                                        // so a later OpenBook skips it.
                                        ableList[0].OpenBookSucessState();
                                        str = "开通成功：【" + string.Join("、", acc.openGrade) + "】";
                                        break;
                                    case -1:
                                        str = "开通失败：课程卡未开通";
                                        break;
                                    case -2:
                                        str = "开通失败：课程卡过期";
                                        break;
                                    case -3:
                                        str = "开通失败：修改次数用完";
                                        break;
                                    default:
                                        if (isSucess)
                                        {
                                            isSucess = false;
                                        }

                                        str = "开通失败：未知原因";
                                        break;
                                }

                                tipText.text += "\n<color=" + (acc.open == 1 ? "green" : "red") + ">【" +
                                                subject.subjectName + "】" + str + "</color>";
                            }
                        }
                        else
                        {
                            if (isSucess)
                            {
                                isSucess = false;
                            }

                            tipText.text += "\n<color=red>【" + subject.subjectName + "】" + "开通失败：" + info +
                                            "</color>";
                        }

                        // The next request starts only from inside this callback, which keeps
                        // exactly one request in flight.
                        ableList.RemoveAt(0);
                        OpenAbleOpen(ableList);
                    }));
            }
            else
            {
                Debug.Log("OpenAbleOpen faild: " + ableList[0].subjectText.text);
                tipText.text += ("【" + ableList[0].subjectText.text + "】" + "尚未开通\n");
                isWait = true;
                ableList.RemoveAt(0);
                OpenAbleOpen(ableList);
            }
        }
        else
        {
            ingObj.SetActive(false);
            if (!isSucess)
            {
                errorObj.SetActive(true);
            }
            else
            {
                // No failures but some skipped rows give the warning panel.
                if (isWait)
                {
                    waringObj.SetActive(true);
                }
                else
                {
                    sucessObj.SetActive(true);
                }
            }

            okbtnObj.SetActive(true);
        }
    }

    public void OnOkBtnClicked()
    {
        // Only a full success closes OpenBookManager; otherwise just this result panel hides so
        // the user can correct the rows.
        if (isSucess && !isWait)
        {
            gameObject.SetActive(false);
            UnityUISingleton<OpenBookManager>.Instance.Close();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
