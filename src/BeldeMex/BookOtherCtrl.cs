/*
 * Builds and toggles textbook cover objects by cloning one prefab, through two separate paths. The
 * phase/edition path, driven by ChangeVersion, fills bookTfDic and bookTfList from the edition
 * currently held by OptionalBookManager. UpdateDic clears that path. The subject path, driven by
 * ChangeSubject and UpDateSubject, walks every phase, edition and open grade of a subject and
 * fills bookDic and bookOtherItemList. DeleteOtherItemDic clears that path. Switching hides the
 * old group's objects and creates the new group on first use. GetBookSprite and SelectBook look
 * items up only in bookOtherItemList, so they reach subject-path items only.
 */
using Coffee.UIExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static DelegateManager;

namespace BeldeMex
{
    public class BookOtherCtrl : MonoBehaviour
    {
        /// <summary>
        /// Template object; each clone is placed under the template's own parent, so all books
        /// share one container.
        /// </summary>
        public Transform bookPrefab;


        /// <summary>
        /// 修改课本后，旧课本置灰，新课本初始化或者启用
        /// </summary>
        /// <param name="oldPharseId">旧修改的版本，-1 表示没有</param>
        /// <param name="oldEditionId">旧修改的课本编号</param>
        /// <param name="newPharseId"></param>
        /// <param name="newEditionId">当编号有效时 表示当前新课本，</param>
        public void ChangeVersion(int oldPharseId, int oldEditionId, int newPharseId, int newEditionId)
        {
            //置灰
            if (bookTfDic.ContainsKey(oldPharseId))
            {
                // The old group is only hidden, not destroyed, so switching back to it reuses the
                // same objects.
                if (bookTfDic[oldPharseId].ContainsKey(oldEditionId))
                {
                    foreach (KeyValuePair<int, Transform> item in bookTfDic[oldPharseId][oldEditionId])
                    {
                        item.Value.gameObject.SetActive(false);
                    }
                }
            }

            //如果编号无效则不执行，
            if (newPharseId < 0 || newEditionId < 0)
            {
                // Returns after hiding, so passing -1 for the new ids simply hides the old group.
                return;
            }

            if (!bookTfDic.ContainsKey(newPharseId))
            {
                // The inner dictionaries are added before CreateBooks, because CreateBook indexes
                // bookTfDic[pharseId][editionId] directly and needs the entry to exist. If
                // CreateBooks creates nothing, the empty entry stays, and later calls with the
                // same ids skip creation and show nothing.
                bookTfDic.Add(newPharseId, new Dictionary<int, Dictionary<int, Transform>>());
                bookTfDic[newPharseId].Add(newEditionId, new Dictionary<int, Transform>());
                CreateBooks(newPharseId, newEditionId);
            }
            else
            {
                if (!bookTfDic[newPharseId].ContainsKey(newEditionId))
                {
                    bookTfDic[newPharseId].Add(newEditionId, new Dictionary<int, Transform>());
                    CreateBooks(newPharseId, newEditionId);
                }
            }
            foreach (KeyValuePair<int, Transform> item in bookTfDic[newPharseId][newEditionId])
            {
                item.Value.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 生成指定学期课本集合
        /// </summary>
        private void CreateBooks(int pharseId, int editionId)
        {
            if (editionId < 0 || pharseId < 0)
            {
                return;    
            }
            Debug.Log($"{UnityUISingleton<OptionalBookManager>.Instance.PharseData.pharseId} :{pharseId} {UnityUISingleton<OptionalBookManager>.Instance.EditionData.editionId} :{editionId}");
            // Books are built only when the requested ids equal the edition and phase currently
            // selected in OptionalBookManager. Otherwise the call creates no objects.
            if (UnityUISingleton<OptionalBookManager>.Instance.EditionData.editionId == editionId && UnityUISingleton<OptionalBookManager>.Instance.PharseData.pharseId == pharseId)
            {
                foreach (GradeData grade in UnityUISingleton<OptionalBookManager>.Instance.EditionData.list)
                {
                    CreateBook(pharseId, editionId, grade);
                }
            }
        }

        private void CreateBook(int pharseId, int editionId, GradeData gradeData)
        {
            Transform bookTransform = Instantiate(bookPrefab, bookPrefab.parent);
            // Tracked here so that UpdateDic can destroy every clone from this path, including
            // ones not registered in the dictionary below.
            bookTfList.Add(bookTransform.gameObject);
            BookOtherItem item = bookTransform.GetComponent<BookOtherItem>();
            item.Init(editionId, gradeData);

            // When a grade id repeats in the edition list, only its first clone is registered.
            // Later clones stay active and are never toggled by ChangeVersion.
            if (!bookTfDic[pharseId][editionId].ContainsKey(gradeData.gradeId))
            {
                bookTfDic[pharseId][editionId].Add(gradeData.gradeId, bookTransform);
            }

            // The selection mark comes from OtherQuestionBankManager.IsHasGrade. It uses the
            // manager's current SubjectID and PharseId, not the pharseId argument, and the out
            // data is discarded.
            item.ShowSelectSign(UnitySingle<OtherQuestionBankManager>.Instance.IsHasGrade(UnityUISingleton<OptionalBookManager>.Instance.SubjectID, UnityUISingleton<OptionalBookManager>.Instance.PharseId, editionId, gradeData.gradeId, out OtherSelectBookData otherSelectBookData));
        }

        public Sprite GetBookSprite(int subjectId, int pharseId, int editionId, int id)
        {
            // Returns null when no subject-path item matches.
            return FindBookOtherItem(subjectId, pharseId, editionId, id)?.GetSprite();
        }

        public void SelectBook(int subjectId, int pharseId, int editionId, int id, bool isSelect)
        {
            FindBookOtherItem(subjectId, pharseId, editionId, id)?.ShowSelectSign(isSelect);
        }

        /// <summary>
        /// Builds the subject path: every grade with open == 1 in every edition of every phase of
        /// the subject. For example, a subject with two editions of three grades each, one of which
        /// is closed, yields five books.
        /// </summary>
        private void CreateBook(int pSubjectId)
        {
            foreach (PharseData pharseData in UnityUISingleton<OptionalBookManager>.Instance.GetSubjectData(pSubjectId).list)
            {
                foreach (EditionData editionData in pharseData.list)
                {
                    foreach (GradeData gradeData in editionData.list)
                    {
                        if (gradeData.open!=1)
                        {
                            continue;
                        }
                        CreateBook(pSubjectId, pharseData.pharseId, editionData.editionId, gradeData, editionData.name);
                    }
                }
            }
        }
        private void CreateBook(int subjectId, int pharseId, int editionId, GradeData gradeData, string editionName)
        {
            Transform bookTransform = Instantiate(bookPrefab, bookPrefab.parent);
            BookOtherItem item = bookTransform.GetComponent<BookOtherItem>();
            item.Init(subjectId, pharseId, editionId, gradeData, editionName);
            // Keeps the component so FindBookOtherItem can match on subject, phase, edition and
            // grade.
            bookOtherItemList.Add(item);

            // The subject key appears only when at least one open grade exists, so ChangeSubject
            // and UpDateSubject re-check the key after calling the builder.
            if (!bookDic.ContainsKey(subjectId))
            {
                bookDic.Add(subjectId, new List<Transform>());
            }
            bookDic[subjectId].Add(bookTransform);
            item.ShowSelectSign(UnitySingle<OtherQuestionBankManager>.Instance.IsHasGrade(subjectId, pharseId, editionId, gradeData.gradeId, out OtherSelectBookData otherSelectBookData));
        }

        /// <summary>
        /// 修改课本后，旧课本置灰，新课本初始化或者启用
        /// </summary>
        /// <param name="oldSubjectId">旧修改的版本，-1 表示没有</param>
        /// <param name="newSubjectId"></param>
        public void ChangeSubject(int oldSubjectId, int newSubjectId)
        {
            //置灰
            if (bookDic.ContainsKey(oldSubjectId))
            {
                {
                    foreach (Transform item in bookDic[oldSubjectId])
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }

            //如果编号无效则不执行，
            if (newSubjectId < 0)
            {
                return;
            }
            if (!bookDic.ContainsKey(newSubjectId))
            {
                // If the subject had no open grades, no key is added, and the next call for this
                // subject tries to build it again.
                CreateBook(newSubjectId);
            }
            if (bookDic.ContainsKey(newSubjectId))
            {
                foreach (Transform item in bookDic[newSubjectId])
                {
                    item.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Works like ChangeSubject without hiding a previous subject, and takes the subject id
        /// from OptionalBookManager.
        /// </summary>
        public void UpDateSubject()
        {
            int newSubjectId = UnityUISingleton<OptionalBookManager>.Instance.SubjectID;

            //如果编号无效则不执行，
            if (newSubjectId >= 0)
            {
                if (!bookDic.ContainsKey(newSubjectId))
                {
                    CreateBook(newSubjectId);
                }
                if (bookDic.ContainsKey(newSubjectId))
                {
                    foreach (Transform item in bookDic[newSubjectId])
                    {
                        item.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// 查找指定年级的课本项
        /// </summary>
        private BookOtherItem FindBookOtherItem(int subjectId, int pharseId, int editionId, int gradeId)
        {
            // SingleOrDefault returns null when nothing matches and throws when two or more items
            // share the same four ids.
            return bookOtherItemList.Where(obj => obj.subjectId == subjectId && obj.pharseId == pharseId && obj.editionId == editionId && obj.gradeData.gradeId == gradeId).SingleOrDefault();
        }

        /// <summary>
        /// Destroys only the phase/edition path's clones. Subject-path items in bookOtherItemList
        /// are left alone.
        /// </summary>
        public void UpdateDic()
        {
            for (int i = 0; i < bookTfList.Count; i++)
            {
                Destroy(bookTfList[i]);
            }
            bookTfList.Clear();
            bookTfDic.Clear();
        }
        /// <summary>
        /// Destroys the subject-path items and empties both of that path's collections, so the next
        /// ChangeSubject rebuilds from the data.
        /// </summary>
        public void DeleteOtherItemDic()
        {
            for (int i = 0; i < bookOtherItemList.Count; i++)
            {
                Destroy(bookOtherItemList[i].gameObject);
            }
            bookDic.Clear();
            bookOtherItemList.Clear();
        }
        //bookTfDic[学期ID][版本ID][年级ID]
        private Dictionary<int, Dictionary<int, Dictionary<int, Transform>>> bookTfDic = new Dictionary<int, Dictionary<int, Dictionary<int, Transform>>>();

        /// <summary>
        /// Every clone made by the phase/edition path, in creation order. It is used only for
        /// destruction in UpdateDic.
        /// </summary>
        private List<GameObject> bookTfList = new List<GameObject>();

        /// <summary>
        /// Subject id to the clones built for it. It is used for bulk show and hide in the subject
        /// path.
        /// </summary>
        private Dictionary<int, List<Transform>> bookDic = new Dictionary<int, List<Transform>>();
        /// <summary>
        /// Components of the subject-path clones, searched linearly by FindBookOtherItem.
        /// </summary>
        private List<BookOtherItem> bookOtherItemList = new List<BookOtherItem>();
    }
}
