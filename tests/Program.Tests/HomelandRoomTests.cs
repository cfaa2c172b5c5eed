/*
 * Drives the homeland room's features end to end against the in-process server. It covers the
 * point-to-player dialogue with its search and cooldown, quitting back to the hall, and the
 * server's tips for too-frequent moves and expired sessions. It also covers losing the last plot,
 * the land leaderboard opened from PKMain, the guide video with saved audio settings, and the map
 * generator. Each test enters through the shared helpers, acts through Do command strings and
 * waits with Until. Any server value a test changes is put back in a finally block, so the next
 * test starts from the defaults.
 */
using System;
using System.IO;
using System.Linq;
using BeldeMex;
using Photon.Pun;
using ProgramServer;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The homeland's room: private messages to its players, leaving, the leaderboard, settings and tools.</summary>
    public class HomelandRoomTests : GameTest, IDisposable
    {
        const string Dia = "Canvas/PointToPlayerDia";

        /// <summary>
        /// The method is declared with new, and the class lists IDisposable again, so the interface
        /// call maps to this method rather than the base one. It clears the recorded Photon traffic
        /// and the homeland statics before the base teardown runs.
        /// </summary>
        public new void Dispose()
        {
            PhotonStandIn.Reset();
            (Data.IsSubject, Data.IsInBeldeMex, Data.BeldeMex_LoginID, Constants.WorldBase_url) = (false, false, -1, null);
            base.Dispose();
        }

        [Fact]
        public void APrivateMessageFindsAPlayerByNameAndTheCooldownBlocksTheNext()
        {
            string me = EnterHomeland();
            var other = OtherPlayerJoins();
            // A second player, 900002, joins, so the search has a name that must be filtered out.
            OtherPlayerJoins("900002", "小雨");
            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");
            // A name that matches nobody shows the no-user marker. A single character that matches
            // only 900001's name hides it again.
            Do($"type {Dia}/inputField 无人");
            Assert.True(Active(Dia + "/noUserObj"));
            Do($"type {Dia}/inputField 星");
            Assert.False(Active(Dia + "/noUserObj"));
            Assert.Equal(new[] { "900001" }, Rows(Dia + "/playerList").Select(r => r.name));   // not 小雨, never myself

            // Picking a row copies that player's name into the field and closes the list.
            Do($"click {Dia}/playerList/900001");
            Assert.Equal("星河", Text(Dia + "/inputField"));
            Assert.False(Active(Dia + "/playerList"));
            Do($"click {Dia}/DialogueCtrl/box/list/diaPrefab(Clone)");
            // Sending one preset phrase makes exactly one RPC, addressed to 900001's actor number.
            // Its arguments are the sender's account and the phrase index "0".
            Assert.Equal((other.ActorNumber, "SendDialogueMessage"), PhotonStandIn.RpcsToOthers.Select(r => (r.target, r.method)).Single());
            Assert.Equal(new object[] { me, "0" }, PhotonStandIn.RpcsToOthers[0].args);
            Assert.Equal("", Text(Dia + "/inputField"));   // the search starts again, empty
            Assert.True(Active(Dia + "/cdImage"));

            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");   // closes
            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");   // refused during the cooldown
            Assert.False(Active(Dia + "/inputField"));
            // Waiting 61 seconds runs past the cooldown. The cdImage going inactive marks its end,
            // after which the panel opens again.
            Wait(61);
            Assert.False(Active(Dia + "/cdImage"));
            Do($"call {Dia} PointToPlayerDia.ClickDiaButton");
            Assert.True(Active(Dia + "/inputField"));
        }

        const string Tip = "Canvas/SHTipManager";

        [Fact]
        public void QuittingEndsTheSessionAndGoesBackToTheHall()
        {
            EnterHomeland();
            // The id is read before quitting, so the server's session table can be checked for it
            // afterwards.
            int session = Data.BeldeMex_LoginID;
            Do("call Canvas/UIContentManager UIContentManager.QuitGame");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "PKHall"));
            Assert.False(Data.IsInBeldeMex);
            // The server must have dropped the session, not only the client.
            lock (Server.State) Assert.False(Server.State.LoginIds.ContainsKey(session));
            // Back in the hall, the Photon client must have rejoined the lobby.
            Assert.True(Until(() => PhotonNetwork.InLobby));
        }

        [Fact]
        public void TooFrequentMovesAndAnExpiredSessionShowTheirTipsAndExpiryLeaves()
        {
            EnterHomeland();
            // Twenty-one moves in a row, with x stepping by 100, bring up the too-frequent tip.
            for (int i = 0; i < 21; i++) Do($"call BeldeMexManager BeldeMexManager.PlayerMove {i * 100} -170");
            Assert.True(Until(() => Text(Tip + "/contentText") == "频繁访问不允许使用"));
            Do($"click {Tip}/okBtnObj");
            // Closing the tip drops its CanvasGroup alpha to 0 at once.
            Assert.Equal(0, Comp<CanvasGroup>(Tip).alpha);

            lock (Server.State) Server.State.Now = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;   // an hour without a heartbeat
            // Server.State.Now is a delegate, so only the server's notion of time moves and the
            // game's clock is untouched. The finally restores the real clock even if an assertion
            // fails.
            try
            {
                Do("call BeldeMexManager BeldeMexManager.PlayerMove 300 -170");
                Assert.True(Until(() => Text(Tip + "/contentText") == "登录过期，请重新登录"));
                Do($"click {Tip}/okBtnObj");
                // Acknowledging the expiry tip takes the player back to PKHall.
                Assert.True(Until(() => SceneManager.GetActiveScene().name == "PKHall"));
            }
            finally { lock (Server.State) Server.State.Now = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        [Fact]
        public void LosingTheLastPlotAsksForRebirthAndTheNextEntryGivesABase()
        {
            // Plot 27 is shared server state, so the finally hands it back to no owner whatever
            // happens.
            try
            {
                // The hook runs before entry. A BaseId of -1 leaves the player without a base, and
                // plot 27 becomes their only land, so the count is 1.
                string me = EnterHomeland(p => { p.BaseId = -1; Server.State.Homeland.Map.Plots[27].Owner = p.Account; });
                Assert.Equal(1, BeldeMexManager.MyChunkCount);
                OtherPlayerJoins();
                lock (Server.State) Server.State.Homeland.Map.Plots[27].Owner = "900001";   // as 星河's winning answer left it
                // The server's map is changed first, and then the owner-change RPC is fed in as if
                // it came from the network.
                PhotonStandIn.ReceiveRpc(Comp<PhotonView>("PhotonManager").ViewID, "MyChunkChangeOwner", Cell(27), "900001");
                Assert.True(Until(() => Text(Tip + "/contentText") == "你已经失去所有的土地，需要重生后才可以继续游戏"));
                Do($"click {Tip}/okBtnObj");
                // Rebirth is given up to 60 to finish. Afterwards the player again owns exactly
                // one tile, which is their new base.
                Assert.True(Until(() => Text(Tip + "/contentText") == "已经为您重新生成土地", 60));
                Assert.Equal(1, BeldeMexManager.MyChunkCount);
                Assert.Equal(me, Tile(BeldeMexManager.base_id).UserID);
            }
            finally { lock (Server.State) Server.State.Homeland.Map.Plots[27].Owner = ""; }
        }

        [Fact]
        public void TheHomelandLeaderboardRanksByLandAndResortsLocally()
        {
            // A fresh user is given a base on plot 15 and answer records, written straight into
            // the server state before the game reads it.
            string me = NewPKUser("ENGLISH");
            lock (Server.State)
            {
                var w = Server.State.Homeland;
                w.Player(me, Now).BaseId = 15;
                // Sixty answers, of which the first 15 are right, should show on the board as 60
                // answers at 25%.
                for (int i = 0; i < 60; i++) w.Answers.Add(new HomelandAnswer { Account = me, Time = Now, Right = i < 15 });
            }
            try
            {
                EnterPKMain(me);
                Do($"click {Menu}/Btn_SHRank");
                const string board = "Canvas/RankBar/Rank_SH";
                Assert.True(Until(() => Active(board + "/Self")));
                // This local helper reads the text of a row's col-th child. In the assertions
                // below, column 0 is the rank, 1 the name, 2 the rate, 3 the answer count and 4
                // the plot count.
                string Cell(int row, int col) => Rows(board + "/List/Content")[row].transform.GetChild(col).GetComponent<TextMeshProUGUI>().text;
                // Player 900001 leads with 4 plots and 900002 with 3 is second, so the new user
                // with one plot ranks 3rd.
                Assert.Equal(new[] { "1", "星河", "4" }, new[] { Cell(0, 0), Cell(0, 1), Cell(0, 4) });
                Assert.Equal("小雨", Cell(1, 1));
                Assert.Contains(Rows(board + "/List/Content").Select((r, i) => Cell(i, 3) + " " + Cell(i, 2)), r => r == "60 25%");   // among the one-plot players (an unstable sort)
                Assert.Equal("本人排名：3", Text(board + "/Self/text"));
                Assert.True(Active(board + "/Sorts/blockBtn/selected"));

                Do($"click {board}/Sorts/numBtn");
                Wait(0.05f);   // the old rows go at the end of the frame
                // Sorting by answer count puts the new user's 60 answers at rank 1.
                Assert.Equal(new[] { "1", "60" }, new[] { Cell(0, 0), Cell(0, 3) });
                Assert.False(Active(board + "/Sorts/blockBtn/selected"));
                Do($"click {board}/Sorts/rateBtn");
                Wait(0.05f);   // the old rows go at the end of the frame
                // Every row's rate is parsed with the percent sign stripped, and the list must
                // already be in descending order.
                var rates = Rows(board + "/List/Content").Select((r, i) => float.Parse(Cell(i, 2).TrimEnd('%'))).ToList();
                Assert.Equal(rates.OrderByDescending(r => r), rates);
                Assert.True(Active(board + "/Sorts/rateBtn/selected"));
            }
            finally { lock (Server.State) Server.State.Homeland.Answers.RemoveAll(a => a.Account == me); }
        }

        [Fact]
        public void TheGuideVideoPausesTheMusicAndTheSettingsAreKept()
        {
            // The record is captured inside the entry hook, so the test can edit the same server
            // object later.
            var player = default(HomelandPlayer);
            EnterHomeland(p => { player = p; p.NoviceUntil = 0; });
            Assert.False(Active("Canvas/NoviceVideo"));
            Do("call BeldeMexManager BeldeMexManager.ShowAudioSet True");
            Do("call BeldeMexManager BeldeMexManager.AddVolume");
            Do("call BeldeMexManager BeldeMexManager.AddVolume");
            var music = Comp<AudioSource>("BeldeMexManager/bgMusic");
            Assert.True(music.isPlaying);
            // Two AddVolume steps leave the background music at 0.8.
            Assert.Equal(0.8f, music.volume, 3);

            // Making the player a novice for another hour makes the next entry play the guide
            // video.
            lock (Server.State) player.NoviceUntil = Now + 3600;
            Reenter();   // the saved music settings, and the novice's guide video
            music = Comp<AudioSource>("BeldeMexManager/bgMusic");
            Assert.Equal(0.8f, music.volume, 3);
            // This counts the volume marks whose first child is lit; 8 matches the saved 0.8.
            Assert.Equal(8, Obj("Canvas/AudioSet/audioValue").transform.Cast<Transform>().Count(t => t.GetChild(0).gameObject.activeSelf));
            Assert.True(Until(() => Active("Canvas/NoviceVideo")));
            Assert.False(music.isPlaying);
            Do("click Canvas/NoviceVideo/closeBtn");
            Assert.True(music.isPlaying);
            // Closing the video both resumes the music and clears the media path.
            Assert.Null(Comp<MediaPlayer>("Canvas/NoviceVideo").MediaPath);

            // A number is taken as the Android move speed. The non-numeric input that follows
            // leaves 2.5 in place.
            Do("type Canvas/AndroidTest/inputField 2.5");
            Do("click Canvas/AndroidTest/okBtn");
            Do("type Canvas/AndroidTest/inputField fast");
            Do("click Canvas/AndroidTest/okBtn");
            Assert.Equal(2.5f, SHPlayerManager.Get.MoveSpeed_Android);
        }

        [Fact]
        public void TheMapGeneratorWritesTheShippedCellsAsTheMapTheGameLoads()
        {
            // The generator writes into StreamingAssets, and the finally deletes that file so no
            // run leaves it behind.
            string output = Path.Combine(Application.streamingAssetsPath, "MapData.json");
            try
            {
                Start();
                Do("add CreatSLGMap");
                EngineHost.Frame(0.05f);
                // The shipped MapData resource is parsed and serialised again, and the generator's
                // file must match that text exactly.
                var map = JsonUtility.FromJson<CreatMap>(Resources.Load<TextAsset>("MapData").text);
                Assert.Equal(JsonUtility.ToJson(map), File.ReadAllText(output));
            }
            finally { File.Delete(output); }
        }
    }
}
