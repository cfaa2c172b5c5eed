/*
 * Shows a list of preset chat phrases that the player can send to another player's account. Awake
 * clones one button per phrase from a hidden template. A click sends the phrase's index to the
 * target through SHPhotonGameManager, runs the single callback registered by the owner and shows a
 * "sent" tip. Show sets the target and reveals the list. Close clears the target, so clicks are
 * ignored while no target is set. SetLeft, SetRight and OnSwitch only change the layout and
 * visibility.
 */
using UnityEngine;
using static DelegateManager;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BeldeMex
{
    public class DialogueCtrl : MonoBehaviour
    {
        public Transform diaPrefab;
        public Transform switchBtn;
        /// <summary>
        /// The first child, which holds the layout group and scroll view that SetLeft and SetRight
        /// move.
        /// </summary>
        private Transform boxTf;

        private string targetAccount;
        /// <summary>
        /// Only one callback is kept; each SetSendMesageEvent replaces the previous one.
        /// </summary>
        private SimpleDelegate sendMsgEvent;

        private void Awake()
        {
            boxTf = transform.GetChild(0);
            diaPrefab.gameObject.SetActive(false);
            // Buttons are built once in Awake, one per phrase in Constants.BeldeMexDiaList.
            SetDiaList();
        }

        void SetDiaList()
        {
            if(Constants.BeldeMexDiaList.Count > 0)
            {
                foreach (string dia in Constants.BeldeMexDiaList)
                {
                    Component tf = UnityEngine.Object.Instantiate(diaPrefab, diaPrefab.parent);
                    tf.GetComponentInChildren<TextMeshProUGUI>().text = dia;
                    tf.gameObject.SetActive(true);
                    // Each listener captures its own phrase, so the sent index comes from IndexOf.
                    // With duplicate phrases, IndexOf returns the first match; for example, in
                    // ["a","b","a"] the third button sends 0.
                    tf.GetComponent<Button>().onClick.AddListener(() => {
                        Debug.Log("目标：" + targetAccount);
                        if (!string.IsNullOrEmpty(targetAccount))
                        {
                            SHPhotonGameManager.Instance.SendDialogue(targetAccount, Constants.BeldeMexDiaList.IndexOf(dia));
                            sendMsgEvent?.Invoke();
                            UnityUISingleton<SHTipManager>.Instance.Show();
                            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "发送成功");
                            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true, () => { UnityUISingleton<SHTipManager>.Instance.Close(); });
                        }
                    });
                }
            }
        }

        public void SetSendMesageEvent(SimpleDelegate _event)
        {
            this.sendMsgEvent = _event;
        }

        public void Show(string target)
        {
            targetAccount = target;
            gameObject.SetActive(true);
            Debug.Log("Show-------------");
        }

        public void Close()
        {
            targetAccount = null;
            gameObject.SetActive(false);
            Debug.Log("Close-------------");
        }

        public void SetLeft()
        {
            boxTf.GetComponent<RectTransform>().anchoredPosition = new Vector2(-450, 150);
            boxTf.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.UpperRight;
            // Placing the switch button last or first keeps it on the outer side of the box, for a
            // box anchored on the left or on the right.
            switchBtn.SetAsLastSibling();
        }

        public void SetRight()
        {
            boxTf.GetComponent<RectTransform>().anchoredPosition = new Vector2(130, 150);
            boxTf.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.UpperLeft;
            switchBtn.SetAsFirstSibling();
        }

        public void OnSwitch()
        {
            // Passing true finds the scroll view even while it is inactive, so the toggle can turn
            // it back on.
            boxTf.GetComponentInChildren<ScrollRect>(true).gameObject.SetActive(!boxTf.GetComponentInChildren<ScrollRect>(true).gameObject.activeSelf);
        }
    }
}
