/*
 * Drives the popup that appears at the pointer when a map chunk is clicked. Setting ChunkID loads
 * the chunk from BeldeMexManager and pushes it to the ChunkDialogueInfo panel on the same object.
 * SetChunkInfo then sorts the chunk by owner and base flag into one of five states that decide
 * which action buttons show and whether the DialogueCtrl phrase list opens. The Show variants
 * first cancel the attack state of the chunk shown before, then set the new id, refresh the
 * buttons and place the popup near the mouse. OnAttackClickEvent checks tasks and the question
 * bank, spends energy, and on success broadcasts the attack and opens the question view.
 */
using UnityEngine;
using UnityEngine.UI;
using DevionGames.UIWidgets;
using static DelegateManager;
using XCharts.Runtime;
using Coffee.UIExtensions;

namespace BeldeMex
{
    public class ChunkClickDialogue : UIWidget
    {
        /// <summary>
        /// Assigned in OnAwake, so Instance stays null until this widget has awakened, and it
        /// refers to the last instance that did.
        /// </summary>
        private static ChunkClickDialogue instance;

        public static ChunkClickDialogue Instance => instance;
        public Canvas m_Canvas;
        public RectTransform rect;

        //拥有者
        private enum ChunkOwner
        { 
            NO,//无
            MINE,//本人
            OTHER_NotAttack,//他人（正常）
            OTHER_Attack,//他人（攻击中）
            Base,//基地
        }
        private string chunkid;
        /// <summary>
        /// The setter both stores the id and refreshes the info panel. Callers must set ChunkID
        /// before SetChunkInfo, because SetChunkInfo reads chunkData, not its argument.
        /// </summary>
        public string ChunkID { get { return chunkid; } set {
                chunkid = value;
                if (!string.IsNullOrEmpty(chunkid))
                {
                    chunkData = BeldeMexManager.Get.GetChunk(chunkid);
                    // Stops the panel's coroutines before loading new data, so buff countdowns and
                    // owner lookups started for the previous chunk do not keep running.
                    info.StopAllCorou();
                    info.SetData(chunkData);
                }
                else
                {
                    chunkData = null;
                    info.StopAllCorou();
                    info.Close();
                }
            }
        }
        private ChunkData chunkData;

        private ChunkDialogueInfo info;

        public Button attackBtn;
        public Button buyBtn;
        public Button upgradeBtn;

        private DialogueCtrl dialogueMessage;
        protected override void OnAwake()
        {
            base.OnAwake();

            instance = this;

            info = GetComponent<ChunkDialogueInfo>();

            dialogueMessage = GetComponentInChildren<DialogueCtrl>();

            // After a phrase is sent, the popup and the phrase list both close.
            dialogueMessage.SetSendMesageEvent(() => {
                Close();
                dialogueMessage.Close();
            });
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        protected override void OnStart()
        {
            base.OnStart();

        }
        public override void Show()
        {
            base.Show();
            // Positioning runs after the base Show, so UpdatePosition can use the popup's current
            // size and call Focus on a shown widget.
            UpdatePosition();

        }

        public void ShowMy(string _chunkID)
        {
            // Cancels the attack on whatever chunk was shown before, even when the same chunk is
            // opened again.
            if (!string.IsNullOrEmpty(ChunkID))
            {
                // This runs before ChunkID is replaced, because CancelAttackState reads the
                // current id.
                CancelAttackState();
            }
            ChunkID = _chunkID;
            SetChunkInfo(ChunkID);
            Show();
        }
        public void Show(string _chunkID)
        {
            // Unlike ShowMy and ShowOther, reopening the same chunk keeps its attack state.
            if (!string.IsNullOrEmpty(ChunkID) && ChunkID != _chunkID)
            {
                CancelAttackState();
            }
            ChunkID = _chunkID;
            SetChunkInfo(ChunkID);
            Show();
        }
        public void ShowOther(string _chunkID)
        {
            if (!string.IsNullOrEmpty(ChunkID))
            {
                CancelAttackState();
            }
            ChunkID = _chunkID;
            // Passing false forces the OTHER_NotAttack state for any chunk that is not a base,
            // whoever owns it.
            SetChunkInfo(ChunkID, false);
            Show();
        }
        void CancelAttackState()
        {
            // Tells other players and the local map that this account is no longer attacking the
            // chunk.
            SHPhotonGameManager.Instance.SendMyAttackAction(ChunkID, false);
            BeldeMexManager.Get.AttackArea(ChunkID, Data.loginData.data.account, false);
        }
        //针对土地行为
        void SetActionState(ChunkOwner chunkOwner)
        {
            // Every button is first hidden, disabled and stripped of its first child, and the
            // phrase list is closed. Each case then turns on only what it needs, so no state leaks
            // from the previous chunk.
            attackBtn.gameObject.SetActive(false);
            buyBtn.gameObject.SetActive(false);
            upgradeBtn.gameObject.SetActive(false);

            attackBtn.GetComponent<Button>().interactable = false;
            attackBtn.transform.GetChild(0).gameObject.SetActive(false);

            buyBtn.GetComponent<Button>().interactable = false;
            buyBtn.transform.GetChild(0).gameObject.SetActive(false);

            upgradeBtn.GetComponent<Button>().interactable = false;
            upgradeBtn.transform.GetChild(0).gameObject.SetActive(false);

            dialogueMessage.Close();
            switch (chunkOwner)
            {
                // Ownerless chunk: only the attack button, enabled.
                case ChunkOwner.NO:
                    attackBtn.gameObject.SetActive(true);
                    attackBtn.GetComponent<Button>().interactable = true;
                    attackBtn.transform.GetChild(0).gameObject.SetActive(false);
                    break;
                // Own chunk: the attack button is shown but disabled, with its first child shown.
                case ChunkOwner.MINE:
                    attackBtn.gameObject.SetActive(true);
                    attackBtn.GetComponent<Button>().interactable = false;
                    attackBtn.transform.GetChild(0).gameObject.SetActive(true);
                    break;
                case ChunkOwner.OTHER_NotAttack:
                    // Buy is shown disabled. The phrase list opens only when the chat cooldown is
                    // over, the owner is online and the owner id is not empty.
                    buyBtn.gameObject.SetActive(true);
                    buyBtn.GetComponent<Button>().interactable = false;
                    buyBtn.transform.GetChild(0).gameObject.SetActive(true);
                    if (UnityUISingleton<PlayerDiaMessageManager>.Instance.IsCDTime || !SHPhotonGameManager.Instance.IsUserOnLine(chunkData.UserID) || string.IsNullOrEmpty(chunkData.UserID))
                    {
                        break;
                    }
                    dialogueMessage.Show(chunkData.UserID);
                    break;
                // Another player's chunk while attacking: buy is enabled, and the phrase list
                // opens when the owner is online, with no cooldown check.
                case ChunkOwner.OTHER_Attack:
                    buyBtn.gameObject.SetActive(true);
                    buyBtn.GetComponent<Button>().interactable = true;
                    buyBtn.transform.GetChild(0).gameObject.SetActive(false);
                    if (SHPhotonGameManager.Instance.IsUserOnLine(chunkData.UserID))
                    {
                        dialogueMessage.Show(chunkData.UserID);
                    }
                    break;
                // Base chunks leave every button hidden.
                case ChunkOwner.Base:
                    break;
            }
        }

        /// <summary>
        /// Decides the state from chunkData, set by the ChunkID setter; the chunkID argument is not
        /// read. The base flag wins over everything. Otherwise, with isAttack false the state is
        /// OTHER_NotAttack. With isAttack true, an empty owner gives NO, the logged-in account
        /// gives MINE, and any other account gives OTHER_Attack.
        /// </summary>
        public void SetChunkInfo(string chunkID, bool isAttack =true)
        {
            Debug.Log($"土地归属：{chunkData.UserID}  "+ chunkData.IsBase);
            if (!chunkData.IsBase)
            {
                if (isAttack)
                {
                    //土地归属判定
                    if (string.IsNullOrEmpty(chunkData.UserID))//无
                    {
                        SetActionState(ChunkOwner.NO);
                        return;
                    }
                    else if (chunkData.UserID == Data.loginData.data.account)//本人
                    {
                        SetActionState(ChunkOwner.MINE);
                        return;
                    }
                    else//他人土地
                    {
                        SetActionState(ChunkOwner.OTHER_Attack);
                        return;
                    }
                }
                else
                {
                    SetActionState(ChunkOwner.OTHER_NotAttack);
                    return;
                }
            }
            else
            {
                SetActionState(ChunkOwner.Base);
                return;
            }
        }

        protected void UpdatePosition()
        {
            Vector2 pos2;
            // Converts the mouse's screen position into the canvas's local coordinates, using the
            // canvas camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(this.m_Canvas.transform as RectTransform, Input.mousePosition, this.m_Canvas.worldCamera, out pos2);
            Vector2 offset = Vector2.zero;
            // Raises the popup by half its height so it sits above the pointer.
            offset += new Vector2(0, rect.sizeDelta.y * 0.5f);
            // Near the left edge, the popup moves right by half its width and the phrase list is
            // placed on the right. For example, with width 300 and mouse x 100, the test is 100 <
            // 150, so the popup shifts 150 right.
            if (Input.mousePosition.x < rect.sizeDelta.x * 0.5f)
            {
                //防止超出屏幕
                offset += new Vector2(rect.sizeDelta.x * 0.5f, 0);
                dialogueMessage.SetRight();

            }
            else if (Screen.width - Input.mousePosition.x < rect.sizeDelta.x * 0.5f)
            {
                offset += new Vector2(-rect.sizeDelta.x * 0.5f, 0);
                dialogueMessage.SetLeft();
            }
            // Pushes the popup down when the room above the pointer, measured against half the
            // screen height, is less than the popup height. For example, height 200, screen height
            // 1080 and pos2.y 450 give 540 − 450 = 90 < 200. The y offset becomes 100 − 110 = −10,
            // so the centre lands at 440 and the top at 540.
            if (Screen.height * 0.5f - pos2.y < rect.sizeDelta.y)
            {
                offset -= new Vector2(0, rect.sizeDelta.y - (Screen.height * 0.5f - pos2.y));
            }
            pos2 += offset;
            this.transform.position = this.m_Canvas.transform.TransformPoint(pos2);
            Focus();
        }

        /// <summary>
        /// 确认攻击按钮的点击事件
        /// </summary>
        public void OnAttackClickEvent()
        {
            // The popup closes first, whichever branch follows.
            Close();
            //检查任务
            if (UnitySingle<MainTaskManager>.Instance.IsHas)
            {
                Debug.Log("主要任务");

                return;
            }
            
            // The out flags are not used; only the boolean result decides the branch.
            if (UnitySingle<OtherQuestionBankManager>.Instance.IsHasOtherQB(out bool isHasChapterBook, out bool isHasExtroBook))
            {
                Debug.Log("自选任务");
                // The chunk's SID must parse as an int; int.Parse throws on anything else. The
                // callback runs when the energy request completes.
                UnityUISingleton<SelfDataManager>.Instance.UseEnergy(int.Parse(chunkData.SID), (bool result, int code, bool isNoviceOverdue)=> {
                    if (result)
                    {
                        // On success the attack is broadcast and recorded locally before the
                        // question view opens for this chunk.
                        SHPhotonGameManager.Instance.SendMyAttackAction(ChunkID, true);
                        BeldeMexManager.Get.AttackArea(ChunkID, Data.loginData.data.account, true);
                        UnityUISingleton<QuestionManager>.Instance.Show(ChunkID);
                        // The novice flag is only ever cleared here, never set.
                        if (isNoviceOverdue&&UnityUISingleton<SelfDataManager>.Instance.IsNovice)
                        {
                            UnityUISingleton<SelfDataManager>.Instance.IsNovice = false;
                        }
                    }
                    else
                    {
                        // Only code -31 gets a message: a tip saying the chunk has a protective
                        // shield and cannot be acquired. Other failure codes show nothing.
                        if (code == -31)
                        {
                            UnityUISingleton<SHTipManager>.Instance.Show();
                            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "这块土地有防护罩，不可以收购");
                            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, UnityUISingleton<SHTipManager>.Instance.Close, true, UnityUISingleton<SHTipManager>.Instance.Close);
                        }
                    }
                });
                
                return;
            }

            // Reached when no self-chosen question bank is available. The tip says the chosen
            // content is finished; the second button callback also opens the task view.
            Debug.Log("需要自选课本");
            UnityUISingleton<SHTipManager>.Instance.Show();
            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "所选内容已完成，请重新选择");
            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, () => { 
                UnityUISingleton<SHTipManager>.Instance.Close(); 
            }, true, () => {
                UnityUISingleton<SHTipManager>.Instance.Close();
                UnityUISingleton<UIContentManager>.Instance.OpenTask();
            });
        }

        public override void Close()
        {
            // Stops the info panel's coroutines and clears its data before the widget itself
            // closes.
            info.StopAllCorou();
            info.Close();
            base.Close();
        }
        public bool IsShow()
        {
            // Returns the showing flag kept by the UIWidget base class.
            return m_IsShowing;
        }

        public void ChangeChunkInfo()
        { 
            // Uses ?. because info is only assigned in OnAwake.
            info?.ChangeChunkInfo();
        }
    }
}
