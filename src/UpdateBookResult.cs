/*
 * Submits changed course selections for the given subject rows and shows progress and the outcome.
 * UpdateOpenBook resets the panels and isSucess, then UpdateBook handles the head of the list. A
 * row with a complete selection gets one request, whose callback appends a result line, removes
 * the head and recurses, so requests run one after another in list order. Rows without a complete
 * selection are dropped silently. When the list is empty, the error or success panel and the OK
 * button are shown.
 */
using System.Collections.Generic;
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

public class UpdateBookResult : MonoBehaviour
{
    public GameObject ingObj;
    public GameObject sucessObj;
    public GameObject errorObj;
    public GameObject okbtnObj;
    public Text tipText;

    private bool isSucess;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void UpdateOpenBook(List<UpdateBookSubject> subjects)
    {
        ingObj.SetActive(true);
        sucessObj.SetActive(false);
        errorObj.SetActive(false);
        okbtnObj.SetActive(false);

        tipText.text = "";
        isSucess = true;
        // The caller's list is used in place: UpdateBook removes each entry it handles, so the
        // list ends up empty.
        UpdateBook(subjects);
    }

    private void UpdateBook(List<UpdateBookSubject> ableList)
    {
        Debug.Log("updatebook--------------------   0");
        if (ableList.Count > 0)
        {
            Debug.Log("updatebook--------------------   1");
            // Fails when the row lacks a stage, edition or grade; such rows are skipped with no
            // text and no change to isSucess.
            if (ableList[0].TryGetUpData(out var subject, out var pharse, out var edition, out var grade))
            {
                Debug.Log("updatebook--------------------   2");
                // Each row's block starts on a new line, except the first.
                tipText.text += (tipText.text.Length <= 0 ? "" : "\n") + "【" + subject.subjectName + "】开通的课本将修改为：";
                tipText.text += "\n    阶段：" + pharse.pharseName;
                tipText.text += "\n    版本：" + edition.name;
                tipText.text += "\n    年级：" + grade.gradeName;
                StartCoroutine(WebTools.OpenCourse(Data.loginData.data.account, subject.subjectId, pharse.pharseId,
                    edition.editionId, grade.gradeId, "0", (result, info) =>
                    {
                        if (result)
                        {
                            // Only the entry for the logged-in account counts; with no such entry,
                            // no line is appended and isSucess is unchanged.
                            var acc = Tools.JsonToClass<OpenBookResultData>(info).data.Find(acc =>
                                acc.account == Data.loginData.data.account);
                            var str = "";
                            if (acc != null)
                            {
                                // Every server refusal code, unknown ones included, clears
                                // isSucess, so the run ends on the error panel.
                                if (acc.open != 1)
                                {
                                    isSucess = false;
                                }
                                switch (acc.open)
                                {
                                    case 0:
                                        str = "修改失败：课程卡未激活";
                                        break;
                                    case 1:
                                        // Updates the row's book data and calls SetState(false) on
                                        // it.
                                        ableList[0].UpdateOpenBookData();
                                        ableList[0].SetState(false);
                                        str = "修改成功：【" + string.Join("、", acc.openGrade) + "】";
                                        break;
                                    case -1:
                                        str = "修改失败：课程卡未开通";
                                        break;
                                    case -2:
                                        str = "修改失败：课程卡过期";
                                        break;
                                    case -3:
                                        str = "修改失败：修改次数用完";
                                        break;
                                    default:
                                        str = "修改失败：未知原因";
                                        break;
                                }

                                tipText.text += "\n<color=" + (acc.open == 1 ? "green" : "red") + ">【" +
                                                subject.subjectName + "】" + str + "</color>";
                            }
                        }
                        else
                        {
                            // A request that fails before the server answers also ends the run on
                            // the error panel; info carries the failure text.
                            if (isSucess)
                            {
                                isSucess = false;
                            }

                            tipText.text += "\n<color=red>【" + subject.subjectName + "】" + "修改失败：" + info +
                                            "</color>";
                        }

                        // The next request starts only from inside the callback, which keeps one
                        // request in flight at a time.
                        ableList.RemoveAt(0);
                        UpdateBook(ableList);
                    }));
            }
            else
            {
                Debug.Log("updatebook--------------------   3");
                ableList.RemoveAt(0);
                UpdateBook(ableList);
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
                sucessObj.SetActive(true);
            }

            okbtnObj.SetActive(true);
        }
    }

    public void OnOkBtnClicked()
    {
        // After a full success, OK also closes OpenBookManager; after any failure, only this panel
        // hides.
        if (isSucess)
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
