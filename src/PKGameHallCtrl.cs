/*
 * Runs the game hall on top of Photon. It connects to a fixed server, or reuses an existing
 * connection, joins a lobby, and creates or joins rooms. Once in a room it loads the scene for the
 * current game type. SetRoomProperties fills the shared roomOptions from login data, the chosen
 * books and per-game JSON properties. CreateRoom then checks the gathered questions in QueList or
 * words and creates the room, or queues creation in JoinRoomAction until OnJoinedLobby fires. The
 * isJoinRoom/JoinRoomAction and isJoinLobby/JoinLobbyAction pairs carry deferred work across the
 * asynchronous lobby join.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

using System.Collections;
using DevionGames.UIWidgets;
using UnityEngine.SceneManagement;
using BeldeMex;
using TMPro;
using AILayer.AiEngine;

/// <summary>
/// Photon callbacks arrive through the MonoBehaviourPunCallbacks overrides below, so this component
/// only reacts while it is enabled in the scene.
/// </summary>
public class PKGameHallCtrl : MonoBehaviourPunCallbacks
{
    //大厅广播房间的信息用到的key
    public static string TYPE_KEY = "TYPE";
    public static string ROOM_HOSTER_ACCOUNT_KEY = "ACCOUNT";
    public static string ROOM_HOSTER_USERNAME_KEY = "USERNAME";
    /// <summary>
    /// The player list is stored as one string, "" when the room is created; it is only initialised
    /// in this class.
    /// </summary>
    public static string ROOM_PLAYEIDS = "PLAYEIDS";
    public static string ROOM_STATUS = "ROOM_STATUS";
    public static string ROOM_STARTTIME = "ROOM_STARTTIME";
    public static string ROOM_ENDTIME = "ROOM_ENDTIME";
    public static string ROOM_ID = "ROOM_ID";

    /// <summary>
    /// Assigned in Start, so it stays null until the first instance starts, and a later instance
    /// overwrites it.
    /// </summary>
    static PKGameHallCtrl hall;
    public static PKGameHallCtrl Hall
    {
        get
        {
            return hall;
        }
        set
        {
            hall = value;
        }
    }

    /// <summary>
    /// Starts at 2 but is overwritten from createRoomCtrl each time room options are built.
    /// </summary>
    byte maxPlayersPerRoom = 2;
    /// <summary>
    /// Copied into PhotonNetwork.GameVersion only after ConnectUsingSettings accepts the request.
    /// </summary>
    string gameVersion = "1";


    public DialogBox dialogBox;

    public GameObject selectGamePanelObj;//选择游戏
    public PKGameCreatRoomCtrl createRoomCtrl;//创建房间面板
    public PKGameJoinRoomCtrl joinRoomCtrl;//加入房间面板

    /// <summary>
    /// 麦克风
    /// </summary>
    public DialogBox micDialogueBox;
    public MicphoneCheckCtrl micphoneCheckCtrl;

    /// <summary>
    /// 提示
    /// </summary>
    public DialogBox tipDialogBox;

    public PkInitServerCtrl pkServerCtrl;
  
    public List<PKGameGameTypeItem> pKHall_GameItems;//所有游戏的按钮
    /// <summary>
    /// Grid cell size as authored, kept as the base for the 1.5x enlargement in EnableCrateOrJoin.
    /// </summary>
    private Vector2 gameItempIconSize_default;
    private void Start()
    {
        // Read before Connect, because Connect can call EnableCrateOrJoin straight away, and that
        // must scale from the unscaled size; pKHall_GameItems needs at least one element whose
        // parent has a GridLayoutGroup.
        gameItempIconSize_default = pKHall_GameItems[0].transform.parent.GetComponent<GridLayoutGroup>().cellSize;

        Hall = this;

        // Connect is skipped only while a connection attempt started by this component is still
        // pending; in that case the local player's custom properties are cleared instead.
        if (!isConnecting)
        {
            Connect();
        }
        else
        {
            PhotonNetwork.LocalPlayer.CustomProperties.Clear();
        }
    }
    int wordCount = 100;
    /// <summary>
    /// Placeholder list that GetBookWords replaces with the shuffled distinct words of the selected
    /// books.
    /// </summary>
    List<string> words = new List<string>() { "apple", "pear", "red", "green", "yellow", "blue", "white", "black" };
    /// <summary>
    /// Trade War questions as "&lt;RecordType number&gt;_&lt;text&gt;" strings; SetTradeWarQue
    /// clears it and the three Get* builders append to it.
    /// </summary>
    List<string> QueList = new List<string>();
    private void Update()
    {
        PKUpdate.IsStick();
    }

    //加入大厅的文字
    public Text lobbyText;
    //私聊小红点
    public TextMeshProUGUI newTradeWarText;
    //进入游戏等待进度条
    public GameObject waitingObj;

    /// <summary>
    /// Every disconnect, including the one requested by OnBackButtonClicked, sends the user back to
    /// the PKMain scene.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
        Debug.Log($"<color=red>OnDisconnected: </color>"+ cause.ToString());

        Debug.Log(cause);
        SceneManager.LoadScene("PKMain");
    }
    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();

        // Marks the game items connected, then joins the lobby named "AIPK"; isConnecting is
        // cleared so a later Start no longer treats the connection as pending.
        if(PhotonNetwork.IsConnected)
        {
            Debug.Log("连接成功，进入大厅");
            Debug.Log("当前所有人数：" + PhotonNetwork.CountOfPlayers);
            EnableCrateOrJoin();
            PhotonNetwork.JoinLobby(new TypedLobby("AIPK", LobbyType.Default));
            isConnecting = false;
        }

    }
    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
        Debug.Log("<color=green>创建房间成功</color>    ");
    }
    private Photon.Realtime.RoomOptions roomOptions;
    /// <summary>
    /// Deferred work runs here, after the asynchronous lobby join: a create queued by CreateRoom
    /// takes precedence over the panel switch queued by OnJoingRoomButtonClicked; neither flag is
    /// reset in this method.
    /// </summary>
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        Debug.Log("<color=green>加入大厅成功</color>");
        lobbyText.text = "所在大厅：" + PhotonNetwork.CurrentLobby.Name;
        lobbyText.gameObject.SetActive(false);
        // Requests a room list for the default lobby with no SQL filter.
        PhotonNetwork.GetCustomRoomList(TypedLobby.Default, null);

        if (isJoinRoom && !PhotonNetwork.InRoom)
        {
            JoinRoomAction?.Invoke();
        }
        else
        {
            if (isJoinLobby)
            {
                JoinLobbyAction?.Invoke();
            }
        }
    }
    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        base.OnCreateRoomFailed(returnCode, message);
        Debug.Log("<color=red>创建房间失败：" + returnCode + "  " + message + "</color>");
    }
    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();

        Debug.Log("<color=green>玩家属性：</color>" + PhotonNetwork.LocalPlayer.CustomProperties.ToStringFull());
        // BeldeMex rooms load their own scene and set the flag first, so that scene can read it
        // on load; every other game type goes through the match scene.
        if (PKManager.Instance.currentGameType == "BeldeMex")
        {
            Data.IsInBeldeMex = true;
            PhotonNetwork.LoadLevel("BeldeMex");
            return;
        }
        // Every game type other than BeldeMex goes to the shared match scene.
        PhotonNetwork.LoadLevel("PK_Match");
    }
    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        base.OnJoinRoomFailed(returnCode, message);
        Debug.Log("<color=red>加入房间失败：" + returnCode + "  " + message + "</color>    "+ PhotonNetwork.IsConnected + "    " + PhotonNetwork.InLobby + "    " + PhotonNetwork.InRoom);

        // The waiting indicator is hidden for every failure code; only the already-a-member code
        // also shows a dialog and rejoins a lobby.
        waitingObj.SetActive(false);
        // 32746 已经是这个房间的成员了
        if (returnCode == 0x7fea)
        {
            tipDialogBox.Show("提示", "该账号已经加入游戏，不可重复加入", (i) =>
            {
                tipDialogBox.Close();
            }, "确定");

            //加入大厅
            if(PhotonNetwork.IsConnected && !PhotonNetwork.InLobby)
            {
                // JoinLobby without arguments targets the default lobby, not the "AIPK" lobby
                // joined after connecting.
                PhotonNetwork.JoinLobby();
            }
        }
    }
    /// <summary>
    /// 收听房间列表式，会自动调用1、创建房间前，需要判断房间名是否重复NotContainsKey
    /// </summary>
    /// <param name="roomList"></param>
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        base.OnRoomListUpdate(roomList);

        foreach (var item in roomList)
        {
            Debug.Log(item.Name);
        }
        // The received list is logged name by name and then passed unchanged to joinRoomCtrl.
        joinRoomCtrl.InitRooms(roomList);
    }
    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        // Any property change on a listed room redraws the join panel.
        joinRoomCtrl.RefreshRooms();
    }
    /// <summary>
    /// True from a successful ConnectUsingSettings call until OnConnectedToMaster.
    /// </summary>
    private bool isConnecting;
    /// <summary>
    /// Set with JoinRoomAction by CreateRoom when it is called outside a lobby.
    /// </summary>
    private bool isJoinRoom;
    private Action JoinRoomAction;
    /// <summary>
    /// Set with JoinLobbyAction by OnJoingRoomButtonClicked when it is called outside a lobby.
    /// </summary>
    bool isJoinLobby;
    private Action JoinLobbyAction;
    void Connect()
    {
        // The account becomes the Photon user id before either branch, so rooms created with
        // PublishUserId expose it to the other players.
        PhotonNetwork.NetworkingClient.UserId = Data.loginData.data.account;
        Debug.Log("是否连接成功：" + PhotonNetwork.IsConnected);
        // With a live connection, no reconnect happens: the client rejoins the current lobby, or
        // only updates the lobby label if it is already in one.
        if (PhotonNetwork.IsConnected)
        {
            EnableCrateOrJoin();
            Debug.Log("进入大厅: " + PhotonNetwork.InLobby);
            if (!PhotonNetwork.InLobby)
            {
                PhotonNetwork.JoinLobby(PhotonNetwork.CurrentLobby);
                
            }
            else
            {
                lobbyText.text = "所在大厅：" + PhotonNetwork.CurrentLobby.Name;
                lobbyText.gameObject.SetActive(false);
            }
        }
        else
        {
            AppSettings settings = new AppSettings();
            settings.FixedRegion = "CN";
            settings.Server = "203.0.113.10";
            settings.Port = 5055;
            settings.EnableLobbyStatistics = true;
            // With the name server disabled, the client connects straight to the given server and
            // port, with the region fixed in the settings.
            settings.UseNameServer = false;
            bool b = PhotonNetwork.ConnectUsingSettings(settings);
            if (b)
            {
                isConnecting = true;
                PhotonNetwork.GameVersion = gameVersion;
            }
        }
    }

    /// <summary>
    /// 获取选择的课本的所有单词
    /// </summary>
    /// <returns></returns>
    public void GetBookWords()
    {
        // Collects every distinct word over all books and units in first-seen order, e.g. units
        // ["a","b"] and ["b","c"] give ["a","b","c"]. The field is replaced with
        // Tools.GetRandomList of that list only at the end.
        List<BookWordData> bwds = PKManager.Instance.GetBookWordDatas();
        // This local list shadows the field until the final assignment.
        List<string> words = new List<string>();

        foreach (var item in bwds)
        {
            foreach (var w in item.units)
            {
                foreach (var e in w.words)
                {
                    if(!words.Contains(e))
                    {
                        words.Add(e);
                    }
                }
            }
        }
        this.words = Tools.GetRandomList(words);
        Debug.Log("单词数：" + this.words.Count);
    }

    ///
    /// 设置玩家基本属性
    private bool SetPlayerBaseProperties()
    {
        Debug.Log("设置属性");
        // Status, group and score start at fixed values, and IS_CHANGEGROUP starts false; the
        // returned bool is Photon's answer to SetCustomProperties.
        ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable {

            { Constants.PLAYER_ACCOUNT, Data.loginData.data.account},
            { Constants.PLAYER_USERNAME, Data.loginData.data.username},
            { Constants.PLAYER_AVATAR,  Data.loginData.data.avatar},//头像
            { Constants.PLAYER_STATUS, 3},
            { Constants.PLAYER_GROUP, -1 },
            { Constants.PLAYER_SCORE, 0 },
            { Constants.PLAYER_IS_CHANGEGROUP, false},
        };

        
        //锁定昵称：昵称-账号
        PhotonNetwork.LocalPlayer.NickName = Data.loginData.data.username + "-" + Data.loginData.data.account ;

        return PhotonNetwork.LocalPlayer.SetCustomProperties(customProperties);
    }
    //设置房间基本属性
    private void SetRoomBaseProperties()
    {
        // Cast to byte, so a player count above 255 would wrap.
        maxPlayersPerRoom = (byte)createRoomCtrl.GetPlayerNum();
        // A new RoomOptions replaces any earlier one, so every create starts from these base keys
        // alone.
        roomOptions = new Photon.Realtime.RoomOptions();
        roomOptions.PublishUserId = true;
        //设置最大玩家数
        roomOptions.MaxPlayers = maxPlayersPerRoom;

        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable()
        {
            {TYPE_KEY, PKManager.Instance.currentGameType},
            //游戏唯一ID
            {ROOM_ID, Tools.UserMd5(PKManager.Instance.currentGameType + Data.loginData.data.account + Tools.GetTimeStamp(true))},
            //房主账号
            {ROOM_HOSTER_ACCOUNT_KEY, Data.loginData.data.account},
            //房主名称
            {ROOM_HOSTER_USERNAME_KEY, Data.loginData.data.username},

            //房间中的玩家ID列表[player1Account,player1Name,player2Account,player2Name,.....]
            {ROOM_PLAYEIDS, "" },
            //游戏状态，0表不可以匹配，1可以匹配
            {ROOM_STATUS, (int)GameManager.RoomStatus.CREATING},
            //游戏开始时间
            {ROOM_STARTTIME, 0 },
            //游戏结束事件
            {ROOM_ENDTIME, 0 },

            {Constants.GAME_CONSTANTS, ""},
            {Constants.GAME_BOOKS, PKManager.Instance.GetBookNames() },
            {Constants.GAME_ISSTART, false},
            {Constants.GAME_ISEND, false},
        };
    }

    //通过合并字典设置房间其他属性
    private void SetRoomOtherProperties(ExitGames.Client.Photon.Hashtable hashtable)
    {
        // Merges into roomOptions, which SetRoomBaseProperties must have built first. After the
        // ContainsKey step the key exists, so the assignment replaces an existing value or fills
        // the new one.
        foreach (DictionaryEntry de in hashtable)
        {
            if (!roomOptions.CustomRoomProperties.ContainsKey(de.Key))
            {
                roomOptions.CustomRoomProperties.Add(de.Key, null);
            }
            roomOptions.CustomRoomProperties[de.Key] = de.Value;
        }
    }
    /// <summary>
    /// 设置玩家属性
    /// </summary>
    /// <returns></returns>
    private bool SetPlayerOtherProperties(ExitGames.Client.Photon.Hashtable hashtable)
    {
        return PhotonNetwork.LocalPlayer.SetCustomProperties(hashtable);
    }

    /// <summary>
    /// 将需要在大厅版广播的属性加上
    /// </summary>
    private void SetCustomRoomPropertiesForLobby()
    {
        // Every custom room key is published to the lobby, so this must run after all setters; a
        // key added later would be kept in the room but hidden from the lobby list.
        List<string> lobbyString = new List<string>();

        foreach (DictionaryEntry kp in roomOptions.CustomRoomProperties)
        {
            lobbyString.Add(kp.Key.ToString());
        }
        roomOptions.CustomRoomPropertiesForLobby = lobbyString.ToArray();
    }
    //***************************设置游戏属性***************************
    /// <summary>
    /// 设置PK游戏属性
    /// </summary>
    private void SetGameProperties()
    {
        // The switch matches exact game-type strings; any other type, BeldeMex included, gets no
        // question data here.
        switch (PKManager.Instance.currentGameType)
        {
            case "PK Car":
                SetRacingGameProperties();
                break;
            case "Trade War":
                SetTradeWarQue();
                break;
            case "Missile Defense":
                SetMDQue();
                break;
            default:
                break;
        }
    }

    //看图说话获取单词
    void GetWordData()
    {
        List<BookWordData> bwds = PKManager.Instance.GetBookWordDatas();
        foreach (var item in bwds)
        {
            foreach (BookWordData.UnitWordStruct u in item.units)
            {

                foreach (string s in u.words)
                {
                    // Entries are deduplicated by their full prefixed string, so the same word
                    // from two units is stored once.
                    if(!QueList.Contains(((int)RecordType.WORD) + "_" + s))
                    {
                        QueList.Add(((int)RecordType.WORD) + "_" + s);
                    }          
                }
            }
        }
    }

    string DisSen(string str)
    {
        // Removes every literal backslash-p pair and then trims, e.g. " Hi there\p " becomes "Hi
        // there".
        return str.Replace("\\p", "" ).Trim();
    }
    /// <summary>
    /// 获取对话题目
    /// </summary>
    void GetDialog()
    {
        List<BookWordData> bwds = PKManager.Instance.GetBookWordDatas();
        foreach (var item in bwds)
        {
            foreach (BookWordData.UnitWordStruct u in item.units)
            {

                foreach (string s in u.dialogueids)
                {
                    // Every line of every dialogue is added trimmed, under the same SENTENCE
                    // prefix that paragraphs use.
                    var d = Data.FindDialogue(s);
                    foreach (Lines l in d.lines)
                    {
                        if(!QueList.Contains(((int)RecordType.SENTENCE) + "_" + l.line.Trim()))
                        {
                            QueList.Add(((int)RecordType.SENTENCE) + "_" + l.line.Trim());
                        }
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取文章题目
    /// </summary>
    void GetParagraph()
    {
        List<BookWordData> bwds = PKManager.Instance.GetBookWordDatas();
        foreach (var item in bwds)
        {
            foreach (BookWordData.UnitWordStruct u in item.units)
            {

                foreach (string s in u.paragraphids)
                {
                    ParagraphData.ParagraphObj p = Data.FindParagraphData(s);
                    foreach (string l in p.sentences)
                    {
                        // Paragraph sentences share the SENTENCE prefix with dialogue lines, so
                        // identical text from both sources collapses into one entry.
                        string q = ((int)RecordType.SENTENCE) + "_" + DisSen(l);
                       
                        if(!QueList.Contains(q))
                        {
                            QueList.Add(q);
                        }
                    }
                }
            }
        }
    }

    private void SetTradeWarQue()
    {
        // Clearing first keeps questions from an earlier create out of this room; the order of
        // entries is dialogue, then paragraph, then word.
        QueList.Clear();

        if(PKManager.Instance.IsHave_Dialogue)
        {
            GetDialog();
        }

        if (PKManager.Instance.IsHave_Paragraph)
        {
            GetParagraph();
        }

        if(PKManager.Instance.IsHave_Word)
        {
            GetWordData();
        }

        if(QueList.Count > 0)
        {
            // Entries are joined with "|", e.g. entries X, Y and Z give "X|Y|Z"; with no entries,
            // GAME_CONSTANTS keeps its empty value.
            string result = QueList[0];
            for (int i = 1; i < QueList.Count; i++)
            {
                result += "|" + QueList[i];
            }

            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable
            {
                { Constants.GAME_CONSTANTS, result},
            };

            SetRoomOtherProperties(hashtable);
        }
        
    }

    private bool IsEnableCreatRoom()
    {
        // Only the count of gathered questions decides; the flags merely choose which message
        // names the missing content.
        if(QueList.Count <= 0)
        {
            // Both dialogue and paragraph selected gives the combined message, paragraph alone
            // gives the paragraph message, and every other combination falls to the third message.
            if(PKManager.Instance.IsHave_Dialogue && PKManager.Instance.IsHave_Paragraph)
            {
                dialogBox.Show("提示", "当前选择的课本中没有【文章】和【对话】，请重新选择", (i) =>
                {
                    dialogBox.Close();
                }, "确定");
            }
            else
            if (PKManager.Instance.IsHave_Paragraph)
            {
                dialogBox.Show("提示", "当前选择的课本中没有【文章】，请重新选择", (i) =>
                {
                    dialogBox.Close();
                }, "确定");
            }
            else
            {
                dialogBox.Show("提示", "当前选择的课本中没有【对话】，请重新选择", (i) =>
                {
                    dialogBox.Close();
                }, "确定");
            }

            return false;
        }
        return true;
    }
    private void SetMDQue()
    {
        // Clearing first means the count check below sees an empty list if GetBookWords ever
        // leaves the field unset.
        words.Clear();
        GetBookWords();
        // With no words, GAME_CONSTANTS keeps the empty string set in SetRoomBaseProperties, and
        // CreateRoom then stops with its hint.
        if (words.Count <= 0) return;
        string result = words[0];
        for (int i = 1; i < words.Count; i++)
        {
            result += "|" + words[i];
        }

        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable
        {
            { Constants.GAME_CONSTANTS, result},
        };
        SetRoomOtherProperties(hashtable);
    }

    //赛车游戏属性
    private void SetRacingGameProperties()
    {
        // Same word string as the missile game; only the builder called by SetGameProperties
        // differs.
        GetBookWords();
        if (words.Count <= 0) return;
        string result = words[0];
        for (int i = 1; i < words.Count; i++)
        {
            result += "|" + words[i];
        }

        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable
        {
            { Constants.GAME_CONSTANTS, result},
        };
        SetRoomOtherProperties(hashtable);

    }

    public void SetPlayerProperties()
    {
        //设置玩家基本属性
        if (SetPlayerBaseProperties())
        {
            Debug.Log("+++++++++++++++++++++++++++玩家基本属性设置成功");
        }
        //设置玩家其他属性
        GetPropertiesFromJson_Player(PKManager.Instance.currentGameType);
    }
    //***************************设置其他属性***************************

    public void SetRoomProperties()
    {
        //设置房间基本属性
        SetRoomBaseProperties();
        //设置房间其他属性
        GetPropertiesFromJson_Room(PKManager.Instance.currentGameType);
        //设置游戏属性
        SetGameProperties();
        //将需要在大厅版广播的属性加上
        SetCustomRoomPropertiesForLobby();

    }

    /// <summary>
    /// Hashtable.Add throws on a key that appears twice in the list.
    /// </summary>
    ExitGames.Client.Photon.Hashtable ListToHashtable(List<PKGamePropertiesData.Property> list)
    {
        ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();

        foreach (var item in list)
        {
            hashtable.Add(item.key, item.value);
        }

        return hashtable;
    }
    //通过字符串设置房间玩家属性
    private void GetPropertiesFromJson_Player(string gameid)
    {
        PKGamePropertiesData.PKGameProperties propetiesData = null;
        // A game type missing from Data.propertiesData only logs, so the player keeps just the
        // base properties.
        if (Data.propertiesData.GetGameProperties(gameid, out propetiesData))
        {
            if (propetiesData.player_properties != null && propetiesData.player_properties.Count>0)
            {
                if (SetPlayerOtherProperties(ListToHashtable(propetiesData.player_properties)))
                {
                    Debug.Log("--------------------玩家其他属性设置成功");
                }
            }
        }
        else
        {
            Debug.Log("【" + gameid + "】<color=red>该游戏属性没有添加到json中</color>");
        }
    }
    //通过字符串设置房间属性
    private void GetPropertiesFromJson_Room(string gameid)
    {
        PKGamePropertiesData.PKGameProperties propetiesData = null;
        // A missing game type only logs, leaving the room with base properties and any question
        // data added later.
        if (Data.propertiesData.GetGameProperties(gameid, out propetiesData))
        {
            if (propetiesData.room_properties != null && propetiesData.room_properties.Count > 0)
            {
                SetRoomOtherProperties(ListToHashtable(propetiesData.room_properties));
            }
        }
        else
        {
            Debug.Log("【" + gameid + "】<color=red>该游戏属性没有添加到json中</color>");
        }
    }


    /// <summary>
    /// **************创建房间
    /// </summary>
    public void CreateRoom()
    {
        //玩家属性、房间属性设置
        SetRoomProperties();
        // Properties are written before the checks below, so an aborted create still leaves the
        // new roomOptions and player properties in place.
        SetPlayerProperties();

        // Trade War checks QueList; the other types check words, which SetGameProperties refreshed
        // for PK Car and Missile Defense.
        if(PKManager.Instance.currentGameType == "Trade War")
        {
            if(!IsEnableCreatRoom())
            {
                return;
            }
        }
        else if (words.Count <= 0)//赛车和导弹：所选课本中没有单词
        {
            dialogBox.Show("提示", "当前选择的课本中没有【单词】，请重新选择", (i) =>
            {
                dialogBox.Close();
            }, "确定");
            return;
        }

        Debug.Log("准备创建房间：" + PhotonNetwork.CurrentLobby.Name + "   "+ PKManager.Instance.IsHave_Dialogue + "  "+ PKManager.Instance.IsHave_Paragraph + "  " + PKManager.Instance.IsHave_Word);
        if (PhotonNetwork.InLobby)
        {
            if (!PhotonNetwork.InRoom)
            {
                // Room names append the account and a timestamp to the chosen name, so two hosts
                // can pick the same display name.
                PhotonNetwork.CreateRoom(createRoomCtrl.GetRoomName() + "_" + Data.loginData.data.account + Tools.GetTimeStamp(true), roomOptions, PhotonNetwork.CurrentLobby);
            }
            else
            {
                Debug.Log("已经在房间中");
            }
        }
        else
        {
            Debug.Log("当前不在大厅");
            // Outside a lobby, the create is stored and carried out by OnJoinedLobby once the join
            // completes, using the roomOptions built above.
            isJoinRoom = true;
            JoinRoomAction = () =>
            {
                PhotonNetwork.CreateRoom(createRoomCtrl.GetRoomName() + "_" + Data.loginData.data.account + Tools.GetTimeStamp(true), roomOptions, PhotonNetwork.CurrentLobby);
            };
            if (!PhotonNetwork.JoinLobby(PhotonNetwork.CurrentLobby))
            {
                Debug.Log("加入大厅失败: "+ PhotonNetwork.IsConnected + "    " + (PhotonNetwork.Server == ServerConnection.MasterServer));
            }
        }
    }

    public void EnableCrateOrJoin()
    {
        // Returns early on an empty list, which would otherwise fail at index 0 below.
        if (pKHall_GameItems.Count<=0)
        {
            return;
        }

        int activeCount = 0;
        foreach (var item in pKHall_GameItems)
        {
            // Each item is told about the connection first, so the count below reflects the
            // visibility each item sets for itself.
            item.OnConnected();

            if(item.gameObject.activeSelf)
            {
                activeCount++;
            }
        }

        // Only exactly one visible game enlarges the grid, e.g. a 200x200 default cell becomes
        // 300x300 and is centred; the grid of the first item's parent is assumed to hold them all.
        if(activeCount ==1)
        {
            //放大游戏图片
            GridLayoutGroup gridLayout = pKHall_GameItems[0].transform.parent.GetComponent<GridLayoutGroup>();
            gridLayout.cellSize = this.gameItempIconSize_default * 1.5f;
            gridLayout.childAlignment = TextAnchor.MiddleCenter;
        }

    }
    /// <summary>
    /// *************返回按钮
    /// </summary>
    public void OnBackButtonClicked()
    {
        // The scene change happens later, in OnDisconnected.
        PhotonNetwork.Disconnect();
    }

    //加入房间按钮
    public void OnJoingRoomButtonClicked()
    {
        // Inside a lobby the panels are left unchanged and only the queued panel switch is
        // dropped.
        if (PhotonNetwork.InLobby)
        {
            JoinLobbyAction = null;
        }
        else
        {
            Debug.Log("当前不在大厅");
            // Dropping JoinRoomAction cancels a create queued earlier by CreateRoom; the
            // null-conditional call in OnJoinedLobby then does nothing.
            JoinRoomAction = null;
            selectGamePanelObj.gameObject.SetActive(true);
            createRoomCtrl.gameObject.SetActive(false);
            joinRoomCtrl.gameObject.SetActive(false);

            isJoinLobby = true;
            JoinLobbyAction = () =>
            {
                selectGamePanelObj.gameObject.SetActive(false);
                createRoomCtrl.gameObject.SetActive(false);
                joinRoomCtrl.gameObject.SetActive(true);
            };
            // This lobby is named by the user's school, not the "AIPK" lobby joined after
            // connecting.
            PhotonNetwork.JoinLobby(new TypedLobby(Data.loginData.data.school, LobbyType.Default));
        }

    }

    //进入游戏大厅
    public void OnEnterGameLobby()
    {

        // Data.IsAiLayer gates entry before any microphone or network step.
        if(!Data.IsAiLayer)
        {
            tipDialogBox.Show("提示", "未开通相关课程卡，或课程已到期");
            return;
        }

        string gameType = PKManager.Instance.currentGameType;
        switch (gameType)
        {
            // PK Car is the only type that skips the microphone check.
            case "PK Car":
                break;
            default:
                //检查有没有麦克风
                if (!UseMicrophone.Instance.IsAvailable())
                {
                    micDialogueBox.Show("麦克风", "检测到麦克风不可用，请检查麦克风设备是否可以正常使用。", "确定");
                    Debug.Log("没有麦克风，不准进入【" + PKManager.Instance.currentGameType + "】");
                    return;
                }
                break;
        }

        // The join panel opens only if Photon accepts the lobby join request.
        if (PhotonNetwork.JoinLobby(PhotonNetwork.CurrentLobby))
        {
            joinRoomCtrl.gameObject.SetActive(true);
            Debug.Log("-------------OnEnterGameLobby-------------" + PhotonNetwork.CurrentLobby.Name);
        }
        else
        {
            Debug.Log("加入大厅失败: " + PhotonNetwork.IsConnected + "    " + (PhotonNetwork.Server == ServerConnection.MasterServer));
        }

    }

    public void OnQuitButtonClicked()
    {
        // Unlike the back button, this leaves the Photon connection open while the scene changes.
        SceneManager.LoadScene("PKMain");
    }

    //麦克风检查
    public void OnMicphoneCheck()
    {
        micphoneCheckCtrl.Show("麦克风测试");
    }

    //进入新私聊
    public void OnEnterNewTradeWar()
    {
        // Data.IsSubject gates this entry; outside a lobby the method does nothing further.
        if(!Data.IsSubject)
        {
            tipDialogBox.Show("提示", "未开通相关课程卡，或课程已到期", (i) =>
            {
                tipDialogBox.Close();
            }, "确定");
            return;
        }

        if(PhotonNetwork.InLobby)
        {
            //保存数据库
            waitingObj.SetActive(true);
            // Two requests run in sequence: the user status is saved first, and only when both
            // result and isAble are true is the world list fetched. The waiting indicator is
            // hidden on every exit path.
            StartCoroutine(WebTools.SaveUserStatus(Data.loginData.data.account, Data.loginData.data.avatar, Data.loginData.data.username, (result, isAble) =>
            {
                if (result && isAble)
                {
                    //刷新世界列表
                    StartCoroutine(WebTools.GetWorldList((b, data) =>
                    {
                        if (b)
                        {
                            Debug.Log("初始化世界列表");
                            waitingObj.SetActive(false);
                            // The server panel is initialised with the fetched data before it is
                            // shown.
                            pkServerCtrl.Init(data);
                            pkServerCtrl.gameObject.SetActive(true);
                        }
                        else
                        {
                            waitingObj.SetActive(false);

                            tipDialogBox.Show("提示", "进入游戏失败，请重试", (i) =>
                            {
                                tipDialogBox.Close();
                            }, "确定");
                        }
                    }));
                }
                else
                {
                    waitingObj.SetActive(false);

                    tipDialogBox.Show("提示", "进入游戏失败，请重试", (i) =>
                    {
                        tipDialogBox.Close();
                    }, "确定");
                }
            }));
        }
    }

    /// <summary>
    /// 进入太空城
    /// </summary>
    /// <param name="worldID"></param>
    /// <param name="worldUrl"></param>
    public void EnterBeldeMex(int worldID, string worldUrl)
    {
        waitingObj.SetActive(true);
        ExitGames.Client.Photon.Hashtable playerProperty = new ExitGames.Client.Photon.Hashtable {
            { Constants.PLAYER_ACCOUNT, Data.loginData.data.account},
            { Constants.PLAYER_USERNAME, Data.loginData.data.username},
            { Constants.PLAYER_AVATAR, Data.loginData.data.avatar },
        };


        // Switches the serialization protocol to GpBinaryV16 before the join request that follows.
        PhotonNetwork.NetworkingClient.SerializationProtocol = ExitGames.Client.Photon.SerializationProtocol.GpBinaryV16;
        PhotonNetwork.LocalPlayer.NickName = Data.loginData.data.username + "-" + Data.loginData.data.account;
        PhotonNetwork.LocalPlayer.CustomProperties.Clear();
        // The properties are set directly on the local player rather than through
        // SetCustomProperties, ahead of the join.
        PhotonNetwork.LocalPlayer.CustomProperties = playerProperty;


        RoomOptions opt = new RoomOptions();
        // In Photon, a MaxPlayers of 0 means no player limit for this world room.
        opt.MaxPlayers = 0;
        opt.PublishUserId = true;

        // JoinOrCreateRoom lets the first arrival create "BeldeMex-" plus the world ID and
        // everyone later join that same room.
        PhotonNetwork.JoinOrCreateRoom("BeldeMex-" + worldID, opt, PhotonNetwork.CurrentLobby);
       
    }
}
