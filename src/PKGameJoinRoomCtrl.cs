/*
 * Keeps a local cache of Photon lobby rooms and rebuilds the room list UI for one game type at a
 * time. InitRooms merges an incoming update into the cache: it replaces rooms by name, adds new
 * ones and drops removed ones. It then destroys every row, regroups the cache by each room's TYPE
 * custom property, and clones roomPrefab for each room whose type matches
 * PKManager.Instance.currentGameType. RefreshRooms redraws from the cache without a new update.
 * Each row reads the host name, status and start/end flags from the room's custom properties, and
 * clicking a joinable row calls PhotonNetwork.JoinRoom.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;

public class PKGameJoinRoomCtrl : MonoBehaviour
{
    public Transform roomPrefab;
    /// <summary>
    /// Cached room list. On the first InitRooms call it becomes the very list passed in, and later
    /// updates are merged into it by name.
    /// </summary>
    private List<RoomInfo> rooms;
    /// <summary>
    /// Row GameObjects kept per game type, so DeleteAllRoomObjs can destroy them before each
    /// redraw.
    /// </summary>
    private Dictionary<string, List<GameObject>> typeRoomObjs = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Cached rooms grouped by their TYPE property. SortByType rebuilds it, and it stays null until
    /// a typed room is seen or InitRoomsByType creates it.
    /// </summary>
    private Dictionary<string, List<RoomInfo>> roomListType;
    public Text GameName;

    private void OnEnable()
    {
        // The title stays hidden until InitRooms has set its text for the current type.
        GameName.gameObject.SetActive(false);
    }
    
    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// 初始化房间列表
    /// </summary>
    /// <param name="roomList">服务器返回的房间列表</param>
    public void InitRooms(List<RoomInfo> roomList)
    {
        // Only the first call adopts roomList as the cache. Later calls keep the existing list and
        // merge the update into it through OnRoomChange.
        if (rooms == null)
        {
            rooms = roomList;
        }

        Debug.Log("大厅房间总数：" + roomList.Count);

        //房间事件处理
        OnRoomChange(roomList);

        //删除界面上所有的房间
        DeleteAllRoomObjs();

        //对房间列表进行去重和分类
        SortByType();

        //根据当前游戏类型，来初始化对应的房间列表
        InitRoomsByType(PKManager.Instance.currentGameType);

        // Sets the title for the three known types. Any other type leaves GameName's text
        // unchanged, but the title is still shown below.
        switch (PKManager.Instance.currentGameType)
        {
            case "PK Car":
                GameName.text = "单词卡丁车";
                if (typeRoomObjs.ContainsKey("PK Car"))
                {
                    Debug.Log("单词卡丁车房间总数：" + typeRoomObjs["PK Car"].Count);
                }

                break;

            case "Trade War":
                GameName.text = "贸易大亨";
                if (typeRoomObjs.ContainsKey("Trade War"))
                {
                    Debug.Log("单词卡丁车房间总数：" + typeRoomObjs["Trade War"].Count);
                }

                break;

            case "Missile Defense":
                GameName.text = "导弹保卫战";
                if (typeRoomObjs.ContainsKey("Missile Defense"))
                {
                    Debug.Log("单词卡丁车房间总数：" + typeRoomObjs["Missile Defense"].Count);
                }

                break;
        }
        GameName.gameObject.SetActive(true);
    }

    // 刷新房间列表
    public void RefreshRooms()
    {
        // With nothing cached, including before the first InitRooms call, the rows already drawn
        // are left in place.
        if (rooms == null || rooms.Count == 0)
        {
            return;
        }

        //删除界面上所有的房间
        DeleteAllRoomObjs();

        //对房间列表进行去重和分类
        SortByType();

        //根据当前游戏类型，来初始化对应的房间列表
        InitRoomsByType(PKManager.Instance.currentGameType);
    }

    /// <summary>
    /// Destroys every row but keeps the per-type keys and lists, only emptying them, so
    /// InitRoomsByType can append to them again.
    /// </summary>
    void DeleteAllRoomObjs()
    {
        if (typeRoomObjs == null)
        {
            typeRoomObjs = new Dictionary<string, List<GameObject>>();
        }
        else
        {
            foreach (var roomObj in typeRoomObjs)
            {
                for (int i = 0; i < roomObj.Value.Count; i++)
                {
                    Destroy(roomObj.Value[i]);
                }

                roomObj.Value.Clear();
            }
        }
    }

    //房间事件处理
    void OnRoomChange(List<RoomInfo> roomList)
    {
        // Entries are handled in order. A removed entry drops the cached room with the same name;
        // any other entry either replaces a cached room with that name or is appended.
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].RemovedFromList)
            {
                RemoveRoom(roomList[i]);
                Debug.Log("删除房间");
            }
            else
            {
                if (ChangeRoomProperties(roomList[i]) == false)
                {
                    AddRoom(roomList[i]);
                    Debug.Log("添加房间");
                }
            }
        }
    }

    //新建房间后进入房间存储
    private void AddRoom(RoomInfo room)
    {
        // Only reached when no cached room has the same name, and this check also keeps an equal
        // entry from being added twice.
        if (!rooms.Contains(room))
        {
            rooms.Add(room);
        }
    }

    /// <summary>
    /// Returns true after replacing the first cached room with the same Name. False tells
    /// OnRoomChange to add the room instead.
    /// </summary>
    bool ChangeRoomProperties(RoomInfo roomInfo)
    {
        for (int i = 0; i < rooms.Count; i++)
        {
            // Matching uses the whole name, so only the same room is replaced.
            if (rooms[i].Name.Equals(roomInfo.Name))
            {
                rooms[i] = roomInfo;
                Debug.Log("改变房间属性");
                return true;
            }
        }

        return false;
    }

    //房间人去完之后删除房间
    private void RemoveRoom(RoomInfo room)
    {
        if (rooms.Count > 0)
        {
            RoomInfo roomInfo = null;
            // The scan continues after a match, so if several cached rooms share the name, the
            // last one found is removed. Removal happens after the loop, so the list is not
            // changed while it is being enumerated.
            foreach (RoomInfo roomTemp in rooms)
            {
                if (roomTemp.Name.Equals(room.Name))
                {
                    roomInfo = roomTemp;
                }
            }

            if (roomInfo != null)
            {
                rooms.Remove(roomInfo);
            }
        }
    }

    void SortByType()
    {
        // The old buckets are cleared first, so an emptied cache leaves no rows behind.
        roomListType?.Clear();
        if ((rooms != null) && (rooms.Count > 0))
        {

            foreach (RoomInfo roomInfo in rooms)
            {
                // Rooms flagged RemovedFromList or lacking a TYPE property are skipped, so they
                // never get a row.
                if (roomInfo.RemovedFromList)
                {
                    Debug.Log("房间：" + roomInfo.Name + " 已经被移除");
                    continue;
                }

                if (roomInfo.CustomProperties.ContainsKey("TYPE"))
                {
                    // The TYPE value becomes a string key, so it must match currentGameType's text
                    // exactly, for example "PK Car".
                    string type = roomInfo.CustomProperties["TYPE"].ToString();

                    Debug.Log("----------------------房间：" + roomInfo.Name + "----------------------------" + "游戏类型：" + type);

                    if (roomListType == null)
                    {
                        roomListType = new Dictionary<string, List<RoomInfo>>();
                    }

                    if (roomListType.ContainsKey(type))
                    {
                        roomListType[type].Add(roomInfo);
                    }
                    else
                    {
                        roomListType.Add(type, new List<RoomInfo>() {roomInfo});
                    }
                }
            }
        }
    }

    void InitRoomsByType(string type)
    {
        Debug.Log("type: " + type);

        // A null, empty or whitespace-only type draws no rows.
        if ((type == null) || (type.Trim() == ""))
        {
            return;
        }

        if (roomListType == null)
        {
            roomListType = new Dictionary<string, List<RoomInfo>>();
        }

        if (roomListType.ContainsKey(type))
        {
            foreach (RoomInfo roomInfo in roomListType[type])
            {
                // Row numbers start at 1: the first room in the bucket shows 1 and the third shows
                // 3.
                GameObject singleRoomObj = CreateRoomObj(roomInfo, roomListType[type].IndexOf(roomInfo) + 1);
                // The row list for a type is created the first time a row is made for it.
                if (!typeRoomObjs.ContainsKey(type))
                {
                    typeRoomObjs.Add(type, new List<GameObject>());
                }

                typeRoomObjs[type].Add(singleRoomObj);
            }
        }
    }

    //初始化一个房间
    GameObject CreateRoomObj(RoomInfo roomInfo, int index)
    {
        // The clone is placed under the template's own parent, so rows sit beside the template in
        // the same container.
        Transform roomTF = Instantiate(roomPrefab, roomPrefab.parent);
        roomTF.Find("Data/num").GetComponent<TextMeshProUGUI>().text = index.ToString();
        // Shows the part before the first underscore when there is one: "Alice_1700" shows
        // "Alice", and "Alice" is shown as is.
        roomTF.Find("Data/roomName").GetComponent<TextMeshProUGUI>().text =
            roomInfo.Name.Split('_').Length > 1 ? roomInfo.Name.Split('_')[0] : roomInfo.Name;
        roomTF.Find("Data/masterName").GetComponent<TextMeshProUGUI>().text =
            roomInfo.CustomProperties["USERNAME"].ToString();
        roomTF.Find("Data/PresonNum").GetComponent<TextMeshProUGUI>().text =
            roomInfo.PlayerCount + "/" + roomInfo.MaxPlayers;

        // The status is stored as integer text under the key PKGameHallCtrl.ROOM_STATUS. It is
        // parsed and cast to GameManager.RoomStatus, then drives the green/red markers and the
        // state text.
        GameManager.RoomStatus roomStatus =
            (GameManager.RoomStatus) int.Parse(roomInfo.CustomProperties[PKGameHallCtrl.ROOM_STATUS].ToString());
        //房间是否准备
        roomTF.Find("Data/state/green").gameObject
            .SetActive(roomStatus == GameManager.RoomStatus.CREATE_OK);
        roomTF.Find("Data/state/red").gameObject
            .SetActive(roomStatus == GameManager.RoomStatus.CREATING);
        //游戏状态（初始化中，正在游戏，待开始，游戏结束）
        switch (roomStatus)
        {
            // Status values other than these three leave StateText as it is on the prefab.
            case GameManager.RoomStatus.CREATING:
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = "正在创建...";
                break;
            case GameManager.RoomStatus.CREATE_OK:
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = "等待中";
                break;
            case GameManager.RoomStatus.START_GAME:
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = "游戏中";
                break;
        }

        // For waiting or playing rooms, the start/end flags override the first pass. A full room
        // turns red and reads full before the start, ended once both flags are true, and otherwise
        // in game. A room with space is green only before the start.
        if (roomStatus == GameManager.RoomStatus.CREATE_OK || roomStatus == GameManager.RoomStatus.START_GAME)
        {
            bool isStart = bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISSTART].ToString());
            bool isEnd = bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISEND].ToString());
            if (roomInfo.PlayerCount == roomInfo.MaxPlayers)
            {
                roomTF.Find("Data/state/green").gameObject.SetActive(false);
                roomTF.Find("Data/state/red").gameObject
                    .SetActive(true);
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text =
                    !isStart ? "已满员" : isEnd ? "游戏已经结束" : "游戏中";
            }
            else
            {
                roomTF.Find("Data/state/green").gameObject.SetActive(!isStart);
                roomTF.Find("Data/state/red").gameObject
                    .SetActive(isStart);
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text =
                    isStart ? isEnd ? "游戏已经结束" : "游戏中" : "等待中";
            }
        }

        //是否开始
        if (bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISSTART].ToString()))
        {
            // A started room gets a disabled button and no click listener.
            roomTF.GetComponent<Button>().interactable = false;
        }
        else
        {
            // Clearing first makes sure this row's button has only the listener added below.
            roomTF.GetComponent<Button>().onClick.RemoveAllListeners();
            roomTF.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The closure uses the status and roomInfo captured when the row was built, so it
                // acts on draw-time data until the next redraw. Clicks on a room in any other
                // status do nothing.
                if (roomStatus == GameManager.RoomStatus.CREATE_OK)
                {
                    if (roomInfo.PlayerCount == roomInfo.MaxPlayers)
                    {
                        Debug.Log("该人数已满，不能进入");
                        return;
                    }

                    if (bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISSTART].ToString()))
                    {
                        Debug.Log("游戏已开始，不可进入");
                        return;
                    }

                    Debug.Log("进入房间：" + roomInfo.Name);
                    // The button is disabled before joining so that repeated clicks send no second
                    // join request. Player properties are set before the join call.
                    roomTF.GetComponent<Button>().interactable = false;
                    PKGameHallCtrl.Hall.SetPlayerProperties();
                    PhotonNetwork.JoinRoom(roomInfo.Name);
                }
            });
        }

        // The clone is activated explicitly rather than relying on the template's active state.
        roomTF.gameObject.SetActive(true);
        return roomTF.gameObject;
    }
}
