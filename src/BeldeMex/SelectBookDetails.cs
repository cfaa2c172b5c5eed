/*
 * Shows a panel that lists every selected book held by OtherQuestionBankManager. Show opens the
 * UIWidget, destroys the cards made by the previous Show, then clones selectBookPrefab once for
 * each grade of each subject entry. Each clone gets its ids and grade data through
 * SelectBookItem.Init.
 */
using DevionGames.UIWidgets;
using System.Collections.Generic;
using UnityEngine;

namespace BeldeMex
{
    public class SelectBookDetails : MonoBehaviour
    {
        /// <summary>
        /// This list holds only the clones and never the template, so destroying its items leaves
        /// selectBookPrefab in place for the next Show.
        /// </summary>
        List<GameObject> bookObjs = new List<GameObject>();

        private UIWidget uIWidget;
        public Transform selectBookPrefab;
        void Awake()
        {
            uIWidget = GetComponent<UIWidget>();
        }

        void Start()
        {
        }

        void Update()
        {

        }

        public void Show()
        {
            uIWidget.Show();
            if (bookObjs.Count > 0)
            {
                for (int i = 0; i < bookObjs.Count; i++)
                {
                    Destroy(bookObjs[i]);
                }
                bookObjs.Clear();
            }

            CreateOtherSubBook();
        }

        /// <summary>
        /// 显示科目信息
        /// </summary>
        private void CreateOtherSubBook()
        {
            bool isEnglish, isOther;
            // No cards are built when IsHasOtherQB is false. Otherwise every entry's grades get a
            // card, including grades with no units.
            if (UnitySingle<OtherQuestionBankManager>.Instance.IsHasOtherQB(out isEnglish, out isOther))
            {
                //判断显示科目数据
                foreach (var subData in UnitySingle<OtherQuestionBankManager>.Instance.otherConfigData.other)
                {
                    foreach (var grade in subData.list)
                    {
                        CreateSelectOtherBook(subData.subjectId, subData.pharseId, subData.editionId, grade);
                    }
                }
                
            }
        }

        /// <summary>
        /// 显示科目信息
        /// </summary>
        /// <param name="subID"></param>
        /// <param name="phaID"></param>
        /// <param name="ediID"></param>
        /// <param name="grade"></param>
        private void CreateSelectOtherBook(int subID, int phaID, int ediID, OtherSelectBookData grade)
        {
            // The clone shares the template's parent, so it appears in the same container.
            Transform bookTf = Instantiate(selectBookPrefab, selectBookPrefab.parent);
            bookTf.gameObject.SetActive(true);
            bookTf.GetComponent<SelectBookItem>().Init(subID, phaID, ediID, grade);
            bookObjs.Add(bookTf.gameObject);
        }

        public void Close()
        {
            uIWidget.Close();
        }

        public bool IsShow()
        {
            // Reports the widget's visibility rather than the GameObject's active state.
            return uIWidget.IsVisible;
        }
    }
}
