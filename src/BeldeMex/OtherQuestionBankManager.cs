/*
 * Holds the user's selection of other question banks as a tree in memory: subject entries keyed by
 * subject, phase and edition ids, each with grades that carry a unit id list and an aiwordUnit
 * list. UI code adds and removes units, grades and subjects through this class. Removals cascade
 * upward: an emptied unit list drops its grade, an emptied grade list drops its subject, and a
 * dropped subject is recorded in removeBookList. GetBookList merges the current entries with those
 * removal records into one list. Adding a grade or removing one calls OptionalBookManager to mark
 * the book selected or deselected and to refresh its tip.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using static Singleton;

namespace BeldeMex
{
    /// <summary>
    /// 题库管理
    /// </summary>
    public class OtherQuestionBankManager : UnitySingle<OtherQuestionBankManager>
    {
        /// <summary>
        /// 选择的用户配置的其他题库数据
        /// </summary>
        public OtherOptionalConfig otherConfigData;

        /// <summary>
        /// 记录删除题库的列表
        /// </summary>
        List<OtherOptionalConfigStruct> removeBookList = new List<OtherOptionalConfigStruct>();
        /// <summary>
        /// The setter swaps in a different list object, and GetBookList and the RemoveSubject
        /// overloads then read from and append to that new list.
        /// </summary>
        public List<OtherOptionalConfigStruct> RemoveBookList
        {
            get { return removeBookList; }
            set { removeBookList = value; }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// 返回选择的题库列表
        /// </summary>
        /// <returns></returns>
        public List<OtherOptionalConfigStruct> GetBookList()
        {
            // A new list is built on each call. It mixes the current selections with removal
            // records, and the removal records carry only subject, phase and edition ids.
            List<OtherOptionalConfigStruct> tmpList = new List<OtherOptionalConfigStruct>();
            //添加other数据
            bool isEnglish, isOther;
            // Current selections are added only when IsHasOtherQB finds a usable entry. Once it
            // does, every entry is added, including entries whose grades have no units. For
            // example, an English entry with a single grade and no units makes the check true, so
            // that entry and all others are returned.
            if (IsHasOtherQB(out isEnglish, out isOther))
            {
                tmpList.AddRange(otherConfigData.other);
            }
            //把需要提交的删除题库的记录数据添加到请求列表中
            if (removeBookList.Count > 0)
            {
                // Removal records come after the selections. They are not cleared here, so they
                // keep being returned until UpdateRemoveBookList runs.
                tmpList.AddRange(removeBookList);
            }
            return tmpList;
        }

        /// <summary>
        /// 通过配置数据中的数据初始化其他题库数据
        /// </summary>
        /// <param name="config"></param>
        public void SetOtherConfig(OtherOptionalConfig config)
        {
            // The whole selection is replaced by a new container, so anything added earlier and
            // missing from config is lost. removeBookList is left untouched.
            otherConfigData = new OtherOptionalConfig();
            otherConfigData.other = new List<OtherOptionalConfigStruct>();
            foreach (OtherOptionalConfigStruct item in config.other)
            {
                // Entries with an empty grade list are dropped. Kept entries are added as the same
                // objects rather than rebuilt, and their grades are not checked for units.
                if (item.list.Count > 0)
                {
                    otherConfigData.other.Add(item);
                }
            }
        }

        /// <summary>
        /// 切换到其他题库界面执行
        /// </summary>
        public void UpdateRemoveBookList()
        {
            // After this, GetBookList returns no removal records until another subject is removed
            // with recording.
            removeBookList.Clear();
        }

        /// <summary>
        /// 判断是否有英语选课题库和普通其他科目，这两个科目跳转为其他科目选课界面
        /// </summary>
        /// <param name="isEnglish">是否有英语</param>
        /// <param name="isOther">是否有其他科目</param>
        /// <returns></returns>
        public bool IsHasOtherQB(out bool isEnglish, out bool isOther)
        {
            // Both flags start false, so they are defined on every exit path, including when the
            // container is missing.
            isEnglish = false;
            isOther = false;
            if (otherConfigData != null && otherConfigData.other != null && otherConfigData.other.Count > 0)
            {
                foreach (var subject in otherConfigData.other)
                {
                    Debug.Log("科目：" + subject.subjectId);
                    // An entry with a null or empty grade list counts as neither English nor
                    // other.
                    if (subject.list != null && subject.list.Count > 0)
                    {
                        //英语
                        if (subject.subjectId == (int)Constants.Subject.English)
                        {
                            // English counts as soon as its entry has any grade, even if none of
                            // those grades has a unit.
                            Debug.Log("有英语科目");
                            isEnglish = true;
                            // Returns early once both kinds are found, so the rest of the list is
                            // not scanned.
                            if (isOther)
                            {
                                return true;
                            }
                        }
                        else //非英语
                        {
                            // After one qualifying non-English entry is found, later non-English
                            // entries are skipped without scanning their grades.
                            if (!isOther)
                            {
                                foreach (var grade in subject.list)
                                {
                                    // A non-English entry counts only when some grade has at least
                                    // one unit. For example, math with grades [no units] and [unit
                                    // 4] sets isOther on the second grade.
                                    if (grade.unit != null && grade.unit.Count > 0)
                                    {
                                        Debug.Log("有其他科目");
                                        isOther = true;
                                        if (isEnglish)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This is reached when the scan ends without finding both kinds. For example, with
            // only English selected, isEnglish is true, isOther is false, and the result is true.
            return isEnglish || isOther;
        }

        /// <summary>
        /// 从选择的列表中随机找一个科目的题库
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="units"></param>
        /// <returns></returns>
        public bool TryGetRandomOtherQB(out int subjectID, out int pharseID, out int editionID, out int gradeID, out List<int> units)
        {
            // The outputs start at -1 or null and keep those values whenever the method returns
            // false.
            bool isSuccess = false;
            subjectID = -1;
            pharseID = -1;
            editionID = -1;
            gradeID = -1;
            units = null;
            if (otherConfigData != null && otherConfigData.other != null && otherConfigData.other.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so the index is
                // 0..Count-1. Each entry has an equal chance, however many grades it has.
                OtherOptionalConfigStruct subjectData = otherConfigData.other[UnityEngine.Random.Range(0, otherConfigData.other.Count)];
                if (subjectData.list != null && subjectData.list.Count > 0)
                {
                    // Only one draw is made. If the chosen grade has no units, the result is false
                    // and no other grade or subject is tried. For example, with two entries where
                    // one entry's only grade has no units, about half of the calls fail.
                    OtherSelectBookData bookData = subjectData.list[UnityEngine.Random.Range(0, subjectData.list.Count)];
                    if (bookData.unit != null && bookData.unit.Count > 0)
                    {
                        isSuccess = true;
                        subjectID = subjectData.subjectId;
                        pharseID = subjectData.pharseId;
                        editionID = subjectData.editionId;
                        gradeID = bookData.gradeId;
                        units = bookData.unit;
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 在选择的题库列表中找一个科目和年级中随机找一个单元
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="units"></param>
        /// <returns></returns>
        public bool TryGetRandomOtherQB(int subjectID, out int pharseID, out int editionID, out int gradeID, out List<int> units)
        {
            bool isSuccess = false;
            pharseID = -1;
            editionID = -1;
            gradeID = -1;
            units = null;
            if (otherConfigData != null && otherConfigData.other != null && otherConfigData.other.Count > 0)
            {
                // The same subject id may be stored under more than one phase or edition pair; one
                // of them is picked at random.
                OtherOptionalConfigStruct subData = otherConfigData.other.Where(sub => sub.subjectId == subjectID).OrderBy(sub => UnityEngine.Random.value).FirstOrDefault();
                // subData is null when no entry has this subject id, and then every output keeps
                // its default.
                if (subData != null && subData.list != null && subData.list.Count > 0)
                {
                    OtherSelectBookData bookData = subData.list[UnityEngine.Random.Range(0, subData.list.Count)];
                    // Unlike the other overload, the outputs are filled before the unit check. A
                    // false result can therefore still carry real ids together with an empty or
                    // null unit list.
                    pharseID = subData.pharseId;
                    editionID = subData.editionId;
                    gradeID = bookData.gradeId;
                    units = bookData.unit;
                    if (bookData.unit != null && bookData.unit.Count > 0)
                    {
                        isSuccess = true;
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 添加科目（并设置为第一个年级）
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="learnMode"></param>
        /// <param name="gradeID"></param>
        /// <param name="units"></param>
        public void AddOtherConfig(int subjectID, int pharseID, int editionID, string learnMode, int gradeID, List<int> units)
        {
            // The container is created on demand, so a subject can be added before SetOtherConfig
            // has ever run.
            if (otherConfigData == null)
            {
                otherConfigData = new OtherOptionalConfig();
            }
            if (otherConfigData.other == null)
            {
                otherConfigData.other = new List<OtherOptionalConfigStruct>();
            }
            // A new entry is always appended, without looking for one with the same ids. Lookups
            // by those ids then find whichever entry comes first in the list. Unlike AddGrade,
            // this method makes no UI calls.
            OtherOptionalConfigStruct subject = new OtherOptionalConfigStruct();
            subject.list = new List<OtherSelectBookData>();
            subject.subjectId = subjectID;
            subject.pharseId = pharseID;
            subject.editionId = editionID;
            subject.learnMode = learnMode;
            // Only the grade id and units are passed, so no aiword units or book id are supplied
            // for this grade.
            subject.list.Add(new OtherSelectBookData(gradeID, units));
            otherConfigData.other.Add(subject);
        }

        /// <summary>
        /// 添加单元
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="unitID"></param>
        public void AddUnit(int subjectID, int pharseID, int editionID, int gradeID, int unitID,int aiwordunit,string bookid)
        {
            OtherSelectBookData grade;
            // If the grade exists, the unit is merged in place and no UI call is made. Otherwise
            // AddGrade builds the grade, and the subject if needed, and marks the book selected.
            if (IsHasGrade(subjectID, pharseID, editionID, gradeID, out grade))
            {
                // Either list may be null on an existing grade, so both are created before they
                // are used.
                if (grade.unit == null)
                {
                    grade.unit = new List<int>();
                }
                if (grade.aiwordUnit == null)
                {
                    grade.aiwordUnit = new List<int>();
                }
                // The two lists are checked independently. For example, adding unit 5 when its
                // aiword unit is already present adds only to unit.
                if (!grade.unit.Contains(unitID))
                {
                    Debug.Log($"添加单元【{unitID}】");
                    grade.unit.Add(unitID);
                }
                if (!grade.aiwordUnit.Contains(aiwordunit))
                {
                    Debug.Log($"添加单词教练单元【{unitID}】");
                    grade.aiwordUnit.Add(aiwordunit);
                }
            }
            else
            {
                // The new grade starts with single-element lists holding just this unit and its
                // aiword unit.
                AddGrade(subjectID, pharseID, editionID, gradeID, new List<int>() { unitID }, new List<int>() { aiwordunit }, bookid);
            }
        }
        /// <summary>
        /// 添加年级
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="units"></param>
        public void AddGrade(int subjectID, int pharseID, int editionID, int gradeID, List<int> units, List<int> aiwordunits, string bookid)
        {
            if (otherConfigData == null)
            {
                otherConfigData = new OtherOptionalConfig();
                otherConfigData.other = new List<OtherOptionalConfigStruct>();
            }

            OtherOptionalConfigStruct subject;
            // Matching uses all three ids, so the same subject under a different phase or edition
            // becomes a separate entry.
            if (IsHasSubject(subjectID, pharseID, editionID, out subject))
            {
                if (subject.list == null)
                {
                    subject.list = new List<OtherSelectBookData>();
                }
                foreach (var item in subject.list)
                {
                    // For an existing grade, only the unit list is replaced as a whole. The aiword
                    // units and book id stay as they were, and the method returns before the UI
                    // calls.
                    if (item.gradeId == gradeID)
                    {
                        Debug.Log($"已有年级【{gradeID}】修改单元列表");
                        item.unit = units;
                        return;
                    }
                }
                Debug.Log($"添加年级【{gradeID}】");
                subject.list.Add(new OtherSelectBookData(gradeID, units, aiwordunits, bookid));
            }
            else
            {
                Debug.Log($"添加科目【{subjectID} - {pharseID} - {editionID}】,年级【{gradeID}】,单元列表【{string.Join("-", units)}】，单词教练单元列表【{(aiwordunits == null || aiwordunits.Count <= 0 ? "null" : string.Join("-", aiwordunits))}】");
                // A subject entry created here gets no learnMode, unlike entries created by
                // AddOtherConfig.
                otherConfigData.other.Add(new OtherOptionalConfigStruct() { list = new List<OtherSelectBookData>() { new OtherSelectBookData(gradeID, units, aiwordunits, bookid) }, subjectId = subjectID, pharseId = pharseID, editionId = editionID });
            }

            // This runs only when a grade was newly added, under either an existing or a new
            // subject: the book is marked selected in bookOtherCtrl and the tip is refreshed.
            UnityUISingleton<OptionalBookManager>.Instance.bookOtherCtrl.SelectBook(subjectID, pharseID, editionID, gradeID, true);
            UnityUISingleton<OptionalBookManager>.Instance.RefreshSelectBookTip();
        }
        /// <summary>
        /// 移除单元
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="unitID"></param>
        public void RemoveUnit(int subjectID, int pharseID, int editionID, int gradeID, int unitID,int aiwordunit)
        {
            OtherSelectBookData grade;
            // Nothing happens when the subject or the grade is not found.
            if (IsHasGrade(subjectID, pharseID, editionID, gradeID, out grade))
            {
                if (grade.gradeId == gradeID)
                {
                    // Each list is changed only when it holds the id, so removing an id that is
                    // absent changes nothing in that list.
                    if (grade.unit != null && grade.unit.Contains(unitID))
                    {
                        Debug.Log($"移除科目【{subjectID} - {pharseID} - {editionID}】中年级【{gradeID}】的单元【{unitID}】");
                        grade.unit.Remove(unitID);
                    }
                    if (grade.aiwordUnit != null && grade.aiwordUnit.Contains(aiwordunit))
                    {
                        Debug.Log($"移除科目【{subjectID} - {pharseID} - {editionID}】中年级【{gradeID}】的单元【{unitID}  -  {aiwordunit}】");
                        grade.aiwordUnit.Remove(aiwordunit);
                    }
                }
                // The grade is dropped when its unit list is empty, even if aiword units remain.
                // For example, if a grade holds unit [5], removing 5 empties it and RemoveGrade
                // drops the grade. If that was the subject's only grade, the subject is also
                // removed and recorded.
                if (grade.unit == null || grade.unit.Count <= 0)
                {
                    Debug.Log($"科目【{subjectID} - {pharseID} - {editionID}】中年级【{gradeID}】的单元列表为空，移除当前科目中的年级");
                    RemoveGrade(subjectID, pharseID, editionID, gradeID);
                }
            }
        }
        /// <summary>
        /// 移除年级
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        public void RemoveGrade(int subjectID, int pharseID, int editionID, int gradeID)
        {
            OtherSelectBookData grade = null;
            OtherOptionalConfigStruct subject;
            if (IsHasSubject(subjectID, pharseID, editionID, out subject))
            {
                // The loop has no break. If two grades share the id, the last one is removed,
                // whereas IsHasGrade returns the first.
                foreach (var item in subject.list)
                {
                    if (item.gradeId == gradeID)
                    {
                        grade = item;
                    }
                }
                if (grade != null)
                {
                    Debug.Log($"移除科目【{subjectID} - {pharseID} - {editionID}】中的年级【{gradeID}】");
                    subject.list.Remove(grade);
                    // Removing the last grade cascades to RemoveSubject, which also appends a
                    // removal record.
                    if (subject.list == null || subject.list.Count <= 0)
                    {
                        Debug.Log($"科目【{subjectID} - {pharseID} - {editionID}】的年级列表为空，移除当前科目");
                        RemoveSubject(subjectID, pharseID, editionID);
                    }
                    // The book is deselected and the tip refreshed only when a grade was actually
                    // removed, and only after any subject removal.
                    UnityUISingleton<OptionalBookManager>.Instance.bookOtherCtrl.SelectBook(subjectID, pharseID, editionID, gradeID, false);
                    UnityUISingleton<OptionalBookManager>.Instance.RefreshSelectBookTip();
                }
            }
        }
        /// <summary>
        /// 移除科目
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        public void RemoveSubject(int subjectID, int pharseID, int editionID)
        {
            OtherOptionalConfigStruct subject;
            // Only the first entry matching all three ids is removed.
            if (IsHasSubject(subjectID, pharseID, editionID, out subject))
            {
                Debug.Log($"移除科目【{subjectID} - {pharseID} - {editionID}】");
                otherConfigData.other.Remove(subject);
                // A record is appended on every removal, without checking for an earlier record
                // with the same ids. This overload does not refresh the UI; RemoveGrade does that
                // after calling it.
                removeBookList.Add(new OtherOptionalConfigStruct(subjectID, pharseID, editionID));
            }
        }
        /// <summary>
        /// 移除科目
        /// </summary>
        /// <param name="subjectID"></param>
        public void RemoveSubject(int subjectID, bool isRemove = true)
        {
            OtherOptionalConfigStruct subject;
            // Matching uses the subject id alone. When the same subject exists under two phase or
            // edition pairs, only the first one in list order is removed per call.
            if (IsHasSubject(subjectID, out subject))
            {
                Debug.Log($"移除科目【{subject.subjectId} - {subject.pharseId} - {subject.editionId}】");
                otherConfigData.other.Remove(subject);
                // When isRemove is false, the entry is dropped without a record, so GetBookList
                // will not report the removal.
                if (isRemove)
                {
                    removeBookList.Add(new OtherOptionalConfigStruct(subject.subjectId, subject.pharseId, subject.editionId));
                }
                //更新界面上的教材显示
                UnityUISingleton<OptionalBookManager>.Instance.RefreshSelectBookTip();
            }
        }

        /// <summary>
        /// 是否有科目
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="resultSubject"></param>
        /// <returns></returns>
        public bool IsHasSubject(int subjectID, int pharseID, int editionID, out OtherOptionalConfigStruct resultSubject)
        {
            bool isHas = false;
            resultSubject = null;
            // A missing container or an empty list gives false with a null result.
            if (otherConfigData != null && otherConfigData.other != null && otherConfigData.other.Count > 0)
            {
                foreach (var subject in otherConfigData.other)
                {
                    // The first entry matching all three ids is returned. Later entries with the
                    // same ids, which AddOtherConfig can create, are never reached.
                    if (subject.subjectId == subjectID && subject.pharseId == pharseID && subject.editionId == editionID)
                    {
                        isHas = true;
                        resultSubject = subject;
                        return isHas;
                    }
                }
            }
            return isHas;
        }
        /// <summary>
        /// 是否有科目
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="resultSubject"></param>
        /// <returns></returns>
        public bool IsHasSubject(int subjectID, out OtherOptionalConfigStruct resultSubject)
        {
            bool isHas = false;
            resultSubject = null;
            if (otherConfigData != null && otherConfigData.other != null && otherConfigData.other.Count > 0)
            {
                foreach (var subject in otherConfigData.other)
                {
                    // Every entry checked before the match is logged.
                    Debug.Log($"{subject.subjectId}    {subject.pharseId}   {subject.editionId}");
                    if (subject.subjectId == subjectID)
                    {
                        isHas = true;
                        resultSubject = subject;
                        return isHas;
                    }
                }
            }
            return isHas;
        }

        /// <summary>
        /// 判断科目下是否有年级
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="resultGrade"></param>
        /// <returns></returns>
        public bool IsHasGrade(int subjectID, int pharseID, int editionID, int gradeID, out OtherSelectBookData resultGrade)
        {
            bool isHas = false;
            resultGrade = null;
            OtherOptionalConfigStruct resultSubject;
            if (IsHasSubject(subjectID, pharseID, editionID, out resultSubject))
            {
                // The scan stops at the first grade with the id.
                foreach (var item in resultSubject.list)
                {
                    if (item.gradeId == gradeID)
                    {
                        isHas = true;
                        resultGrade = item;
                        break;
                    }
                }
            }
            return isHas;
        }

        /// <summary>
        /// 判断科目中的年级是否存在指定单元
        /// </summary>
        /// <param name="subjectID"></param>
        /// <param name="pharseID"></param>
        /// <param name="editionID"></param>
        /// <param name="gradeID"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public bool IsHasUnit(int subjectID, int pharseID, int editionID, int gradeID, int unitId)
        {
            bool isHas = false;
            OtherSelectBookData resultGrade;
            if (IsHasGrade(subjectID, pharseID, editionID, gradeID, out resultGrade))
            {
                // Only the unit list is checked, not aiwordUnit.
                if (resultGrade.unit.Contains(unitId))
                {
                    isHas = true;
                }
            }
            return isHas;
        }
    }
}
