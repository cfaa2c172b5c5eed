/*
 * A clickable tile for one grade's book. It shows the grade's cover and name, and a click writes
 * that grade, and in the second Init form also its phase and edition, into the OptionalBookManager
 * singleton. OnEnable reads gradeData, so an Init overload must have supplied it before the tile
 * is first activated without a sprite. The cover download starts on enable and is cancelled by
 * OnDisable, so a hidden tile never receives a late sprite.
 */
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    /// <summary>
    /// 课本条目
    /// </summary>
    public class BookOtherItem : MonoBehaviour
    {

        public Image bookImage;

        public TextMeshProUGUI bookNameText;

        public GameObject selectObj;

        public GameObject lockObj;

        [SerializeField]
        public int subjectId;

        [SerializeField]
        public int pharseId;

        [SerializeField]
        public int editionId;

        [SerializeField]
        public GradeData gradeData;

        private void OnEnable()
        {
            // A cover is requested only while no sprite is set. Once one has loaded, re-enabling
            // the tile downloads nothing, while a download cut off by OnDisable is tried again on
            // the next enable.
            if (bookImage.sprite == null)
            {
                StartCoroutine(WebTools.GetOtherBookSprite(
                  gradeData.coverPicture,
                (sprite) =>
                {
                    if (sprite == null)
                    {
                        // A null result falls back to a cover bundled under Resources, so the tile
                        // never stays blank.
                        bookImage.sprite = Resources.Load<Sprite>("Books/same-1");
                    }
                    else
                    {
                        bookImage.sprite = sprite;
                    }
                }));
            }
        }

        public void ShowSelectSign(bool value)
        {
            selectObj.SetActive(value);
        }

        /// <summary>
        /// In this form, subject and phase are copied from the manager's current selection, so
        /// those must already be chosen. A click then changes only GradeId.
        /// </summary>
        public void Init(int pEditionId, GradeData pGradeData)
        {
            gradeData = pGradeData;
            editionId = pEditionId;
            subjectId = OptionalBookManager.Instance.SubjectID;
            pharseId = OptionalBookManager.Instance.PharseId;

            bookNameText.text = pGradeData.gradeName;

            // A grade counts as unlocked only when open equals 1. Any other value shows the lock,
            // disables the tile's own button and leaves the lock's button to show the unlock tip.
            lockObj.SetActive(pGradeData.open != 1);
            GetComponent<Button>().interactable = !lockObj.activeSelf;
            // Listeners are added and never removed here, so each further Init call on the same
            // tile adds another handler to the same click.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                OptionalBookManager.Instance.GradeId = pGradeData.gradeId;
            });

            lockObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                SHTipManager.Instance.Show();
                SHTipManager.Instance.SetTipContent("提示", "请到解锁课本");
                SHTipManager.Instance.SetTipButtons(false, null, true, SHTipManager.Instance.Close);
            });
        }

        /// <summary>
        /// Used when tiles from several editions are listed together. The label shows the edition
        /// name above the grade name, and a click sets phase, then edition, then grade, because
        /// each manager setter looks up its data in the object chosen by the one before.
        /// </summary>
        public void Init(int pSubjectId, int pPharseId,int pEditionId, GradeData pGradeData,string editionName)
        {
            gradeData = pGradeData;
            editionId = pEditionId;
            subjectId = pSubjectId;
            pharseId = pPharseId;

            bookNameText.text = editionName+"\n"+pGradeData.gradeName;

            lockObj.SetActive(pGradeData.open != 1);
            GetComponent<Button>().interactable = !lockObj.activeSelf;
            GetComponent<Button>().onClick.AddListener(() =>
            {
                OptionalBookManager.Instance.PharseId = pPharseId;
                OptionalBookManager.Instance.EditionId = pEditionId;
                OptionalBookManager.Instance.GradeId = pGradeData.gradeId;
            });

            lockObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                SHTipManager.Instance.Show();
                SHTipManager.Instance.SetTipContent("提示", "请到解锁课本");
                SHTipManager.Instance.SetTipButtons(false, null, true, SHTipManager.Instance.Close);
            });
        }

        public Sprite GetSprite()
        {
            return bookImage.sprite;
        }

        /// <summary>
        /// Stopping coroutines drops any unfinished cover request. Because the sprite is still
        /// empty, OnEnable starts it again.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
