/*
 * Lists every unit of the book currently chosen in OptionalBookManager as toggle rows. Refresh
 * clears the old rows, then sets the cover and name and, once the units are known, the count. It
 * builds rows from the OtherInfoManager cache or, on a miss, from a fetch that fills the cache.
 * Child 1 of each row marks selection; clicking flips it and calls AddUnit or RemoveUnit on
 * OtherQuestionBankManager.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Singleton;

namespace BeldeMex
{
    public class UnitCtrl : MonoBehaviour
    {
        /// <summary>
        /// Holds the rows created since the last Refresh, which destroys them.
        /// </summary>
        List<GameObject> units = new List<GameObject>();

        public Transform unitPrefab;

        public Image bookImage;

        public Text bookNameText;

        public Text unitCountText;

        private string Level;
        private string Version;
        private string BookID;

        /// <summary>
        /// key is the unit id. It also becomes the row's GameObject name and is the id passed to
        /// AddUnit and RemoveUnit.
        /// </summary>
        private void CreateUnit(int key, string name, int aiunit, string bookid)
        {
            Transform unitTf = Instantiate(unitPrefab, unitPrefab.parent);
            unitTf.gameObject.SetActive(true);
            unitTf.name = key.ToString();
            //ai陪练背单词选择的功能字体
            unitTf.GetChild(0).GetComponent<Text>().text = name;
            //选课界面字体
            unitTf.GetChild(1).GetComponentInChildren<Text>().text = name;
            // The starting mark comes from IsHasUnit, which checks only the unit list and ignores
            // aiword units.
            unitTf.GetChild(1).gameObject.SetActive(UnitySingle<OtherQuestionBankManager>.Instance.IsHasUnit(UnityUISingleton<OptionalBookManager>.Instance.SubjectID, UnityUISingleton<OptionalBookManager>.Instance.PharseId, UnityUISingleton<OptionalBookManager>.Instance.EditionId, UnityUISingleton<OptionalBookManager>.Instance.GradeId, key));
            // The book ids are read from OptionalBookManager when the row is clicked, not captured
            // when the row is created.
            unitTf.GetComponent<Button>().onClick.AddListener(() =>
            {
                unitTf.GetChild(1).gameObject.SetActive(!unitTf.GetChild(1).gameObject.activeSelf);
                // The mark is flipped first and then read, so a row that has just become marked
                // adds the unit and one that has just been cleared removes it.
                if (unitTf.GetChild(1).gameObject.activeSelf)
                {
                    UnitySingle<OtherQuestionBankManager>.Instance.AddUnit(UnityUISingleton<OptionalBookManager>.Instance.SubjectID, UnityUISingleton<OptionalBookManager>.Instance.PharseId, UnityUISingleton<OptionalBookManager>.Instance.EditionId, UnityUISingleton<OptionalBookManager>.Instance.GradeId, key,aiunit, bookid);
                }
                else
                {
                    UnitySingle<OtherQuestionBankManager>.Instance.RemoveUnit(UnityUISingleton<OptionalBookManager>.Instance.SubjectID, UnityUISingleton<OptionalBookManager>.Instance.PharseId, UnityUISingleton<OptionalBookManager>.Instance.EditionId, UnityUISingleton<OptionalBookManager>.Instance.GradeId, key,aiunit);
                }
            });
            units.Add(unitTf.gameObject);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void Refresh()
        {
            // An earlier book's pending fetch is stopped, so its rows never join this book's list.
            StopAllCoroutines();
            if (units.Count > 0)
            {
                for (int i = 0; i < units.Count; i++)
                {
                    Destroy(units[i]);
                }
                units.Clear();
            }
            //1.教材与课程
            bookImage.sprite = UnityUISingleton<OptionalBookManager>.Instance.GetOtherBookSprite(UnityUISingleton<OptionalBookManager>.Instance.SubjectID, UnityUISingleton<OptionalBookManager>.Instance.PharseId, UnityUISingleton<OptionalBookManager>.Instance.EditionId, UnityUISingleton<OptionalBookManager>.Instance.GradeId);
            bookNameText.text = UnityUISingleton<OptionalBookManager>.Instance.EditionData.name + UnityUISingleton<OptionalBookManager>.Instance.GradeData.gradeName;
            unitCountText.text = "";
            // The ids are read once, so the cache lookup here and the cache store after the fetch
            // use the same key.
            int subjectId = UnityUISingleton<OptionalBookManager>.Instance.SubjectID, pharseId = UnityUISingleton<OptionalBookManager>.Instance.PharseId, editionId = UnityUISingleton<OptionalBookManager>.Instance.EditionId, gradeId = UnityUISingleton<OptionalBookManager>.Instance.GradeId;
            OtherBook otherBook = Singleton<OtherInfoManager>.Instance.GetOtherBook(subjectId, pharseId, editionId, gradeId);
            if (otherBook == null)
            {
                StartCoroutine(WebTools.GetCourseUnits(UnityUISingleton<OptionalBookManager>.Instance.SubjectID, UnityUISingleton<OptionalBookManager>.Instance.PharseId, UnityUISingleton<OptionalBookManager>.Instance.EditionId, UnityUISingleton<OptionalBookManager>.Instance.GradeId, (bool b, OtherBookStruct data) =>
                {
                    if (b)
                    {
                        Debug.Log("实例化单元列表------------------------------------1");
                        foreach (var unit in data.units)
                        {
                            CreateUnit(unit.id, unit.name, unit.unit, data.bookid);
                        }
                        // The cache entry is stored under the book the fetch was made for.
                        Singleton<OtherInfoManager>.Instance.AddOtherBook(subjectId, pharseId, editionId, gradeId,data.bookid, data.units);
                        // The count is shown only after a successful fetch. It stays empty if the
                        // fetch fails.
                        unitCountText.text = "单元：" + data.units.Count;
                    }
                }));
            }
            else
            {
                Debug.Log("实例化单元列表------------------------------------2");
                foreach (var unit in otherBook.units)
                {
                    CreateUnit(unit.id, unit.name, unit.unit, otherBook.bookId);
                }
                unitCountText.text = "单元：" + otherBook.units.Count;
            }
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            // Stopping coroutines first keeps a pending fetch from adding rows to a hidden panel.
            StopAllCoroutines();
            gameObject.SetActive(false);
        }
    }

}
