/*
 * Shows one map tile from a ChunkData. SetData picks base, neutral or owned-tile visuals, pulls
 * models from SHPoolManager into nine fixed child containers, and records attackers and buffs.
 * AreaInit and Recycle tear this down before a rebuild. Buffs tie to component models through
 * bcManager, which stores each buff's index into showData.ComponentID; that list's order must
 * match the Component container's child order, so every add or remove shifts both together. Update
 * counts buff time down once per second and removes expired buffs. Hover and click do nothing
 * while the static IsStop is true, which SHPlayerManager sets during camera moves.
 */
using DevionGames.UIWidgets;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BeldeMex
{
    public class SHChunk : MonoBehaviour
    {
        string _userid;
        string _id;
        string _sid;

        public string SID { get { return _sid; } }
        public string ID { get { return _id; } }
        public string UserID { get { return _userid; } }

        Transform AreaShow;//地块显示
        Transform Selection;//选中框
        Transform Flag;//旗帜
        Transform Component;//组件
        Transform Base;//基地
        GameObject attackedObj;//被攻击特效

        /// <summary>
        /// Data the tile was last built from; SetData replaces it, and the other methods read and
        /// change it in place.
        /// </summary>
        public ChunkData showData;//数据

        /// <summary>
        /// Set by ShowArea; OnMouseUp asks the manager to show the owner's area only while this is
        /// false.
        /// </summary>
        private bool IsShow = false;//是否是当前玩家地块

        /// <summary>
        /// Shared by all tiles and true until SHPlayerManager clears it through its IsMove setter;
        /// while true, hover and click on tiles do nothing.
        /// </summary>
        public static bool IsStop = true;

        private GameObject AreaMask;
        GameObject showTarget;
        GameObject showInjured;

        /// <summary>
        /// One entry per attack report, duplicates allowed; the attack effect shows while the list
        /// is non-empty.
        /// </summary>
        private List<string> AllAttackers;//所有攻击者

        private bool hasBuff = false;//是否有buff道具

        /// <summary>
        /// Seconds gathered since the last buff tick in Update.
        /// </summary>
        private float timeSc = 0f;

        /// <summary>
        /// Maps each buff to the index in showData.ComponentID, and so the Component child, of the
        /// model it owns.
        /// </summary>
        private Dictionary<SHBuff, int> bcManager;

        /// <summary>
        /// True when the tile belongs to the local player or carries a buff with BuffState 0;
        /// ShowTarget then never shows the target frame.
        /// </summary>
        private bool NoShow = false;
        private void Awake()
        {
            // Relies on a fixed child order on the prefab: area, selection, flag, components,
            // attack effect, mask, target, injured marker, base; at least nine children are
            // needed.
            AreaShow = transform.GetChild(0);
            Selection = transform.GetChild(1);
            Flag = transform.GetChild(2);
            Component = transform.GetChild(3);
            attackedObj = transform.GetChild(4).gameObject;
            AreaMask = transform.GetChild(5).gameObject;
            showTarget = transform.GetChild(6).gameObject;
            showInjured = transform.GetChild(7).gameObject;
            Base = transform.GetChild(8);
        }

        /// <summary>
        /// 展示地块当前种植效果
        /// </summary>
        public void ShowArea(bool show = true)
        {
            IsShow = show;
            // The mask is on exactly when the tile is not shown as part of the current view.
            AreaMask.SetActive(!show);
        }

        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="par"></param>
        void DataInit(Transform par)
        {
            // Recycling reparents each child to the pool, so childCount shrinks as the loop runs:
            // the loop goes from the last child down.
            if (par.childCount > 0)
            {
                for (int i = par.childCount - 1; i >= 0; i--)
                {
                    SHPoolManager.Get.Recycle(par.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// 初始化地块数据
        /// </summary>
        public void AreaInit()
        {
            // SetData dereferences showData, so this needs a tile that was built at least once.
            showData?.AreaInit();//清空默认物体列表
            Recycle();//回收地块所有数据

            SetData(showData);
        }

        /// <summary>
        /// 回收地块数据
        /// </summary>
        public void Recycle()
        {
            // Base is emptied too, so a rebuild recreates the own-base marker from scratch.
            DataInit(AreaShow);
            DataInit(Selection);
            DataInit(Flag);
            DataInit(Component);
            DataInit(Base);
        }

        /// <summary>
        /// 生成组件
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="catalog"></param>
        /// <param name="id"></param>
        void CreatComponent(Transform parent, Catalog catalog, int id)
        {
            // SetParent keeps the world transform, so the local values are reset to put the model
            // at the container's origin whatever its last parent was.
            var target = BeldeMexManager.Get.GetPrefabs(catalog, id);

            target.transform.SetParent(parent);
            target.transform.localPosition = Vector3.zero;
            target.transform.localRotation = Quaternion.identity;
            target.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 设置地块数据
        /// </summary>
        /// <param name="data"></param>
        public void SetData(ChunkData data)
        {
            showData = data;

            //基础数据
            _sid = data.SID;
            _id = data.ID;
            transform.position = data.Pos;

            //基地
            if (data.IsBase)
            {
                // Base tiles get the selection marker under Base only when the owner is the
                // logged-in account; UpdateBase removes it again.
                CreatComponent(AreaShow, Catalog.Base, 0);//生成基地
                _userid = data.UserID;

                if (_userid == Data.loginData.data.account)//判断是不是自己基地生成选中框
                {
                    CreatComponent(Base, Catalog.Selection, 1);//生成基地
                }

                Flag.gameObject.SetActive(false);
                ShowArea();
            }
            //普通地块
            else if (data.IsNeutral)//判断是否是默认地块
            {
                CreatComponent(AreaShow, Catalog.AreaNeutral, data.CloseID);//生成默认地块
                _userid = "";
                // Neutral tiles have no owner id and no flag.
                Flag.gameObject.SetActive(false);
                ShowArea();
            }
            //种植地块
            else
            {
                CreatComponent(AreaShow, Catalog.AreaLord, data.OpenID);//生成开启后地块
                _userid = data.UserID;

                // Owned tiles show the flag model picked by FlagID and hide the mask.
                Flag.gameObject.SetActive(true);
                CreatComponent(Flag, Catalog.Flag, data.FlagID);//旗帜

                //生成组件
                if (data.ComponentID != null)
                {
                    // Models are created in ComponentID order, so child i of Component is the
                    // model for ComponentID[i]; the bcManager indexes depend on that.
                    foreach (var item in data.ComponentID)
                    {
                        CreatComponent(Component, Catalog.Component, item);//生成组件
                    }
                }
                ShowArea(false);
            }
            // Every tile type gets a hover frame, kept hidden until OnMouseEnter.
            CreatComponent(Selection, Catalog.Selection, data.SelectID);//生成地块选中框
            Selection.gameObject.SetActive(false);

            //判断是否被攻击
            AllAttackers = new List<string>();
            if (data.IsAttack)
            {
                AllAttackers = BeldeMexManager.Get.GetAttackers(ID);
            }

            // Needs AllAttackers set first; it also refreshes the injured marker.
            ChangeState();

            //设置buff
            hasBuff = showData.Buffs != null;

            //判断是否可以显示组件：先判断ID是否是自己的，然后判断BUFF是否开启，如果开启则不显示组件
            //判断组件
            NoShow = false;
            //先判断ID
            if (showData.UserID.Equals(BeldeMexManager.Get.selfID))//如果原始ID是自己的
                NoShow = true;

            if (hasBuff)
            {
                // Rebuilt from the buff list. Each buff maps to the first of its '_'-separated
                // component ids found in ComponentID. Example: CID "12_7" with ComponentID [5, 7]
                // finds no 12, finds 7 at index 1, and maps the buff to 1.
                bcManager = new Dictionary<SHBuff, int>();

                //顺便判断是否显示地块状态
                foreach (var item in showData.Buffs)
                {
                    if (item.BuffState == 0)//如果有0 BUFF 说明 不显示任何组件
                        NoShow = true;

                    if (!string.IsNullOrEmpty(item.CID))
                    {
                        // Each part goes through int.Parse, which throws on a non-numeric part.
                        string[] cids = item.CID.Split('_');

                        for (int i = 0; i < cids.Length; i++)
                        {
                            if (showData.ComponentID?.Contains(int.Parse(cids[i])) == true)
                            {
                                bcManager.Add(item, showData.ComponentID.IndexOf(int.Parse(cids[i])));
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 改变是否被攻击状态
        /// </summary>
        /// <param name="value"></param>
        /// <param name="userID"></param>
        public void AttackState(bool value, string userID)
        {
            // Remove drops only the first match, so a user added twice must be removed twice
            // before the effect can go off.
            if (value)
            {
                AllAttackers.Add(userID);
            }
            else
            {
                AllAttackers.Remove(userID);
            }
            ChangeState();
        }

        private void ChangeState()
        {
            if (AllAttackers != null && AllAttackers.Count > 0)
            {
                attackedObj.SetActive(true);
            }
            else
            {
                attackedObj.SetActive(false);
            }

            // The injured marker shows on non-base tiles whenever current HP differs from max HP;
            // base tiles leave it unchanged.
            if (!showData.IsBase)//判断不是基地就是受伤
            {
                showInjured.SetActive(showData.PresentHP != showData.HP);
            }
        }

        public void SetPresentHP(int hp)
        {
            showData.PresentHP = hp;
            if (!showData.IsBase)//判断不是基地就是受伤
            {
                showInjured.SetActive(showData.PresentHP != showData.HP);
            }
        }

        /// <summary>
        /// Only stores max HP; the injured marker catches up on the next SetPresentHP or
        /// ChangeState.
        /// </summary>
        public void SetHP(int hp)
        {
            showData.HP = hp;
        }

        /// <summary>
        /// 鼠标移动到地块上事件
        /// </summary>
        private void OnMouseEnter()
        {
            // A pointer over UI blocks hover, so the frame does not show through panels.
            if (Tools.IsTouchUI()) return;

            if (!IsStop)
            {
                Selection.gameObject.SetActive(true);//显示选中框
            }
        }

        /// <summary>
        /// 鼠标点击地块事件
        /// </summary>
        private void OnMouseUp()
        {
            if (Tools.IsTouchUI()) return;

            if (!IsStop)
            {
                // Clicking an owned or base tile that is not in the current view asks the manager
                // to show that owner's tiles.
                if (!showData.IsNeutral && !IsShow)
                {
                    BeldeMexManager.Get.ShowPlayerArea(showData.UserID);//展示所有相关的区域
                }

                Selection.gameObject.SetActive(false);//隐藏选中框
                // In bag use mode the click targets a prop instead of selecting the tile. Base
                // tiles are refused with a tip and the use is cancelled. Other tiles go to the
                // second-style or normal callback, and selection is skipped.
                if (SHBagManager.Get.IsUse)//如果是使用状态
                {
                    if (showData.IsBase)
                    {
                        SHBagManager.Get.OnCancelUse();

                        UnityUISingleton<SHTipManager>.Instance.Show();
                        UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "不可以选择系统用地");
                        UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, UnityUISingleton<SHTipManager>.Instance.Close, true, UnityUISingleton<SHTipManager>.Instance.Close);
                        return;
                    }

                    if (SHBagManager.Get.Isuse2)
                    {
                        SHBagManager.Get.UseProp2Back(showData);
                    }
                    else
                    {
                        SHBagManager.Get.UsePropBack(showData);
                    }
                    return;
                }

                // Outside use mode, the tile's id goes to the manager as the selection.
                BeldeMexManager.Get.SelectArea(_id);
            }
        }

        /// <summary>
        /// 鼠标移出地块事件
        /// </summary>
        private void OnMouseExit()
        {
            Selection.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (hasBuff)//判断自身是否有buff
            {
                //buff计时
                timeSc += Time.deltaTime;
                // Ticks once the gathered time reaches a second; OverTime -1 means the buff never
                // expires. Example: OverTime 2 becomes 1 at the first tick and 0 at the second,
                // which removes the buff.
                if (timeSc >= 1f)
                {
                    for (int i = 0; i < showData.Buffs.Count; i++)
                    {
                        if (showData.Buffs[i].OverTime != -1)
                        {
                            showData.Buffs[i].OverTime--;
                            if (showData.Buffs[i].OverTime <= 0)
                            {
                                RemoveBuff(showData.Buffs[i].ID);
                                if (hasBuff == false) break;
                                // RemoveBuff shrinks Buffs, so the same index is visited again for
                                // the next buff; when the last buff goes, hasBuff turns false and
                                // the loop ends.
                                i--;
                            }
                        }
                    }
                    // Reset to zero rather than reduced by one second, so the next tick counts
                    // from this frame.
                    timeSc = 0f;
                }
            }
        }

        public void ShowTarget(bool b = true)
        {
            // Skipped for own or state-0 tiles and for tiles at 1 HP or less; in that case the
            // frame keeps its state, even when b is false.
            if (!NoShow && showData.PresentHP > 1)//显示目标框
            {
                showTarget.SetActive(b);//被攻击
            }
        }

        /// <summary>
        /// 删除buff
        /// </summary>
        /// <param name="buffID"></param>
        public void RemoveBuff(string buffID)
        {
            if (hasBuff)
            {
                SHBuff item = showData.Buffs.Where(obj => obj.ID == buffID).FirstOrDefault();

                if (item != null)
                {
                    // Removing by stored index shifts later components down, so the other buffs'
                    // stored indexes above it move down with them.
                    if (bcManager.ContainsKey(item))
                    {
                        //删除模型
                        SHPoolManager.Get.Recycle(Component.GetChild(bcManager[item]).gameObject);
                        //删除bcManager中的组件ID
                        showData.ComponentID.RemoveAt(bcManager[item]);
                        // Example: stored indexes A 1 and B 3; removing A's component at index 1
                        // moves B to 2.
                        foreach (var other in bcManager.Keys.ToList()) if (bcManager[other] > bcManager[item]) bcManager[other]--;
                    }
                    else
                    {
                        Debug.Log("不存在的buff");
                    }

                    showData.Buffs.Remove(item);

                    // An empty list turns hasBuff off, which stops Update ticking.
                    if (showData.Buffs.Count == 0)
                    {
                        hasBuff = false;
                    }
                }
                else
                {
                    Debug.Log("item is null");
                }
            }
        }

        /// <summary>
        /// 获取buff身上的属性
        /// </summary>
        /// <param name="buffID"></param>
        /// <returns></returns>
        public string GetBuff(string buffID)
        {
            // Returns the id and remaining seconds joined by '&', for example "A1&30"; returns
            // null when the tile has no buffs or no buff has that id.
            if (hasBuff)
            {
                foreach (var item in showData.Buffs)
                {
                    Debug.Log("buff: " + item.ID);
                }
                SHBuff buff = showData.Buffs.Where(obj => obj.ID == buffID).FirstOrDefault();
                if (buff != null)
                {
                    return buff.ID + "&" + buff.OverTime;
                }
            }

            return null;
        }

        /// <summary>
        /// 添加buff
        /// </summary>
        /// <param name="buff"></param>
        public void AddBuff(string buff)
        {
            if (string.IsNullOrEmpty(buff)) return;

            SHBuff newBuff = new SHBuff(buff);

            // Buffs are unique by ID; a second add with an existing ID is ignored.
            if (hasBuff)
            {
                if (showData.Buffs.Any(obj => obj.ID == newBuff.ID))
                    return;//buff已经添加
            }
            else
            {
                // The tile's component ids stay: the buff's component is appended after them, as
                // its object is after theirs.
                bcManager = new Dictionary<SHBuff, int>();
                showData.Buffs = new List<SHBuff>();
                if (showData.ComponentID == null) showData.ComponentID = new List<int>();
            }

            showData.Buffs.Add(newBuff);

            hasBuff = true;

            // A state-0 buff turns NoShow on; nothing here turns it back off.
            if (newBuff.BuffState == 0)
                NoShow = true;

            //添加组件
            if (!string.IsNullOrEmpty(newBuff.CID))
            {
                var cids = newBuff.CID.Split('_');
                // A component id already on the tile is shared, not duplicated, and the buff maps
                // to its existing index; only the first of the buff's ids is stored in bcManager.
                for (int i = 0; i < cids.Length; i++)
                {
                    int id = int.Parse(cids[i]);

                    if (!showData.ComponentID.Contains(id))//是否已经有这个组件
                    {
                        showData.ComponentID.Add(id);
                        CreatComponent(Component, Catalog.Component, id);//生成组件
                    }

                    //存储数据
                    if (!bcManager.ContainsKey(newBuff))
                        bcManager.Add(newBuff, showData.ComponentID.IndexOf(id));
                }
            }
        }

        /// <summary>
        /// 回收所有buff
        /// </summary>
        public void RecycleBuff()
        {
            // Only the component ids leave ComponentID, with the same index shift as RemoveBuff;
            // the component objects are not recycled here, and hasBuff keeps its value.
            if (hasBuff)
            {
                foreach (var item in showData.Buffs)
                {
                    if (bcManager.ContainsKey(item))
                    {
                        //删除bcManager中的组件ID
                        showData.ComponentID.RemoveAt(bcManager[item]);
                        foreach (var other in bcManager.Keys.ToList()) if (bcManager[other] > bcManager[item]) bcManager[other]--;
                    }
                    else
                    {
                        Debug.Log("不存在的buff");
                    }
                }

                showData.Buffs.Clear();
            }
        }

        public void UpdateBase()
        {
            // Recycles the markers under Base and clears the owner id on the shared data, leaving
            // the base model in place.
            DataInit(Base);
            showData.UserID = "";
        }
    }
}
