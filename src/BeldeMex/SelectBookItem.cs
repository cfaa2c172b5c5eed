/*
 * Shows one card for a selected book. Init stores the four ids, builds the title from course data,
 * loads the cover, and adds a label for each unit of the book that is in the grade's selected unit
 * list. Unit names come from the OtherInfoManager cache, or are fetched and then cached when
 * missing. OnDeleteEvent hides the card and removes the grade, which can also remove its subject.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Singleton;

namespace BeldeMex
{
    public class SelectBookItem : MonoBehaviour
    {
        public Image bookImage;

        public Text bookNameText;

        /// <summary>
        /// 单元预制体
        /// </summary>
        public Transform unitPrefab;

        int SubjectID;
        int PharseID;
        int EditionID;
        int GradeID;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        //初始化
        public void Init(int subjectId, int pharseId, int editionId, OtherSelectBookData grade)
        {
            SubjectID = subjectId;
            PharseID = pharseId;
            EditionID = editionId;
            GradeID = grade.gradeId;

            SubjectData subData = UnityUISingleton<OptionalBookManager>.Instance.AllCourseData.SubjectData(subjectId);
            //版本
            EditionData edition = UnityUISingleton<OptionalBookManager>.Instance.GetEditionData(subjectId, pharseId, editionId);
            //年级
            GradeData gradeData = edition.GradeData(grade.gradeId);
            // Without grade data the title falls back to the ids joined by underscores. For
            // example, subject 3, phase 2, edition 7 and grade 11 give "3_2_7_11". Without subject
            // data, the subject id stands in for the subject name.
            bookNameText.text = gradeData != null ? "【" + (subData != null ? subData.subjectName : subjectId.ToString()) + "】" + edition.name + gradeData.gradeName : subjectId + "_" + pharseId + "_" + editionId + "_" + grade.gradeId;
            if (gradeData != null)
            {
                //教材封面
                StartCoroutine(WebTools.GetOtherBookSprite(gradeData.coverPicture, (Sprite sprite) =>
                {
                    if (sprite == null)
                    {
                        // A failed cover load falls back to a sprite from Resources.
                        bookImage.sprite = Resources.Load<Sprite>("Books/same-1");
                        return;
                    }
                    bookImage.sprite = sprite;
                }));

                OtherBook otherBook = Singleton<OtherInfoManager>.Instance.GetOtherBook(subjectId, pharseId, editionId, grade.gradeId);
                // A cache miss starts a fetch. Labels then appear only when the fetch succeeds,
                // and a failed fetch adds none.
                if (otherBook == null)
                {
                    //单元数据
                    StartCoroutine(WebTools.GetCourseUnits(subjectId, pharseId, editionId, grade.gradeId, (bool b, OtherBookStruct data) =>
                    {
                        if (b)
                        {
                            foreach (var unit in data.units)
                            {
                                // Only units in the saved selection get labels, and they appear in
                                // the book's unit order rather than in the order they were
                                // selected.
                                if (grade.unit != null && grade.unit.Contains(unit.id))
                                {
                                    CreateUnit(unit.name);
                                }
                            }

                            // The book is cached after its labels are made, so later cards for the
                            // same book take the cached branch.
                            Singleton<OtherInfoManager>.Instance.AddOtherBook(subjectId, pharseId, editionId, grade.gradeId, data.bookid, data.units);
                        }
                    }));
                }
                else
                {
                    foreach (var unit in otherBook.units)
                    {
                        if (grade.unit != null && grade.unit.Contains(unit.id))
                        {
                            CreateUnit(unit.name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 创建单元
        /// </summary>
        /// <param name="unit"></param>
        private void CreateUnit(string unit)
        {
            // The unit name goes into the first Text found in the clone.
            Component unitTf = Instantiate(unitPrefab, unitPrefab.parent);
            unitTf.gameObject.SetActive(true);
            unitTf.GetComponentInChildren<Text>().text = unit;
        }

        public void OnDeleteEvent()
        {
            // The card is only hidden. Because it stays in SelectBookDetails' bookObjs, the next
            // Show destroys it.
            gameObject.SetActive(false);
            Debug.Log("ondeleteevent ----------------------------------");
            // RemoveGrade updates both the data and the book selection UI, and it may cascade into
            // removing the subject.
            UnitySingle<OtherQuestionBankManager>.Instance.RemoveGrade(SubjectID, PharseID, EditionID, GradeID);
        }
    }
}
