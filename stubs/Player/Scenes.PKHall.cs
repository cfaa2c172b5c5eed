// The PK hall (PKGameHallCtrl, on Photon): the game tiles, the room list and the create-room panel,
// the homeland's world list (PkInitServerCtrl), the hall's dialogs and the microphone test
// (MicphoneCheckCtrl). The tiles and the panels' buttons call what their listeners in the scene
// would call.
using System.Collections.Generic;
using DevionGames.UIWidgets;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static void PKHall()
        {
            Root("EventSystem", typeof(EventSystem));
            var canvas = Root("Canvas", typeof(Canvas));
            var hallObj = Child(canvas, "Hall", typeof(PKGameHallCtrl));
            var hall = hallObj.GetComponent<PKGameHallCtrl>();

            // One tile per game; each stays unclickable until Photon is connected (OnConnected).
            var grid = Child(Child(hallObj, "selectGamePanelObj"), "Games", typeof(GridLayoutGroup));
            var tiles = new List<PKGameGameTypeItem>();
            foreach (var (name, type) in new[] { ("PKCar", "PK Car"), ("TradeWar", "Trade War"), ("MissileDefense", "Missile Defense"), ("BeldeMex", "BeldeMex") })
            {
                var tile = Child(grid, name, typeof(Button), typeof(PKGameGameTypeItem)).GetComponent<PKGameGameTypeItem>();
                tile.gameType = type;
                tile.GetComponent<Button>().interactable = false;
                tile.GetComponent<Button>().onClick.AddListener(tile.OnClick);
                tiles.Add(tile);
            }
            Set(hall, "pKHall_GameItems", tiles);
            Child(hallObj, "lobbyText", typeof(Text));
            Child(hallObj, "waitingObj").SetActive(false);
            ButtonTo(hallObj, "Btn_Join", hall.OnJoingRoomButtonClicked);
            ButtonTo(hallObj, "Btn_Back", hall.OnBackButtonClicked);
            ButtonTo(hallObj, "Btn_Quit", hall.OnQuitButtonClicked);
            ButtonTo(hallObj, "Btn_Mic", hall.OnMicphoneCheck);

            // The room list: copies of the hidden row template sit beside it.
            var join = Child(hallObj, "joinRoomCtrl", typeof(PKGameJoinRoomCtrl));
            Child(join, "GameName", typeof(Text));
            var row = Child(Child(join, "Rooms"), "roomPrefab", typeof(Button));
            var data = Child(row, "Data");
            foreach (var name in new[] { "num", "roomName", "masterName", "PresonNum", "StateText" }) Child(data, name, typeof(TextMeshProUGUI));
            var state = Child(data, "state");
            Child(state, "green");
            Child(state, "red");
            row.SetActive(false);
            var create = Child(hallObj, "createRoomCtrl", typeof(PKGameCreatRoomCtrl));
            ButtonTo(join, "Btn_Create", () => create.SetActive(true));
            ButtonTo(join, "Btn_Close", () => join.SetActive(false));
            join.SetActive(false);

            Child(create, "roomNameInput", typeof(InputField));
            Child(create, "playerNumDropdown", typeof(Dropdown)).GetComponent<Dropdown>().AddOptions(new List<string> { "2", "3", "4" });
            Child(create, "bookDropdown", typeof(Dropdown));
            ButtonTo(create, "Btn_OK", hall.CreateRoom);
            ButtonTo(create, "Btn_Cancel", () => create.SetActive(false));
            create.SetActive(false);

            // The world list: a row is a Button showing the world's name, with the selected mark (child 1),
            // the badges for allow 0 and 1 (2, 3) and the last-login mark (last).
            var worlds = Child(hallObj, "pkServerCtrl", typeof(PkInitServerCtrl));
            var world = Child(Child(worlds, "Worlds"), "serverObj", typeof(Button), typeof(TextMeshProUGUI));
            Child(world, "Background", typeof(Image));
            foreach (var name in new[] { "Selected", "Closed", "Open", "LastLogin" }) Child(world, name).SetActive(false);
            Child(worlds, "lastEnterTip", typeof(TextMeshProUGUI));
            Child(worlds, "selectEnterTip", typeof(TextMeshProUGUI));
            ButtonTo(worlds, "Btn_Enter", worlds.GetComponent<PkInitServerCtrl>().InitWord);
            ButtonTo(worlds, "Btn_Close", () => worlds.SetActive(false));
            Dialog(worlds, "dialogBox");
            worlds.SetActive(false);

            foreach (var name in new[] { "dialogBox", "tipDialogBox", "micDialogueBox" }) Dialog(hallObj, name);
            var mic = Child(hallObj, "micphoneCheckCtrl", typeof(MicphoneCheckCtrl));
            Child(mic, "title", typeof(Text));
            ButtonTo(mic, "StartButton", mic.GetComponent<MicphoneCheckCtrl>().StartRecord);
            mic.SetActive(false);
        }

        /// <summary>A DevionGames dialog (hidden) with its title and text.</summary>
        static void Dialog(GameObject parent, string name)
        {
            var box = Child(parent, name, typeof(DialogBox));
            Set(box.GetComponent<DialogBox>(), "title", Child(box, "title", typeof(Text)).GetComponent<Text>());
            Set(box.GetComponent<DialogBox>(), "text", Child(box, "text", typeof(Text)).GetComponent<Text>());
            box.SetActive(false);
        }

        static void ButtonTo(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
            => Child(parent, name, typeof(Button)).GetComponent<Button>().onClick.AddListener(onClick);
    }
}
