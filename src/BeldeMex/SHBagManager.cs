/*
 * Runs the bag panel. It keeps one UI slot per held item, sends each item use to the server as a
 * form post, and applies the reply. UseProp picks a path by item type: type 0 is posted at once,
 * while types 1 and 2 enter a targeting mode that shows a follower icon and stops player movement
 * until a plot is clicked (UsePropBack) or the use is cancelled. Type 2 items need a second click:
 * UsePropBack highlights the groups of plots around the first plot and stores them in IDs, and
 * UseProp2Back posts the group that holds the second plot. BackData carries the chosen item
 * between these calls, and the Stop overlay blocks input while a request is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SHBagManager : MonoBehaviour
    {
        /// <summary>
        /// 盒子
        /// </summary>
        public Transform Box;

        /// <summary>
        /// 用户坐标
        /// </summary>
        public Transform UserPos;

        /// <summary>
        /// Counts the slots handed out under Box; child 0 is the template that gets cloned and is
        /// never filled itself. A slot stays bound to its item's AbName in AllProp, so it is reused
        /// only for that same item.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// True while plots around a type-2 target are highlighted and waiting for the second
        /// click; OnCancelUse clears the highlights only when this is set.
        /// </summary>
        public bool Isuse2 = false;



        private bool _isUse = false;

        public ScrollRect list;

        public GameObject Stop;
        public GameObject CancelBtn;
        public Text Tiptext;

        /// <summary>
        /// Item chosen in UseProp for types 1 and 2, read after the plot click by UsePropBack,
        /// UsePropType1Back and UseProp2Back.
        /// </summary>
        private PropData BackData;

        public SHFllowMove UsePropIcon;

        /// <summary>
        /// Item AbName to its slot; adding a known item updates the existing slot instead of
        /// creating a new one.
        /// </summary>
        private Dictionary<string, SHPropItem> AllProp = new Dictionary<string, SHPropItem>();
        /// <summary>
        /// Each highlighted plot id mapped to the group (array of ids) it belongs to; a plot found
        /// in several groups keeps the group enumerated last.
        /// </summary>
        private Dictionary<string, string[]> IDs = new Dictionary<string, string[]>();

        public static SHBagManager Get { get; private set; }

        void Awake()
        {
            // The last instance to run Awake becomes Get, and other scripts reach this panel only
            // through it.
            Get = this;

            // UserPos is shared through a static on SHPropMove, so every SHPropMove sees the same
            // transform.
            SHPropMove.UserPos = UserPos;
        }
        /// <summary>
        /// Besides the flag, the setter sets SHPlayerManager's CanMove to the opposite, so every
        /// way out of targeting must set this back to false, as OnCancelUse does.
        /// </summary>
        public bool IsUse
        {
            get
            {
                return _isUse;
            }
            set
            {
                _isUse = value;
                SHPlayerManager.Get.CanMove = !value;
            }
        }

        /// <summary>
        /// 设置初始数据
        /// </summary>
        /// <param name="datas"></param>
        public void SetData(List<SeverPropData> datas)
        {
            // Each server entry is looked up by type and id and passed to AddProp; lookups that
            // return null are skipped there, and known items get their count replaced, not
            // increased.
            foreach (SeverPropData severData in datas)
            {
                PropData data = BeldeMexManager.Get.GetProp(severData.type, severData.id);
                AddProp(data, severData.amount);
            }
        }

        public void LeftMove(bool isleft)
        {
            if (isleft)
            {
                // Each press moves the list by a tenth of the normalized scroll range.
                list.horizontalNormalizedPosition -= 0.1f;
            }
            else
            {
                list.horizontalNormalizedPosition += 0.1f;
            }
        }

        /// <summary>
        /// 增加道具
        /// </summary>
        /// <param name="data"></param>
        /// <param name="num"></param>
        public void AddProp(PropData data, int num = 1)
        {
            if (data == null)
                return;
            // ChangeNumber assigns the count rather than adding to it, so num becomes the new
            // total: an item shown as x3 and added with 5 shows x5. OnUseProp relies on this by
            // passing the server's remaining amount.
            if (AllProp.ContainsKey(data.AbName))
                AllProp[data.AbName].ChangeNumber(num);
            else
            {
                // Type 0 with id 0 gets no slot; its num goes to SetGemCount instead.
                if (data.Type == 0 && data.ID == 0)
                {

                    UnityUISingleton<SelfDataManager>.Instance.SetGemCount(num);

                }
                else
                {
                    // index is raised before use so the template at child 0 is skipped. With only
                    // the template present (childCount 1), the first item makes index 1, clones
                    // the template, and the clone becomes child 1 because Instantiate with a
                    // parent appends it last.
                    index++;
                    if (Box.childCount <= index)
                        Instantiate(Box.GetChild(0).gameObject, Box);


                    GameObject obj = Box.GetChild(index).gameObject;
                    obj.SetActive(true);
                    AllProp.Add(data.AbName, obj.GetComponent<SHPropItem>());
                    AllProp[data.AbName].SetData(data, num);
                }


            }
            // The first child of Box's parent is shown only while Box holds nothing but the
            // template; once any slot exists it stays hidden, even if that slot is later hidden at
            // zero count.
            Box.parent.GetChild(0).gameObject.SetActive(Box.childCount <= 1);
        }

        public void StopInit(bool show = true)
        {
            Stop.SetActive(show);
            // Hiding the overlay also hides its child 1 (the tip), so the next time Stop is shown
            // it has no stale tip.
            if (!show) Stop.transform.GetChild(1).gameObject.SetActive(false);

        }

        public void ShowTip(string str = "道具使用失败", bool show = true)
        {
            Tiptext.text = str;
            // Only the tip child is toggled, not Stop itself, so callers show Stop before or after
            // calling this.
            Stop.transform.GetChild(1).gameObject.SetActive(show);
        }

        /// <summary>
        /// 使用道具
        /// </summary>
        /// <param name="data"></param>
        public void UseProp(PropData data, System.Action<bool> action = null)
        {
            // Type 0 is posted at once with no target plot.
            if (data.Type == 0)
            {
                StopInit(true);

                // On success the energy is refreshed, the overlay is hidden and action(true) lets
                // the slot play its use animation. On failure the overlay stays up with a tip and
                // action is not invoked.
                StartCoroutine(OnUseProp(data, "", (bool b, float num) =>
                {

                    if (b)//使用成功
                    {
                        UnityUISingleton<SelfDataManager>.Instance.GetEnergy();
                        StopInit(false);
                        action?.Invoke(true);
                    }
                    else //使用失败
                    {
                        Debug.Log("------------ " + num);
                        // On failure num holds the server's code (or 0 after a network error); -41
                        // gets its own tip text, and every other value gets the default tip.
                        if (num == -41)
                        {
                            ShowTip("当天已经使用，不允许再使用");
                        }
                        else
                        {
                            ShowTip();
                        }
                    }
                }));
            }
            else if (data.Type == 1 || data.Type == 2)
            {
                // Nothing is posted yet: the panel enters targeting mode and remembers the item
                // for the plot click. Types other than 0, 1 and 2 do nothing.
                OnEnterUse();
                BackData = data;

                UsePropIcon.SetData(BeldeMexManager.Get.GetPropImage(data.AbName));
            }

        }

        //点击取消按钮
        public void OnCancelUse()
        {
            // Undoes OnEnterUse. UsePropBack and UseProp2Back also call it first, to leave
            // targeting before they post.
            StopInit(false);

            //显示其他UI
            UnityUISingleton<UIContentManager>.Instance.Show();

            //取消按钮
            CancelBtn.SetActive(false);


            //关闭跟随物体
            IsUse = false;

            UsePropIcon.Close();

            if (Isuse2)
            {
                Isuse2 = false;

                // Clears the highlight of every id in every stored group; an id that sits in
                // several groups is cleared more than once. IDs itself is emptied only at the next
                // type-2 target.
                foreach (string[] areas in IDs.Values)
                {
                    foreach (string id in areas)
                    {
                        BeldeMexManager.Get.GetArea(id).ShowTarget(false);
                    }
                }
            }
        }

        private void OnEnterUse()
        {
            IsUse = true;
            // Isuse2 is reset without clearing any highlights still showing.
            Isuse2 = false;

            //关闭其他UI
            UnityUISingleton<UIContentManager>.Instance.Close();

            //显示取消按钮
            CancelBtn.SetActive(true);
        }

        /// <summary>
        /// 点击地块后，道具的作用
        /// </summary>
        /// <param name="chunkData"></param>
        public void UsePropBack(ChunkData chunkData)
        {
            // Type 1: targeting is left at once, the overlay is shown, and the plot is checked
            // against BackData.AreaTarget. A failed check shows a tip and returns without posting.
            if (BackData.Type == 1)
            {
                //黑色。。。。道具类型

                OnCancelUse();

                // The overlay is shown before the checks so that a rejection tip is visible.
                StopInit(true);

                switch (BackData.AreaTarget)
                {
                    case 0://对自己
                        if (!chunkData.UserID.Equals(Data.loginData.data.account))
                        {
                            ShowTip("只能对自己的领土使用");
                            return;
                        }


                        switch (BackData.ID)
                        {
                            case 3://转移卡
                                // ID 3 is posted only while the plot's HP is below its maximum. On
                                // success the server's value is the new HP: a value of 80.0 is
                                // cast to 80, set locally and broadcast through SendChunkHP.
                                if (chunkData.PresentHP < chunkData.HP)
                                {
                                    // SID must be an integer string; int.Parse throws otherwise,
                                    // before anything is posted.
                                    UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                                    {
                                        if (b)
                                        {
                                            BeldeMexManager.Get.SetAreaPresentHP(chunkData.ID, (int)num);

                                            SHPhotonGameManager.Instance.SendChunkHP(chunkData.ID, (int)num);
                                            StopInit(false);
                                        }
                                        else
                                        {
                                            // 道具使用失败
                                            ShowTip();
                                        }
                                    });
                                }
                                else
                                    ShowTip("土地血量已到上限");
                                break;
                            default:
                                UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                                    {
                                        if (b)
                                        {
                                            StopInit(false);
                                        }
                                        else
                                        {
                                            // 道具使用失败
                                            ShowTip();
                                        }
                                    });
                                break;
                        }


                        break;
                    case 1://对敌人

                        // 道具不能对自己使用
                        // 如果chunkData.IsNeutral是true，那么不允许使用
                        if (chunkData.IsNeutral)
                        {
                            ShowTip("只能对敌人的领土使用");
                            return;
                        }

                        if (chunkData.UserID.Equals(Data.loginData.data.account))
                        {
                            ShowTip("只能对敌人的领土使用");
                            return;
                        }

                        UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                                    {
                                        if (b)
                                        {
                                            StopInit(false);
                                        }
                                        else
                                        {
                                            // 道具使用失败
                                            ShowTip();
                                        }
                                    });
                        break;
                    case 2://对无主

                        // 如果chunkData.IsNeutral是false，那么不允许使用
                        if (!chunkData.IsNeutral)
                        {
                            ShowTip("只能对无主的土地使用");
                            return;
                        }

                        switch (BackData.ID)
                        {
                            case 2://增生圣符

                               
                                UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                                {
                                    //道具使用成功
                                    if (b)
                                    {
                                        StopInit(false);


                                        // A positive server value adds that many of item type 1,
                                        // id 4 through AddProp, which sets the count of an item
                                        // already held.
                                        if (num > 0)
                                        {
                                            //  0:减少，1:增加 2返回 领主符
                                            PropData newData=BeldeMexManager.Get.GetProp(1,4);
                                            AddProp(newData, (int)num);
                                        }


                                        // After a successful claim every plot of this account runs
                                        // AreaInit. The transmission status is sent, then the plot
                                        // is acquired for the account and the start position is
                                        // set to it.
                                        List<SHChunk> areas = BeldeMexManager.Get.GetAllChunk(Data.loginData.data.account);
                                        if (areas != null)
                                            for (int i = 0; i < areas.Count; i++)
                                            {
                                                areas[i].AreaInit();
                                            }

                                        SHPhotonGameManager.Instance.SendMyTransmissionStatus(chunkData.ID);

                                        BeldeMexManager.Get.AcquireArea(chunkData.ID, Data.loginData.data.account);
                                        BeldeMexManager.Get.SetInitPos(chunkData.Pos);
                                    }
                                    else
                                    {
                                        ShowTip();
                                    }
                                });


                                break;
                            case 4://领主符

                                int areaState = BeldeMexManager.Get.JudgeArea(chunkData.ID);
                                // JudgeArea returning 1 is taken as bordering; the lord card is
                                // only sent then.
                                if (areaState == 1)
                                {
                                    UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                                    {
                                        if (b)
                                        {
                                            StopInit(false);
                                            // SendChunkOwner goes to All, this client too: its AcquireArea takes the plot (once).
                                            SHPhotonGameManager.Instance.SendChunkOwner(chunkData.ID);
                                        }
                                        else
                                        {
                                            // 道具使用失败
                                            ShowTip();
                                        }
                                    });
                                }
                                else
                                    ShowTip("不能对不接壤的领地使用");
                                break;
                            default:
                                // Any other ID aimed at an unowned plot posts nothing and only
                                // hides the overlay.
                                StopInit(false);
                                break;
                        }
                        break;
                    case 3://对接壤
                        // Bordering targets are not checked here; only the server decides.
                        UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                        {
                            if (b)
                            {
                                StopInit(false);
                            }
                            else
                            {
                                // 道具使用失败
                                ShowTip();
                            }
                        });
                        break;
                    case 4://对非己方
                        // Only plots owned by this account are refused; neutral plots pass.
                        if (chunkData.UserID.Equals(Data.loginData.data.account))
                        {
                            ShowTip("不能对自己领土使用");
                            return;
                        }
                        UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                        {
                            if (b)
                            {
                                StopInit(false);
                            }
                            else
                            {
                                // 道具使用失败
                                ShowTip();
                            }
                        });
                        break;
                    case 5://对空白

                        // 如果chunkData.UserID不是空的，那么不允许使用
                        if (!string.IsNullOrEmpty(chunkData.UserID))
                        {
                            ShowTip("不能对敌方领地使用");
                            return;
                        }


                        UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                        {
                            if (b)
                            {
                                StopInit(false);
                            }
                            else
                            {
                                // 道具使用失败
                                ShowTip();
                            }
                        });
                        break;
                    case 6://对有主

                        // 如果chunkData.IsNeutral是true，那么不允许使用
                        if (chunkData.IsNeutral)
                        {
                            ShowTip("不能对无主的土地使用");
                            return;
                        }

                        UsePropType1Back(int.Parse(chunkData.SID), (bool b, float num) =>
                                    {
                                        if (b)
                                        {
                                            StopInit(false);
                                        }
                                        else
                                        {
                                            ShowTip();
                                        }
                                    });
                        break;
                    // Any other AreaTarget posts nothing; targeting has already been left and the
                    // overlay stays as StopInit(true) set it.
                    default:
                        break;
                }
            }
            else if (BackData.Type == 2) //红色。。。道具类型
            {
                // JudgeChunk returns 3 when JudgeArea gives 2, otherwise 0/1/2 for
                // own/enemy/unowned, showing a tip for each.
                int target = JudgeChunk(chunkData);
                if (target == BackData.AreaTarget)
                {
                    // StopInit(false) also hides the tip JudgeChunk set, even on a match. IsUse
                    // stays true, so the panel keeps targeting for the second click.
                    StopInit(false);
                    IDs.Clear();

                    // GetAroundIDS with radius 3 yields groups of plot ids; every id in every
                    // group is stored and highlighted.
                    foreach (string[] strs in BeldeMexManager.Get.GetAroundIDS(chunkData.ID, 3))
                    {
                        foreach (string str in strs)
                        {
                            if (!IDs.ContainsKey(str))
                            {
                                IDs.Add(str, strs);
                            }
                            else
                            {
                                // A duplicate id is pointed at the group seen last.
                                IDs[str] = strs;
                            }

                            BeldeMexManager.Get.GetArea(str).ShowTarget(true);

                            // Set only if at least one id was enumerated; with no groups nothing
                            // is highlighted and UseProp2Back will reject every click.
                            Isuse2 = true;

                        }
                    }
                }
                else
                {
                    // In every other mismatch JudgeChunk has already set a tip.
                    if (target == 3)
                    {
                        ShowTip("不能对不接壤的领地使用");
                    }

                    // The overlay is shown so the tip is visible, while targeting stays on.
                    StopInit();
                }
            }
        }

        /// <summary>
        /// 判断点击chunk有无物品
        /// </summary>
        /// <param name="chunkData"></param>
        /// <returns></returns>
        private int JudgeChunk(ChunkData chunkData)
        {
            // Starts at 3 and keeps it when JudgeArea returns 2. Otherwise the neutral check comes
            // first, so a neutral plot gives 2 whatever its UserID, then own gives 0 and anyone
            // else gives 1, each with a tip.
            int target = 3;
            if (BeldeMexManager.Get.JudgeArea(chunkData.ID) != 2)
            {
                if (chunkData.IsNeutral)
                {
                    target = 2;

                    ShowTip("不能对无主的领地使用");
                }
                else if (chunkData.UserID.Equals(Data.loginData.data.account))
                {
                    target = 0;
                    ShowTip("不能对自己的领地使用");
                }
                else
                {
                    target = 1;
                    ShowTip("不能对别人的领地使用");
                }
            }
            return target;
        }

        /// <summary>
        /// 点击对应的土地获取敌方领土
        /// </summary>
        /// <param name="data"></param>
        public void UseProp2Back(ChunkData data)
        {
            // The second click must land on a highlighted id; otherwise a tip is shown and
            // targeting and the highlights stay.
            if (IDs.ContainsKey(data.ID))
            {
                // Leaving targeting here also clears the highlights, because Isuse2 is still true.
                OnCancelUse();
                StopInit(true);
                string param = "";

                foreach (string str in IDs[data.ID])
                {
                    // Joins the SIDs of the clicked plot's group: ids whose SIDs are 12 and 15
                    // give "12_15_", which TrimEnd turns into "12_15".
                    param += BeldeMexManager.Get.GetChunk(str).SID + "_";
                }
                param = param.TrimEnd('_');
                StartCoroutine(OnUseProp(BackData, param, (bool b, float f) =>
                {
                    if (b)
                    {
                        StopInit(false);
                    }
                    else
                    {
                        // 道具使用失败
                        ShowTip();
                    }
                }));
            }
            else
            {
                StopInit();
                ShowTip("选择了错误的目标");
            }
        }

        private void UsePropType1Back(int SID, System.Action<bool, float> action = null)
        {
            // Posts the remembered item with the plot SID as the bid field.
            StartCoroutine(OnUseProp(BackData, SID.ToString(), action));
        }

        /// <summary>
        /// 使用道具到服务器验证
        /// </summary>
        /// <returns></returns>
        IEnumerator OnUseProp(PropData data, string bid = "", System.Action<bool, float> action = null)
        {
            // Sends account, type and id, and adds bid only when it is non-empty.
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account);
            form.AddField("type", data.Type);
            form.AddField("id", data.ID);
            if (!string.IsNullOrEmpty(bid))
                form.AddField("bid", bid);
            WWW www = new WWW(Constants.base_url + Constants.UseProp, form);
            yield return www;

            // A null error means the request itself got through; the reply's code then decides the
            // outcome.
            if (www.error == null)
            {
                Debug.Log(www.text);


                // The reply is parsed twice: JsonUtility fills the fields, and LitJson only tests
                // whether the key exists.
                SeverUseData severData = JsonUtility.FromJson<SeverUseData>(www.text);
                // novice_expires comes with a result (a success too): the protection ends and the
                // reply is still handled.
                if (LitJson.JsonMapper.ToObject(www.text).ContainsKey("novice_expires") && UnityUISingleton<SelfDataManager>.Instance.IsNovice)
                    UnityUISingleton<SelfDataManager>.Instance.IsNovice = false;
                if (severData.code == 300 || severData.code == 500)
                {
                    // Codes 300 and 500 go to WebCodeJudge, and the callback is never invoked.
                    SHPhotonGameManager.Instance.WebCodeJudge(severData.code);
                }
                else if (severData.code == 1)
                {
                    // amount is the server's count after the use, so the slot shows it as the new
                    // total (type 0, id 0 updates the gem count instead). Changed blocks are
                    // applied before the callback runs.
                    AddProp(data, severData.amount);


                    if (severData.blocks != null && severData.blocks.Count > 0)
                    {
                        ChangeArea(severData.blocks);
                    }

                    action?.Invoke(true, severData.value);
                }
                else
                {
                    // The code is passed as the float, which lets UseProp match -41.
                    action?.Invoke(false, severData.code);
                }
            }
            else
            {
                Debug.LogError(www.error);
                // A network error reports failure with 0.
                action?.Invoke(false, 0);
            }
        }




        /// <summary>
        /// Each block string becomes a ChunkData that updates the local area, and all of them are
        /// joined with '#' and broadcast once: ["a","b"] gives "a#b". data[0] is read first, so
        /// OnUseProp calls this only with at least one block.
        /// </summary>
        private void ChangeArea(List<string> data)
        {
            string areas = data[0];
            for (int i = 0; i < data.Count; i++)
            {
                if (i > 0)
                    areas += "#" + data[i];


                ChunkData chunkData = new ChunkData(data[i]);
                BeldeMexManager.Get.UpdateArea(chunkData);
            }
            Debug.Log("areas:    " + areas);
            SHPhotonGameManager.Instance.SendChangeChunkBuff(areas);




        }

        /// <summary>
        /// JsonUtility fills only fields whose names match keys in the reply; missing keys leave 0
        /// or null.
        /// </summary>
        [System.Serializable]
        private class SeverUseData
        {
            public int code;
            public int amount;
            public float value;
            public List<string> blocks;
        }
    }
}
