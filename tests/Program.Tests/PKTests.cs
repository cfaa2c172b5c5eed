/*
 * Covers the PK side of the game: the PKMain menu with its games, history and ranking boards, the
 * Photon hall with its lobby and rooms, and the world picker that leads into the BeldeMex
 * homeland. Tests create a PK user with a card type and seed solo or team scores. Tests that seed
 * scores remove them in finally, so the boards of other tests stay as expected. Rooms of other
 * players are put into PhotonStandIn before the hall is entered, and the tests read Photon's room,
 * lobby and connection state alongside the UI.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The PK menu in PKMain, the PK hall on Photon, its rooms, and the way into the homeland.</summary>
    public class PKTests : GameTest
    {
        const string Board = "Canvas/RankBar";

        [Fact]
        public void MenuListsTheGamesWithMyHistoryAndTheRankingBoards()
        {
            string me = NewPKUser("ENGLISH");
            // One solo and one team result for PK Car, given as score and timestamp. They give the
            // two history rows checked below.
            AddSolo(me, "PK Car", 99, 1765000000);
            AddTeam(me, "PK Car", 95, 1765000100);
            try
            {
                EnterPKMain(me);
                Assert.Equal(new[] { "单词卡丁车", "贸易大亨", "导弹保卫战" }, Rows(Menu + "/Games").Select(g => g.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text));
                Assert.Equal("单词卡丁车", Text(Menu + "/Name_Game"));
                Assert.Equal("每局3分钟", Text(Menu + "/Time_Game"));
                Assert.Equal(2, Rows(Menu + "/HisBar").Length);

                // The rank button opens the team board first.
                Do($"click {Menu}/Btn_Rank");
                Assert.True(Until(() => Active(Board + "/Rank_Team")));
                Assert.Equal("1", Text(Board + "/Rank_Team/MyIx"));   // 95 + 100 beats 170 and 135
                Assert.Equal(3, Rows(Board + "/Rank_Team/List/Viewport/Content").Length);

                // RankInit with Self switches to the solo board and hides the team board.
                Do($"call {Board} RankBar.RankInit Self \"PK Car\"");
                Assert.True(Until(() => Active(Board + "/Rank_Self")));
                Assert.False(Active(Board + "/Rank_Team"));
                Assert.Equal("1", Text(Board + "/Rank_Self/MyIx"));
                Assert.Equal("小红", Text(Board + "/Rank_Self/List/Viewport/Content/Row2/Head/Name"));
                Assert.Equal(3, Rows(Board + "/Rank_Self/List/Viewport/Content").Length);   // one row a player
            }
            finally { RemovePK(me); }
        }

        [Fact]
        public void MyRecordsListEveryResultWithItsPlace()
        {
            string me = NewPKUser("ENGLISH");
            AddSolo(me, "PK Car", 80, 1765000000);
            AddTeam(me, "PK Car", 10, 1765000100);
            AddSolo(me, "Missile Defense", 70, 1765000200);
            try
            {
                EnterPKMain(me);
                Do($"click {Menu}/Btn_Records");
                // The records list is filled after a reply, so the test waits for all three result
                // rows.
                Assert.True(Until(() => Obj("Canvas/PKSelfGradeBar/Obj_Par").transform.childCount == 3));
                var rows = Rows("Canvas/PKSelfGradeBar/Obj_Par");
                // Joins the texts of a row's first four children: position, game, score and place.
                string Row(int i) => string.Join(" ", Enumerable.Range(0, 4).Select(c => rows[i].transform.GetChild(c).GetComponent<UnityEngine.UI.Text>().text));
                Assert.Equal("1 Missile Defense 70 1", Row(0));
                Assert.Equal("2 PK Car 110 3", Row(1));   // the team: 10 + 100, behind 170 and 135
                Assert.Equal("3 PK Car 80 3", Row(2));    // behind 92 and 85
                // Child 4 holds head slots, and only as many are active as the team has members.
                Assert.Equal(2, rows[1].transform.GetChild(4).Cast<Transform>().Count(t => t.gameObject.activeSelf));   // the team's heads
            }
            finally { RemovePK(me); }
        }

        [Fact]
        public void BeginGoesToTheHallWhichConnectsAndBackLeavesToPKMain()
        {
            // EnterHall connects to Photon and joins the AIPK lobby. Back disconnects and loads
            // PKMain again.
            EnterHall(NewPKUser("ENGLISH"));
            Assert.Equal("AIPK", PhotonNetwork.CurrentLobby.Name);
            Do($"click {Hall}/Btn_Back");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "PKMain"));
            Assert.False(PhotonNetwork.IsConnected);
        }

        [Fact]
        public void CreatingARoomLoadsTheMatchWithTheBooksWords()
        {
            string me = NewPKUser("HIGHVIP");
            EnterHall(me);
            Do($"click {Hall}/selectGamePanelObj/Games/PKCar");
            Assert.True(Until(() => Text(Hall + "/joinRoomCtrl/GameName") == "单词卡丁车"));
            Do($"click {Hall}/joinRoomCtrl/Btn_Create");
            Do($"type {Hall}/createRoomCtrl/roomNameInput 快来");
            // playerNumDropdown index 1 gives MaxPlayers 3. The room name starts with the typed
            // name, an underscore and the account.
            Do($"select {Hall}/createRoomCtrl/playerNumDropdown 1");
            Do($"click {Hall}/createRoomCtrl/Btn_OK");

            Assert.True(Reached("PK_Match"));
            var room = PhotonNetwork.CurrentRoom;
            Assert.StartsWith("快来_" + me, room.Name);
            Assert.Equal(3, room.MaxPlayers);
            Assert.Equal("PK Car", room.CustomProperties["TYPE"]);
            Assert.Equal(0, room.CustomProperties["ROOM_STATUS"]);
            // The words come from the chosen book in no fixed order, so they are sorted before the
            // comparison. G_TIME 180 fits the menu's three minutes per round.
            Assert.Equal(new[] { "apple", "book", "cat", "dog", "window" }, ((string)room.CustomProperties[Constants.GAME_CONSTANTS]).Split('|').OrderBy(w => w));
            Assert.Equal("English_PEP_3", room.CustomProperties[Constants.GAME_BOOKS]);
            Assert.Equal("180", room.CustomProperties["G_TIME"]);
        }

        [Fact]
        public void BooksWithoutWordsMakeNoRoomButAHint()
        {
            EnterHall(NewPKUser("HIGHVIP"));
            foreach (var game in new[] { "PKCar", "MissileDefense" })
            {
                Do($"click {Hall}/selectGamePanelObj/Games/{game}");
                Do($"click {Hall}/joinRoomCtrl/Btn_Create");
                // The loop checks both games. Choosing 0 on the dialog closes it before the next
                // game is tried.
                Do($"select {Hall}/createRoomCtrl/bookDropdown 2");   // English_PEP_5: a unit with no words
                Do($"click {Hall}/createRoomCtrl/Btn_OK");
                Wait(0.2f);
                Assert.Equal("当前选择的课本中没有【单词】，请重新选择", Text(Hall + "/dialogBox/text"));
                Assert.False(PhotonNetwork.InRoom);
                Do($"call {Hall}/dialogBox DialogBox.Choose 0");
            }
        }

        [Fact]
        public void TheLastRoomClosingEmptiesTheList()
        {
            // A waiting room with one of two players is added before the hall. Removing that
            // player leaves the room empty, and it must drop out of the list.
            PhotonStandIn.AddRoom("等我_9000021765000000", 2, 1, new Hashtable { { "TYPE", "PK Car" }, { "USERNAME", "小刚" }, { "ROOM_STATUS", 1 }, { Constants.GAME_ISSTART, false }, { Constants.GAME_ISEND, false } }, "AIPK");
            EnterHall(NewPKUser("HIGHVIP"));
            Do($"click {Hall}/selectGamePanelObj/Games/PKCar");
            Wait(0.5f);   // the game's lobby is joined again
            Assert.Single(Rows(Hall + "/joinRoomCtrl/Rooms"));
            PhotonStandIn.RemovePlayer("等我_9000021765000000", 1);
            Wait(0.2f);
            Assert.Empty(Rows(Hall + "/joinRoomCtrl/Rooms"));
        }

        [Fact]
        public void TheRoomListJoinsAWaitingRoomAndRefusesAFullOne()
        {
            // Builds the shared room properties. ROOM_STATUS 0 shows the creating text. Status 1
            // shows waiting while a seat is free and full once every seat is taken.
            Hashtable Props(string host, int status) => new Hashtable
                { { "TYPE", "PK Car" }, { "USERNAME", host }, { "ROOM_STATUS", status }, { Constants.GAME_ISSTART, false }, { Constants.GAME_ISEND, false } };
            PhotonStandIn.AddRoom("满员_9000011765000000", 2, 2, Props("小红", 1), "AIPK");
            PhotonStandIn.AddRoom("等我_9000021765000000", 2, 1, Props("小刚", 1), "AIPK");
            PhotonStandIn.AddRoom("新房_9000031765000000", 2, 1, Props("小丽", 0), "AIPK");
            EnterHall(NewPKUser("HIGHVIP"));
            Do($"click {Hall}/selectGamePanelObj/Games/PKCar");
            const string list = Hall + "/joinRoomCtrl/Rooms";
            Assert.True(Until(() => Rows(list).Length == 3));
            GameObject Room(string name) => Rows(list).Single(r => r.transform.Find("Data/roomName").GetComponent<TMPro.TMP_Text>().text == name);
            string State(string name) => Room(name).transform.Find("Data/StateText").GetComponent<TMPro.TMP_Text>().text;
            Assert.Equal("已满员", State("满员"));
            Assert.Equal("等待中", State("等我"));
            Assert.Equal("正在创建...", State("新房"));

            // A full room and a room still being created are refused: nothing is joined and the
            // hall scene stays. Only the waiting room is joined, bringing it to 2 players.
            Press(Room("满员"));
            Press(Room("新房"));
            Wait(0.5f);
            Assert.False(PhotonNetwork.InRoom);
            Assert.Equal("PKHall", SceneManager.GetActiveScene().name);

            Press(Room("等我"));
            Assert.True(Reached("PK_Match"));
            Assert.Equal("等我_9000021765000000", PhotonNetwork.CurrentRoom.Name);
            Assert.Equal(2, PhotonNetwork.CurrentRoom.PlayerCount);
        }

        [Fact]
        public void EnteringAWorldJoinsItsRoomAndLoadsTheHomeland()
        {
            string me = NewPKUser("ENGLISH");
            try
            {
                EnterHall(me);
                Do($"click {Hall}/selectGamePanelObj/Games/BeldeMex");
                // Picking BeldeMex with an ENGLISH card opens the world picker. Child 3 of each
                // world is a badge, and it is inactive for the third world.
                Assert.True(Until(() => Active(Hall + "/pkServerCtrl")));
                var worlds = Rows(Hall + "/pkServerCtrl/Worlds");
                Assert.Equal(new[] { "星辰一区", "星辰二区", "银河老区" }, worlds.Select(w => w.GetComponent<TMPro.TMP_Text>().text));
                Assert.Equal(new[] { true, true, false }, worlds.Select(w => w.transform.GetChild(3).gameObject.activeSelf));   // "open" badges

                // Entering the second world joins room BeldeMex-2 and switches Constants.base_url
                // to that world's host. The server records the world and the login id for this
                // account.
                Press(worlds[1]);
                Do($"click {Hall}/pkServerCtrl/Btn_Enter");
                Assert.True(Reached("BeldeMex"));
                Assert.Equal("BeldeMex-2", PhotonNetwork.CurrentRoom.Name);
                Assert.True(Data.IsInBeldeMex);
                Assert.Equal("https://world2.game-host.example/api/", Constants.base_url);
                lock (Server.State)
                {
                    Assert.Equal(2, Server.State.WorldOf[me]);
                    Assert.Equal(me, Server.State.LoginIds[Data.BeldeMex_LoginID]);
                }
                Assert.True(Until(() => !Active("Canvas/Load"), 60));   // the world's host serves the map to that session
                Assert.Equal(me, Tile(BeldeMex.BeldeMexManager.base_id).UserID);
            }
            finally { Constants.WorldBase_url = null; Data.IsInBeldeMex = false; Data.BeldeMex_LoginID = -1; }
        }

        [Fact]
        public void AnotherWorldThanTheLastIsWarnedOnceThenLeftToTheServer()
        {
            string me = NewPKUser("ENGLISH");
            // The server remembers world 1. Picking another world warns once on the client;
            // entering again leaves the decision to the server, which refuses.
            lock (Server.State) Server.State.WorldOf[me] = 1;
            EnterHall(me);
            Do($"click {Hall}/selectGamePanelObj/Games/BeldeMex");
            Assert.True(Until(() => Active(Hall + "/pkServerCtrl")));
            Press(Rows(Hall + "/pkServerCtrl/Worlds")[1]);
            Do($"click {Hall}/pkServerCtrl/Btn_Enter");
            Assert.Equal("与上一次进入的世界不同", Text(Hall + "/pkServerCtrl/dialogBox/text"));
            Do($"call {Hall}/pkServerCtrl/dialogBox DialogBox.Choose 0");
            Do($"click {Hall}/pkServerCtrl/Btn_Enter");
            Assert.True(Until(() => Text(Hall + "/pkServerCtrl/dialogBox/text") == "用户之前已经选择世界，且此次选择的世界与其不符"));
        }

        [Fact]
        public void TheHomelandNeedsASubjectCard()
        {
            string me = NewPKUser("HIGHVIP");
            EnterHall(me);
            Do($"click {Hall}/selectGamePanelObj/Games/BeldeMex");
            // A HIGHVIP user without a subject card gets a tip. The picker never opens and no
            // login id is stored for that user.
            Assert.Equal("未开通相关课程卡，或课程已到期", Text(Hall + "/tipDialogBox/text"));
            Wait(0.5f);
            Assert.False(Active(Hall + "/pkServerCtrl"));
            lock (Server.State) Assert.DoesNotContain(me, Server.State.LoginIds.Values);
        }

        [Fact]
        public void AFullWorldShowsItsMessageAndTheListReopensWhole()
        {
            EnterHall(NewPKUser("ENGLISH"));
            Do($"click {Hall}/selectGamePanelObj/Games/BeldeMex");
            Assert.True(Until(() => Active(Hall + "/pkServerCtrl")));
            // The third world is full: its message is shown and no room is joined.
            Press(Rows(Hall + "/pkServerCtrl/Worlds")[2]);
            Do($"click {Hall}/pkServerCtrl/Btn_Enter");
            Assert.True(Until(() => Active(Hall + "/pkServerCtrl/dialogBox")));
            Assert.Equal("当前世界人数已满请切换其他世界", Text(Hall + "/pkServerCtrl/dialogBox/text"));
            Assert.Null(PhotonNetwork.CurrentRoom);

            // After the dialog and the picker are closed, reopening lists the three worlds again
            // with the template row serverObj inactive, so nothing is left over from the first
            // opening.
            Do($"call {Hall}/pkServerCtrl/dialogBox DialogBox.Choose 0");
            Do($"click {Hall}/pkServerCtrl/Btn_Close");
            Do($"click {Hall}/selectGamePanelObj/Games/BeldeMex");
            Assert.True(Until(() => Active(Hall + "/pkServerCtrl")));
            Wait(0.1f);
            Assert.Equal(3, Rows(Hall + "/pkServerCtrl/Worlds").Length);
            Assert.False(Obj(Hall + "/pkServerCtrl/Worlds/serverObj").activeSelf);
        }
    }
}
