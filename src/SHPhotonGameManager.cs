/*
 * Relays land-territory events between players in a Photon room, using RPCs on this object's
 * photonView. Two structures are kept: observerPlayers maps the accounts watching this client to
 * their actor numbers, and playersInView lists the accounts this client watches. ChangeView
 * recomputes the watched set from BeldeMexManager.Get.GetPlayer() and sends observe or unobserve
 * RPCs for the difference; receivers update their observerPlayers. Attack, HP, buff, ownership and
 * teleport changes then go either to each observer or to RpcTarget.All, and receiving RPCs apply
 * them to the areas held by BeldeMexManager. Every method assumes a joined room and a filled
 * Data.loginData.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 空间家园的游戏管理器
/// 该脚本挂在一个场景空物体身上，空物体名称为【PhotonManager】
/// 游戏场景中的继承自MonoBehaviourPunCallbacks类的脚本都可继承重写一些类中方法，用于网络游戏的管理
/// </summary>
public class SHPhotonGameManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Set in Awake and null before that, so other scripts must not read Instance earlier.
    /// </summary>
    private static SHPhotonGameManager instance;
    public static SHPhotonGameManager Instance { get { return instance; } }

    /// <summary>
    /// 自己观察的玩家ID列表（确保每个玩家只对另一个人观察一次）
    /// </summary>
    private Dictionary<string, int> observerPlayers = new Dictionary<string, int>();
    /// <summary>
    /// 自己被观察的玩家ID列表
    /// </summary>
    private List<string> playersInView = new List<string>();

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // CurrentRoom is read directly here, which throws if the scene starts without a joined
        // room.
        Debug.Log($"当前房间人数：{PhotonNetwork.CurrentRoom.PlayerCount}");
    }

    void Update()
    {
    }

    /// <summary>
    /// 找到指定玩家
    /// </summary>
    /// <param name="account">玩家账号</param>
    /// <returns></returns>
    Player FindPlayer(string account)
    {
        Player player = null;
        foreach (var item in PhotonNetwork.CurrentRoom.Players)
        {
            // A player matches by Photon UserId or by the account stored under
            // Constants.PLAYER_ACCOUNT in custom properties. The first match wins, and null means
            // the account is not in the room.
            if (item.Value.UserId == account || item.Value.CustomProperties[Constants.PLAYER_ACCOUNT].ToString() == account)
            {
                player = item.Value;
                break;
            }
        }
        return player;
    }

    /// <summary>
    /// 获取所有玩家
    /// </summary>
    /// <returns></returns>
    public List<Player> AllPlayers()
    {
        // Returns a new list, so callers can change it without touching the room's player
        // dictionary.
        return new List<Player>(PhotonNetwork.CurrentRoom.Players.Values);
    }

    /// <summary>
    /// 玩家是否在线
    /// </summary>
    /// <param name="account">账号</param>
    /// <returns></returns>
    public bool IsUserOnLine(string account)
    {
        var player = FindPlayer(account);
        return player != null;
    }

    //===========================================观察者==================================================================================
    /// <summary>
    /// 开关视图时，发送消息给其他玩家，让其他玩家及时更新自己观察对象
    /// </summary>
    public void ChangeView()
    {
        Debug.Log("给观察者发送消息");

        // One call covers both directions: it sends observe requests to newly relevant owners and
        // unobserve notices to owners that dropped out.
        SendUnobserverMsg();
    }

    /// <summary>
    /// 向领地主人发送已被观察的消息
    /// </summary>
    private void SendUnobserverMsg()
    {
        List<string> ownerPlayers = BeldeMex.BeldeMexManager.Get.GetPlayer();
        List<string> commonPlayers = new List<string>();//共同玩家
        List<string> notObservePlayers = new List<string>();//不在观察的人
        List<string> needObservePlayers = new List<string>();//需要观察的人

        // ===============================================================
        if (playersInView.Count != 0)
        {
            // Example: watching {A, B} while the owners are {B, C} gives common {B}, stop-watching
            // {A} and start-watching {C}. playersInView then becomes {B, C}.
            commonPlayers = new List<string>(playersInView.Intersect(ownerPlayers));
            notObservePlayers = new List<string>(playersInView.Except(ownerPlayers).Distinct());
            needObservePlayers = new List<string>(ownerPlayers.Except(playersInView).Distinct());

            playersInView.Clear();

            //为playersInView赋值
            playersInView.AddRange(commonPlayers);
            playersInView.AddRange(needObservePlayers);
        }
        else
        {
            foreach (var id in ownerPlayers)
                playersInView.Add(id);
            // When nothing was watched before, every owner is new, so all of them get observe
            // requests and no unobserve notices are sent.
            needObservePlayers = ownerPlayers;
        }

        foreach (var id in needObservePlayers)
        {
            // Empty IDs and the local account are skipped, so this client never registers itself
            // as an observer. Owners not in the room are skipped when FindPlayer returns null.
            if (!string.IsNullOrEmpty(id) && Data.loginData.data.account != id)
            {
                Player player = FindPlayer(id);
                if (player != null)
                {
                    Debug.Log("给玩家【ID：" + id + "】说：我【要】观察你");
                    // The local actor number is sent with the account so the receiver can later
                    // reach this client through CurrentRoom.GetPlayer.
                    base.photonView.RPC("ObserverByOtherUser", player, PhotonNetwork.LocalPlayer.ActorNumber, Data.loginData.data.account);//让玩家加入观察列表
                }
            }
        }

        // 计算出不再观察的玩家然后逐一发送消息在未被观察列表里删除此玩家对应数据
        foreach (var id in notObservePlayers)
        {
            if (!string.IsNullOrEmpty(id) && Data.loginData.data.account != id)
            {
                Player player = FindPlayer(id);
                if (player != null)
                {
                    Debug.Log("给玩家【ID：" + id + "】说：我【不】观察你");
                    base.photonView.RPC("UnobserverByOtherUser", player, Data.loginData.data.account);//让玩家移除观察列表
                }
            }
        }
    }

    /// <summary>
    /// 观察某个用户
    /// </summary>
    /// <param name="actorNum">玩家的编号ID</param>
    /// <param name="observerUserID">观察者ID</param>
    [PunRPC]
    private void ObserverByOtherUser(int actorNum, string observerUserID)
    {
        // Keyed by account, so a repeated request from the same observer only refreshes the stored
        // actor number instead of adding a duplicate.
        if (!observerPlayers.ContainsKey(observerUserID))
        {
            observerPlayers.Add(observerUserID, actorNum);
        }
        observerPlayers[observerUserID] = actorNum;

        Debug.Log("玩家【ID：" + observerUserID + "】在观察我");

        //===========新加入者处理问题============
        if (!string.IsNullOrEmpty(UnityUISingleton<QuestionManager>.Instance.ChunkID))
        {
            // If QuestionManager holds a non-empty ChunkID, an attack is under way, so the start
            // notice is resent to every observer, including the one just added.
            SendMyAttackAction(UnityUISingleton<QuestionManager>.Instance.ChunkID, true);
        }
    }

    /// <summary>
    /// 取消观察某个用户
    /// </summary>
    /// <param name="observerUserID">观察者ID</param>
    [PunRPC]
    private void UnobserverByOtherUser(string observerUserID)
    {
        if (observerPlayers.ContainsKey(observerUserID))
        {
            observerPlayers.Remove(observerUserID);
        }
        Debug.Log("玩家【ID：" + observerUserID + "】不在观察我");
    }

    //=====================================================================================================
    /// <summary>
    /// 发送攻击消息（向所有观察我的玩家发送攻击情况）
    /// </summary>
    public void SendMyAttackAction(string chunkID, bool isStart)
    {
        // Observers are reached here by their stored actor number. The HP, buff and teleport
        // broadcasts look them up by account instead.
        foreach (var item in observerPlayers)
        {
            Player player = PhotonNetwork.CurrentRoom.GetPlayer(item.Value);
            if (player != null)
            {
                Debug.Log($"给观察者【ID：{item}】说：我{(isStart ? "要开始" : "结束")}占领土地【ID：{chunkID}】了");
                //参数：自己账户，土地ID，是否开始攻击
                base.photonView.RPC("ChunkAttackStateChange", player, Data.loginData.data.account, chunkID, isStart);
            }
        }
    }

    /// <summary>
    /// 观察者收到玩家的攻击开关
    /// </summary>
    /// <param name="playerAccount"></param>
    /// <param name="chunkID"></param>
    /// <param name="isStart"></param>
    [PunRPC]
    private void ChunkAttackStateChange(string playerAccount, string chunkID, bool isStart)
    {
        Debug.Log($"玩家【ID: {playerAccount}】{(isStart ? "开始" : "停止")}攻击板块【ID: {chunkID}】");

        BeldeMex.BeldeMexManager.Get.AttackArea(chunkID, playerAccount, isStart);
    }

    //=====================================================================================================

    /// <summary>
    /// 向所有玩家发送领地所有者的ID（我占领土地，我告诉所有人）
    /// </summary>
    public void SendChunkOwner(string chunkID)
    {
        // Sent to RpcTarget.All, so the sender also runs ChunkOwnerChange and updates its own map.
        base.photonView.RPC("ChunkOwnerChange", RpcTarget.All, Data.loginData.data.account, chunkID);
    }

    /// <summary>
    /// 【所有玩家】 收到领地的所有者
    /// </summary>
    /// <param name="ownerAccount"></param>
    /// <param name="chunkID"></param>
    [PunRPC]
    private void ChunkOwnerChange(string ownerAccount, string chunkID)
    {
        // Only clients that have this chunk loaded apply the new owner; for everyone else the
        // message does nothing.
        if (BeldeMex.BeldeMexManager.Get.GetArea(chunkID) != null)
        {
            Debug.Log("板块【ID: " + chunkID + "】拥有者：" + ownerAccount);
            BeldeMex.BeldeMexManager.Get.AcquireArea(chunkID, ownerAccount);

            //如果没有改玩家，则将改玩家加入观察列表
            if (!playersInView.Contains(ownerAccount))
            {
                // An owner not yet watched is added and asked to register this client as an
                // observer, so their later updates reach it.
                playersInView.Add(ownerAccount);

                Player player = FindPlayer(ownerAccount);
                if (player != null)
                {
                    Debug.Log("给玩家【ID：" + ownerAccount + "】说：我【要】观察你");
                    base.photonView.RPC("ObserverByOtherUser", player, PhotonNetwork.LocalPlayer.ActorNumber, Data.loginData.data.account);//让玩家加入观察列表
                }
            }
        }
    }

    /// <summary>
    /// 通知上一个领地主人消息，让他扣除相应领地
    /// </summary>
    public void SendMsgToAreaOwner(string chunid, string ownerAccount)
    {
        // Only the previous owner is notified. If they are not in the room, nothing is sent and
        // the case is only logged.
        Player player = FindPlayer(ownerAccount);
        if (player != null)
        {
            Debug.Log("向板块【ID: " + chunid + "】拥有者：" + ownerAccount + "说：我占领了你的板块");
            base.photonView.RPC("MyChunkChangeOwner", player, chunid, Data.loginData.data.account);
        }
        else
        {
            Debug.Log($"玩家【{ownerAccount}】不在线");
        }
    }

    /// <summary>
    /// 【被占领者】  收到通知，让自己的领地属性从自己这里摘除
    /// </summary>
    /// <param name="chunkid"></param>
    /// <param name="newAccount"></param>
    [PunRPC]
    private void MyChunkChangeOwner(string chunkid, string newAccount)
    {
        Debug.Log("土地【" + chunkid + "】被玩家【" + newAccount + "】占领");
        // The area is removed locally first. The notice below appears only while the new owner is
        // still in the room, because their display name comes from their custom properties.
        BeldeMex.BeldeMexManager.Get.LossArea(chunkid, newAccount);
        //===========================
        Player player = FindPlayer(newAccount);
        if (player != null)
        {
            //提示玩家（只有被占领者才会收到信息）
            string tips = "你被" + player.CustomProperties[Constants.PLAYER_USERNAME].ToString() + "收购了1块土地，快去看看吧";
            // The timestamp is the local short date and short time joined by a space. This call
            // passes true where chat messages pass false.
            UnityUISingleton<BeldeMex.SHSystemMessage>.Instance.AddMsg(tips, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), true);
            UnityUISingleton<UIContentManager>.Instance.SetMsgRedPointState(true);
        }
    }

    //=====================================================================================================
    /// <summary>
    /// 向所有观察者发送更改chunck的的buff信息
    /// </summary>
    public void SendChangeChunkBuff(string chunkIDs)
    {
        foreach (var item in observerPlayers)
        {
            // Observers are matched by account through FindPlayer, and those who have left the
            // room are skipped.
            Player player = FindPlayer(item.Key);
            if (player != null)
            {
                Debug.Log($"给观察者【ID：{item}】说：我的土地【ID：{chunkIDs}】更新了buff状态");
                base.photonView.RPC("ChangeChunkBuff", player, Data.loginData.data.account, chunkIDs);
            }
        }
    }

    [PunRPC]
    public void ChangeChunkBuff(string accountScource, string chunkIDs)
    {
        // The string holds several records joined by '#'. Each piece goes to the ChunkData
        // constructor and is applied through UpdateArea.
        string[] ids = chunkIDs.Split('#');
        for (int i = 0; i < ids.Length; i++)
        {
            BeldeMex.ChunkData cd = new BeldeMex.ChunkData(ids[i]);//依次解析表
            BeldeMex.BeldeMexManager.Get.UpdateArea(cd);
        }
    }
    //=====================================================================================================
    public void SendRemoveChunkBuff(string shchunkid, string buffid)
    {
        // Sent to everyone, including the sender. Clients without that chunk skip it because of
        // the null-conditional call in RemoveChunkBuff.
        base.photonView.RPC("RemoveChunkBuff", RpcTarget.All, shchunkid, buffid);
    }

    [PunRPC]
    public void RemoveChunkBuff(string shchunkid, string buffid)
    {
        BeldeMex.BeldeMexManager.Get.GetArea(shchunkid)?.RemoveBuff(buffid);
    }
    //=====================================================================================================
    public void SendRemoveBuff(string buffid)
    {
        base.photonView.RPC("RemoveBuff", RpcTarget.All, Data.loginData.data.account, buffid);
    }

    /// <summary>
    /// 【所有玩家】  收到通知，移除玩家的buff
    /// </summary>
    /// <param name="account"></param>
    /// <param name="buffid"></param>
    [PunRPC]
    public void RemoveBuff(string account, string buffid)
    {
        // Applied only to the local account or to accounts this client watches; RPCs about any
        // other account are ignored.
        if (playersInView.Contains(account) || Data.loginData.data.account == account)
        {
            List<BeldeMex.SHChunk> shclist = BeldeMex.BeldeMexManager.Get.GetAllChunk(account);
            foreach (BeldeMex.SHChunk shc in shclist)
            {
                shc.RemoveBuff(buffid);
            }
        }
    }

    //=====================================================================================================
    /// <summary>
    /// 向所有玩家发送给土地添加buff的消息
    /// </summary>
    /// <param name="chunkID"></param>
    /// <param name="buffinfo"></param>
    public void SendAddBuff(string chunkID, string buffinfo)
    {
        base.photonView.RPC("AddBuff", RpcTarget.All, Data.loginData.data.account, chunkID, buffinfo);
    }

    [PunRPC]
    public void AddBuff(string account, string chunkID, string buffinfo)
    {
        // Unlike RemoveBuff, any client that has the chunk applies the buff, whether or not it
        // watches the sending account.
        BeldeMex.SHChunk shc = BeldeMex.BeldeMexManager.Get.GetArea(chunkID);
        if (shc != null)
        {
            Debug.Log("玩家【" + account + "】给土地【" + chunkID + "】添加了buff【" + buffinfo + "】");
            shc.AddBuff(buffinfo);
        }
    }

    //=====================================================================================================
    /// <summary>
    /// 发送攻击情况消息
    /// </summary>
    public void SendChunkHP(string chunkid, int blood)
    {
        foreach (var item in observerPlayers)
        {
            Player player = FindPlayer(item.Key);
            if (player != null)
            {
                Debug.Log($"给观察者【ID：{item}】说：土地【ID：{chunkid}】更新了血量");
                base.photonView.RPC("ChangeChunkHP", player, Data.loginData.data.account, chunkid, blood);
            }
        }
    }

    [PunRPC]
    public void ChangeChunkHP(string accountSource, string chunkid, int blood)
    {
        // The HP is always stored. The chunk dialogue is refreshed only when it is open on this
        // same chunk.
        BeldeMex.BeldeMexManager.Get.SetAreaPresentHP(chunkid, blood);

        if (BeldeMex.ChunkClickDialogue.Instance.IsShow() && BeldeMex.ChunkClickDialogue.Instance.ChunkID == chunkid)
        {
            BeldeMex.ChunkClickDialogue.Instance.ChangeChunkInfo();
        }
    }

    /// <summary>
    /// 发送自己传送的定位消息
    /// </summary>
    public void SendMyTransmissionStatus(string chunkid)
    {
        // The observer keys are copied, so the loop runs over a snapshot that stays fixed even if
        // observerPlayers changes while sending.
        List<string> lastObseverPlayers = new List<string>();
        lastObseverPlayers.AddRange(new List<string>(observerPlayers.Keys));
        foreach (var item in lastObseverPlayers)
        {
            Player player = FindPlayer(item);
            if (player != null)
            {
                Debug.Log("给观察者【ID：" + item + "】说：我传送到了其他地方");
                // Observers get Transmission, which resets all of this player's areas, before
                // TransmissionRefresh goes to every client with the destination chunk.
                base.photonView.RPC("Transmission", player, Data.loginData.data.account, chunkid);
            }
        }
        base.photonView.RPC("TransmissionRefresh", RpcTarget.All, Data.loginData.data.account, chunkid);
    }

    /// <summary>
    /// 【所有玩家】  传送刷新viewid
    /// </summary>
    /// <param name="playAccount"></param>
    /// <param name="chunkid"></param>
    [PunRPC]
    public void TransmissionRefresh(string playAccount, string chunkid)
    {
        // Clients that have the destination chunk record the mover as its owner and ask the mover
        // to register them as observers.
        if (BeldeMex.BeldeMexManager.Get.GetChunk(chunkid) != null)
        {
            BeldeMex.BeldeMexManager.Get.AcquireArea(chunkid, playAccount);

            Player player = FindPlayer(playAccount);
            if (player != null)
            {
                Debug.Log("给玩家【ID：" + playAccount + "】说：我【要】观察你");
                BeldeMex.BeldeMexManager.Get.AcquireArea(chunkid, playAccount);
                base.photonView.RPC("ObserverByOtherUser", player, PhotonNetwork.LocalPlayer.ActorNumber, Data.loginData.data.account);//让玩家加入观察列表
            }
        }
    }

    /// <summary>
    /// 【观察者】  收到通知，重置该玩家的所有领地
    /// </summary>
    /// <param name="playAccount"></param>
    /// <param name="chunkid"></param>
    [PunRPC]
    public void Transmission(string playAccount, string chunkid)
    {
        Debug.Log("玩家【" + playAccount + "】传送到了其他地方");
        List<BeldeMex.SHChunk> shclist = BeldeMex.BeldeMexManager.Get.GetAllChunk(playAccount);
        if (shclist != null)
        {
            Debug.Log("shchunk count: " + shclist.Count);
            for (int i = 0; i < shclist.Count; i++)
            {
                // AreaInit runs on every area the account holds. A null list means there is
                // nothing to reset.
                shclist[i].AreaInit();
            }
        }
    }

    /// <summary>
    /// 发送留言
    /// </summary>
    /// <param name="playAccount"></param>
    /// <param name="message"></param>
    public void SendDialogue(string playAccount, string message)
    {
        // Free text goes only to the named player. If they are offline nothing is sent, and unlike
        // the preset overload no cooldown starts.
        Player player = FindPlayer(playAccount);
        if (player != null)
        {
            Debug.Log($"给玩家【ID：{playAccount}】说：{message}");
            base.photonView.RPC("SendDialogueMessage", player, Data.loginData.data.account, message);
        }
    }

    public void SendDialogue(string playAccount, int diaIndex)
    {
        Player player = FindPlayer(playAccount);
        if (player != null)
        {
            Debug.Log($"给玩家【ID：{playAccount}】说：{Constants.BeldeMexDiaList[diaIndex]}");
            // Only the index is sent, as text, and the receiver turns it back into a line from
            // Constants.BeldeMexDiaList, so both ends need the same list.
            base.photonView.RPC("SendDialogueMessage", player, Data.loginData.data.account, diaIndex.ToString());
        }

        // The send cooldown starts even when the target is offline and nothing was sent.
        UnityUISingleton<UIContentManager>.Instance.StartSendMsgCD();
    }

    [PunRPC]
    public void SendDialogueMessage(string fromPlayerAccount, string message)
    {
        string _msg = message;
        int _msgIndex;
        // Any message that parses as an in-range index becomes the preset line, so "2" becomes
        // BeldeMexDiaList[2]. This also applies to typed text that is such a number; "-1" or a
        // number out of range is shown as typed.
        if (int.TryParse(message, out _msgIndex) && _msgIndex >= 0 && _msgIndex < Constants.BeldeMexDiaList.Count)
        {
            _msg = Constants.BeldeMexDiaList[_msgIndex];
        }
        Debug.Log("玩家【ID：" + fromPlayerAccount + "】对我说：" + _msg);

        //在对话气泡中显示
        Player _curPlayer = this.FindPlayer(fromPlayerAccount);
        // The prefix is the sender's PLAYER_USERNAME property, or the raw account if the sender is
        // no longer in the room.
        string _msgContent = (_curPlayer != null ? _curPlayer.CustomProperties[Constants.PLAYER_USERNAME] : fromPlayerAccount) + "：" + _msg;

        UnityUISingleton<PlayerDiaMessageManager>.Instance.ReceivedMessage(fromPlayerAccount, _msgContent);
        //在右下角系统消息面板中显示
        UnityUISingleton<BeldeMex.SHSystemMessage>.Instance.AddMsg(_msgContent, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), false);
        UnityUISingleton<UIContentManager>.Instance.SetMsgRedPointState(true);
    }

    //==============================游戏房间连接状况======================================
    public void LeftGameRoom()
    {
        // Observers are told the current attack has stopped before logout begins.
        if (!string.IsNullOrEmpty(UnityUISingleton<QuestionManager>.Instance.ChunkID))
        {
            SendMyAttackAction(UnityUISingleton<QuestionManager>.Instance.ChunkID, false);
        }

        StartCoroutine(WebTools.LoginOut((bool result, string info) =>
        {
            if (result == true)
            {
                // The room is left only after the server logout succeeds. On failure, the tip's ok
                // button calls LeftGameRoom again to retry.
                PhotonNetwork.LeaveRoom();
            }
            else
            {
                Debug.Log("离开失败：" + info);
                UnityUISingleton<SHTipManager>.Instance.Show();
                UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "离开游戏失败，请重试");
                UnityUISingleton<SHTipManager>.Instance.SetTipButtons(true, () => { UnityUISingleton<SHTipManager>.Instance.Close(); }, true, LeftGameRoom);
            }
        }));
    }

    /// <summary>
    /// 返回web端状态码是否允许继续执行
    /// </summary>
    /// <param name="pCode"></param>
    public void WebCodeJudge(int pCode)
    {
        // Only 500 and 300 show a tip, and any other code returns with no UI. For 500 both buttons
        // just close the tip; for 300 the ok button leaves the room through LeftGameRoom.
        if (pCode == 500)
        {
            UnityUISingleton<SHTipManager>.Instance.Show();
            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "频繁访问不允许使用");
            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, () => { UnityUISingleton<SHTipManager>.Instance.Close(); }, true, () => { UnityUISingleton<SHTipManager>.Instance.Close(); });
        }
        else if (pCode == 300)
        {
            UnityUISingleton<SHTipManager>.Instance.Show();
            UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "登录过期，请重新登录");
            UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, () => { UnityUISingleton<SHTipManager>.Instance.Close(); }, true, LeftGameRoom);
        }
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);

        Debug.Log("new palyer: " + newPlayer.NickName + "    " + newPlayer.UserId);
        // A player who joins and is already in playersInView is sent the observe request again, so
        // this client goes back into their observer list.
        if (playersInView.Contains(newPlayer.CustomProperties[Constants.PLAYER_ACCOUNT].ToString()))
        {
            Debug.Log("userid: " + newPlayer.CustomProperties[Constants.PLAYER_ACCOUNT].ToString());
            base.photonView.RPC("ObserverByOtherUser", newPlayer, PhotonNetwork.LocalPlayer.ActorNumber, Data.loginData.data.account);//让玩家加入观察列表
        }
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();

        // Data.IsInBeldeMex is cleared only once the room has actually been left, not when
        // LeftGameRoom starts.
        Data.IsInBeldeMex = false;//表示离开空间家园场景了

        Debug.Log("离开房间：onleftroom");
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();

        Debug.Log("beldemex-------- onconnectedtomaster");

        // Reaching the master server, which follows leaving a room, loads the PKHall scene.
        SceneManager.LoadScene("PKHall");
    }
}
