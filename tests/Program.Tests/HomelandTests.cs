/*
 * Tests the space homeland map scene. It checks loading bundles and the version file, drawing
 * tiles around the player's base, the heartbeat, and camera scrolling, dragging and edge scrolling
 * that reload nearby plots. It also covers the tile popup and its actions, daily sign-in, the top
 * bar, system messages and preset phrases exchanged with other players. Setup goes through
 * EnterHomeland, whose optional hook edits the player's server record or the map under the server
 * lock before the scene loads. Reenter loads the scene again against the same server state. Shared
 * server values and environment variables that a test changes are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeldeMex;
using DevionGames.UIWidgets;
using Photon.Pun;
using ProgramServer;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The space homeland map (scene BeldeMex), entered as the PK hall enters it, with the server in-process.
    /// The player's base is plot 15; 星河 (900001) owns 4, 16, 17 and 29 next to it, 小雨 (900002) 49, 50, 61.</summary>
    public class HomelandTests : GameTest, IDisposable
    {
        const string Popup = "Canvas/ChunkClickDialogue";

        /// <summary>Also forgets what a homeland run leaves in the game's statics (a new process would start without it).</summary>
        public new void Dispose()
        {
            // IDisposable is listed again on the class, so the interface maps to this new Dispose.
            // It clears recorded Photon calls and homeland statics before the base class tears
            // down.
            PhotonStandIn.Reset();
            (Data.IsSubject, Data.IsInBeldeMex, Data.BeldeMex_LoginID, Constants.WorldBase_url) = (false, false, -1, null);
            base.Dispose();
        }

        /// <summary>
        /// Takes the i-th child of the bag grid and its SHPropItem, whose name and count labels the
        /// tests read.
        /// </summary>
        static SHPropItem BagItem(int i) => Obj("Canvas/SHBag/list/Content/Box").transform.GetChild(i).GetComponent<SHPropItem>();
        /// <summary>
        /// GetComponentInChildren returns the first SHSystemMsgItem under the list, which the tests
        /// take as the newest message.
        /// </summary>
        static string NewestMessage() => Obj("Canvas/SHSystemMessage/list").GetComponentInChildren<SHSystemMsgItem>().contentText.text;

        [Fact]
        public void EnteringDrawsTheMapAroundTheBase()
        {
            EnterHomeland();

            // The first entry must have fetched the version file and all three bundles into the
            // data directory.
            foreach (var f in new[] { "ModuleVer.json", "BeldeMex/catalog.ab", "BeldeMex/module.ab", "BeldeMex/props.ab" })
                Assert.True(File.Exists(Path.Combine(DataDir, f)));
            Assert.Equal(new[] { "2", "15", "30", "43" }, BeldeMexManager.Get.baseList);
            // Child 0 of a tile holds the terrain model and child 8 the base marker. Both are
            // matched by name prefix.
            Assert.StartsWith("castle", Tile(15).transform.GetChild(0).GetChild(0).name);
            Assert.StartsWith("basemark", Tile(15).transform.GetChild(8).GetChild(0).name);
            var other = Tile(16);
            Assert.Equal("900001", other.UserID);
            Assert.StartsWith("forest", other.transform.GetChild(0).GetChild(0).name);
            Assert.StartsWith("flag1", other.transform.GetChild(2).GetChild(0).name);
            // Child 3 holds the plot's components. The part of each name before '_' is compared,
            // in order.
            Assert.Equal(new[] { "tree", "shield" }, other.transform.GetChild(3).Cast<Transform>().Select(t => t.name.Split('_')[0]));
            Assert.True(other.transform.GetChild(7).gameObject.activeSelf);   // injured: 120 of 200
            // Plot 22 lies outside the area loaded around the base, so no tile exists for it.
            Assert.Null(Tile(22));
            // Scaling by (1, 0, 1) zeroes the height, so only x and z are compared.
            Assert.Equal(new Vector3(2.5f, 0, -0.85f), Vector3.Scale(Obj("Player").transform.position, new Vector3(1, 0, 1)));
            Assert.True(Active("Canvas/SHReward/RewardPanel"));
            Assert.True(Until(() => Text("Canvas/SelfData/energyText") == "20/20"));
            Assert.Equal(1, BeldeMexManager.MyChunkCount);
        }

        [Fact]
        public void TheHeartbeatRunsEveryFiveMinutes()
        {
            // Server time is tied to Time.time from this start, so the five-minute interval is
            // driven by game frames instead of real seconds.
            long start = Now;
            lock (Server.State) Server.State.Now = () => start + (long)Time.time;   // the server's clock follows game time
            var replies = new List<float>();   // game time at which the game read each beat's reply
            // Each heartbeat reply the game reads logs a line starting with this text. The handler
            // records the game time at which it arrived.
            Application.logMessageReceived += (text, trace, type) => { if (text.StartsWith("心跳测试成功")) replies.Add(Time.time); };
            try
            {
                EnterHomeland();
                Assert.True(Until(() => replies.Count == 1));   // the beat sent at entry
                var seen = Server.State.Homeland.SessionSeen;
                // Reads the server's last-seen time for the current login id, under the lock.
                long Seen() { lock (Server.State) return seen[Data.BeldeMex_LoginID]; }
                var beats = new List<long> { Seen() };
                // Seven hundred one-second frames cover the beat at entry plus beats near 300 and
                // 600 seconds, which gives the 3 distinct seen values asserted below.
                for (int t = 0; t < 700; t++)
                {
                    int read = replies.Count;
                    EngineHost.Frame(1);
                    // a beat due now holds game time until its reply is read, so real delays do not stretch it
                    if (Time.time - replies[^1] is >= 300 and < 302)
                        Until(() => replies.Count > read, 5, frame: 0);
                    // A beat shows up as a change in the server's seen time, so a repeat of the
                    // same value is not counted.
                    if (Seen() != beats[^1]) beats.Add(Seen());
                }
                Assert.Equal(3, beats.Count);   // the one at entry, then two more
                // The gap between the second and third beats must be 300 seconds, with one second
                // of slack for the frame it lands in.
                Assert.InRange(beats[2] - beats[1], 300, 301);
            }
            finally { lock (Server.State) Server.State.Now = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        [Fact]
        public void AnEntryWithoutALiveSessionStopsAtTheLoginExpiredTip()
        {
            // The entry is made without a session and without waiting for the map. The loading
            // panel must stay up, and no tile is created.
            EnterHomeland(session: false, waitForMap: false);
            Assert.True(Until(() => Text("Canvas/SHTipManager/contentText") == "登录过期，请重新登录"));
            Assert.True(Active("Canvas/Load"));
            Assert.Null(Tile(15));
        }

        [Fact]
        public void UnchangedBundlesAreKeptAndANewVersionIsFetched()
        {
            EnterHomeland();
            string module = Path.Combine(DataDir, "BeldeMex/module.ab"), version = Path.Combine(DataDir, "ModuleVer.json");
            var old = new DateTime(2020, 1, 1);
            // Back-dating the bundle file lets the test tell a kept file from a fetched one by its
            // write time.
            File.SetLastWriteTimeUtc(module, old);
            Reenter();
            Assert.Equal(old, File.GetLastWriteTimeUtc(module));
            // Raising the server's module version to 1.0.1 must make the next entry download the
            // module again and record the new version.
            lock (Server.State) Server.State.Homeland.Versions["module"] = "1.0.1";
            try
            {
                Reenter();
                Assert.NotEqual(old, File.GetLastWriteTimeUtc(module));
                Assert.Contains("\"module\":\"1.0.1\"", File.ReadAllText(version));
            }
            finally { lock (Server.State) Server.State.Homeland.Versions["module"] = "1.0.0"; }
            string props = Path.Combine(DataDir, "BeldeMex/props.ab");
            File.WriteAllText(props, "partial");   // a download cut short: fetched again
            Reenter();
            Assert.NotEqual("partial", File.ReadAllText(props));
        }

        [Fact]
        public void AServerOutOfReachWhileLoadingShowsTheErrorHint()
        {
            EnterHomeland();
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            // Points GAME_SERVER at an unused local port to cut the game off, or back at the saved
            // address.
            void Reach(bool on) => Environment.SetEnvironmentVariable("GAME_SERVER", on ? server : "http://127.0.0.1:1");
            // the version request fails (the server is back for what follows); then the base list's, after the bundles
            foreach (var (off, back) in new[] { ("", "Cannot connect to destination host"), ("素材更新完毕", null) })
            {
                // On the first pass, off is empty, so Reach(false) cuts the server from the start
                // and the connection error restores it. On the second pass, the server stays up
                // until the bundle-update message, and then the base list request fails.
                Application.LogCallback log = (text, trace, type) => { if (text == off) Reach(false); if (text == back) Reach(true); };
                Reach(off != "");
                Application.logMessageReceived += log;
                try
                {
                    // Loading the scene directly reruns its loading sequence in the still-open
                    // game.
                    UnityEngine.SceneManagement.SceneManager.LoadScene("BeldeMex");
                    EngineHost.Frame(0.05f);
                    Assert.True(Until(() => Active("Canvas/ErroHint")));
                }
                finally { Application.logMessageReceived -= log; Reach(true); }
            }
        }

        [Fact]
        public void DraggingTheViewLoadsTheMapAroundTheNearestPlot()
        {
            EnterHomeland();
            var cam = Obj("Player/Main Camera").transform;
            var height = cam.position.y;
            Do("scroll 0.1");      // the wheel forward lowers the camera by 0.5, back raises it: on entry it lies between MinH and MaxH
            Assert.Equal(height - 0.5f, cam.position.y);
            Do("scroll -0.1");
            Assert.Equal(height, cam.position.y);
            // Before the drag, plot 21 is outside the loaded area.
            Assert.Null(Tile(21));
            Do("drag 1 0 -1.6");   // a right drag moves the view −0.75 × Mouse Y to the right: x 2.5 → 3.7 on row 1: the nearest plot is 17 (x 3.5), not 18 (x 4.5)
            Assert.True(Active("Canvas/MapLoad"));
            Assert.True(Until(() => Tile(21) != null && !Active("Canvas/MapLoad")));
            Assert.Null(Tile(22));
            // The position text shows z first, then the new x of the view.
            Assert.Equal("(-0.85,3.70）", Text("Canvas/TopBar/posText"));
            // tile views are reused for other plots and keep none of the previous plot's components
            foreach (var tile in Enumerable.Range(1, 168).Select(Tile).Where(t => t != null))
                Assert.Equal(tile.showData.IsNeutral ? 0 : tile.showData.ComponentID?.Count ?? 0, tile.transform.GetChild(3).childCount);
        }

        [Fact]
        public void AReloadWithFewerPlotsLeavesOnlyItsOwnTilesAndEachOpensItsPopup()
        {
            EnterHomeland();
            Do("drag 1 0 -1.6");   // to plot 17: 70 plots within 5 columns and rows of it
            Assert.True(Until(() => Tile(21) != null && !Active("Canvas/MapLoad")));
            Do("drag 1 0 3.2");    // x 3.7 → 1.3, to plot 14: 49 plots, columns 0-6 of rows 0-6
            // Tile 20 disappearing signals that the smaller reload has finished.
            Assert.True(Until(() => Tile(20) == null && !Active("Canvas/MapLoad")));
            var tiles = Obj("Map").GetComponentsInChildren<SHChunk>();
            // Plots are numbered from 1 in rows of 12, so columns 0-6 of row r are r*12+1 to
            // r*12+7. That gives 1-7 and 13-19 up to 73-79, and exactly these tiles must remain.
            Assert.Equal(Enumerable.Range(0, 7).SelectMany(row => Enumerable.Range(row * 12 + 1, 7)).Select(s => s.ToString()), tiles.Select(t => t.SID).OrderBy(int.Parse));
            foreach (var tile in tiles)
            {
                // Each remaining tile must open the popup for its own plot id when clicked.
                Do("mouse " + PathOf(tile.gameObject));
                Assert.True(ChunkClickDialogue.Instance.IsShow() && ChunkClickDialogue.Instance.ChunkID == tile.ID);
            }
        }

        [Fact]
        public void EdgeScrollMovesTheViewWithinTheMapBounds()
        {
            EnterHomeland();
            Do("click Canvas/TopBar/drag_click");
            // The top-bar toggle saves player movement as the string "False" in PlayerPrefs.
            Assert.Equal("False", PlayerPrefs.GetString("PlayerMove"));
            Do("point 1275 360");   // the right edge moves the view down the map
            Wait(1);
            Assert.True(Active("Canvas/MoveTip/right"));
            Assert.Equal(-1.9f, Obj("Player").transform.position.z, 3);   // held at MinZ: 14 rows × 0.85 − 10
            // Moving the pointer back to the centre stops the scroll and hides the move tip within
            // a frame.
            Do("point 640 360");
            EngineHost.Frame(0.05f);
            Assert.False(Active("Canvas/MoveTip"));
            // After the move, the view reaches row 7, whose first plot is 7×12+1 = 85.
            Assert.True(Until(() => Tile(85) != null && !Active("Canvas/MapLoad")));   // row 7 comes into reach
        }

        [Fact]
        public void ClickingATileShowsItsOwnerHpAndBuffsAndHighlightsTheTerritory()
        {
            // The hook gives plot 16 buff 02, lasting one hour from now, before the scene loads.
            EnterHomeland(p => Server.State.Homeland.Map.Plots[16].Buffs = new() { new PlotBuff { Id = "02", Until = Now + 3600 } });
            Assert.True(Tile(17).transform.GetChild(5).gameObject.activeSelf);   // owned land is masked until shown
            ClickTile(16);

            Assert.True(ChunkClickDialogue.Instance.IsShow());
            Assert.True(Until(() => Text(Popup + "/ownerText") == "星河"));
            Assert.NotNull(Comp<RawImage>(Popup + "/owner/ownerImage").texture);
            // 120 of 200 hp fills the bar to 0.6.
            Assert.Equal("120/200", Text(Popup + "/bloodText"));
            Assert.Equal(0.6f, Comp<Image>(Popup + "/hpRow/hpBar/hpImage").fillAmount, 3);
            Assert.Equal("茂密的森林，物产丰富", Text(Popup + "/desicText"));
            // Plot 16 belongs to 900001 and touches the base, so buying is offered and enabled
            // while attacking is not.
            Assert.True(Active(Popup + "/buyBtn") && Comp<Button>(Popup + "/buyBtn").interactable);
            Assert.False(Active(Popup + "/attackBtn"));
            var tip = Obj(Popup + "/buffArea").transform.GetChild(1).GetComponent<TooltipTrigger>();
            Assert.Equal("防护罩", tip.tooltipTitle);
            string first = tip.tooltip;
            // The buff ends an hour after entry, so seconds later its remaining time reads 00 : 59
            // : ss.
            Assert.Matches(@"剩余时间：00 : 5\d : \d\d", first);
            Wait(2.1f);
            // Two seconds later, the tooltip text has been rebuilt with a new remaining time.
            Assert.NotEqual(first, tip.tooltip);
            // Showing a tile unmasks its owner's whole territory, 4, 16, 17 and 29, while 900002's
            // plot 49 stays masked.
            foreach (int sid in new[] { 4, 16, 17, 29 }) Assert.False(Tile(sid).transform.GetChild(5).gameObject.activeSelf);
            Assert.True(Tile(49).transform.GetChild(5).gameObject.activeSelf);
        }

        [Fact]
        public void ThePopupOffersWhatOwnerAndContactAllow()
        {
            EnterHomeland();
            ClickTile(14);   // neutral, next to the base: attack
            Assert.True(Active(Popup + "/attackBtn") && Comp<Button>(Popup + "/attackBtn").interactable);
            Assert.False(Active(Popup + "/buyBtn"));
            Assert.Equal("无主之地", Text(Popup + "/ownerText"));
            ClickTile(49);   // 小雨's, out of reach: buying shown but not allowed
            Assert.True(Active(Popup + "/buyBtn") && Active(Popup + "/buyBtn/unavailable"));
            Assert.False(Comp<Button>(Popup + "/buyBtn").interactable);
            Assert.False(Active(Popup + "/DialogueCtrl"));   // 小雨 is not online
            ClickTile(2);   // another base: system land, no action
            Assert.Equal("系统用地", Text(Popup + "/ownerText"));
            Assert.False(Active(Popup + "/attackBtn") || Active(Popup + "/buyBtn") || Active(Popup + "/upgradeBtn"));
        }

        [Fact]
        public void TheDailySignInLightsTheDaysOnceADayAndTheBagShowsWhatItHolds()
        {
            // The last sign-in was yesterday with two days done, so today's entry signs in day 3.
            // Bag key (1, 3) holds two of the item shown in slot 1.
            EnterHomeland(p => { p.LastSignIn = HomelandWorld.Day(Now - 86400); p.SignInDays = 2; p.Gems = 5; p.Bag[(1, 3)] = 2; });
            Assert.True(Active("Canvas/SHReward/RewardPanel/Days/day3"));
            Assert.False(Active("Canvas/SHReward/RewardPanel/Days/day4"));
            Assert.Equal("25", Text("Canvas/SelfData/gemText"));   // 5 and the third day's 20
            Assert.Equal(("转移卡", "x2"), (BagItem(1).ShowName.text, BagItem(1).Number.text));
            Do("click Canvas/SHReward/RewardPanel/closeBtn");
            Assert.False(Active("Canvas/SHReward/RewardPanel"));
            Reenter();   // the same day: no sign-in, the same bag
            Assert.False(Active("Canvas/SHReward/RewardPanel"));
            Assert.Equal(("25", "x2"), (Text("Canvas/SelfData/gemText"), BagItem(1).Number.text));
        }

        [Fact]
        public void TheTopBarShowsEnergyGemsSelfBuffsAndNoviceProtection()
        {
            // EnergyDay is set to today alongside Energy 17. Self buff 03 ends 3725 s after now,
            // which is 1 h 2 min 5 s.
            EnterHomeland(p => { p.Energy = 17; p.EnergyDay = HomelandWorld.Day(Now); p.SelfBuffs["03"] = Now + 3725; });
            Assert.True(Until(() => Text("Canvas/SelfData/energyText") == "17/20"));
            Wait(0.2f);
            // 17 of 20 fills the energy bar to 0.85.
            Assert.Equal(0.85f, Comp<Image>("Canvas/SelfData/energyImage").fillAmount, 3);
            Assert.Equal("10", Text("Canvas/SelfData/gemText"));
            Assert.Equal(1, Comp<Image>("Canvas/SelfData/gemImage").fillAmount);
            var buff = Comp<TooltipTrigger>("Canvas/SelfData/Buffs/03");
            Wait(1.1f);
            Assert.Equal("能量加速", buff.tooltipTitle);
            // About a second after entry, the remaining time still reads 01 : 02 : followed by
            // some seconds.
            Assert.Contains("剩余时间：01 : 02 : ", buff.tooltip);
            Assert.True(Active("Canvas/SelfData/buffImage"));
            Assert.Single(Obj("Canvas/SelfData/Buffs").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf));
            Assert.True(Active("Canvas/NoviceVideo"));
            Assert.EndsWith("Novice guidance.mp4", Comp<MediaPlayer>("Canvas/NoviceVideo").MediaPath);
            Assert.True(UnityUISingleton<SelfDataManager>.Instance.IsNovice);
        }

        [Fact]
        public void SystemMessagesTellOfCapturesWhileAwayAndLive()
        {
            try
            {
                EnterHomeland(p =>
                {
                    // An offline record tells of two plots taken while away. Plot 27 gives the
                    // player a second plot for the live part of the test.
                    p.Offline.Add(new OfflineMessage { User = "星河", Blocks = 2, Date = "2024-05-01 10:00" });
                    Server.State.Homeland.Map.Plots[27].Owner = p.Account;
                });
                const string messages = "Canvas/SHSystemMessage";
                Assert.True(Until(() => Comp<CanvasGroup>(messages).alpha == 1));
                Assert.Equal("你被星河收购了2块土地，快去看看吧", NewestMessage());
                Assert.False(Active(messages + "/noContentObj"));
                // The server empties the player's offline list once the messages have been
                // delivered.
                lock (Server.State) Assert.Empty(Server.State.Homeland.Players[Data.loginData.data.account].Offline);
                Do($"click {messages}/closeButton");
                Assert.Equal(0, Comp<CanvasGroup>(messages).alpha);

                OtherPlayerJoins();
                // The base plus plot 27 makes two plots.
                Assert.Equal(2, BeldeMexManager.MyChunkCount);
                // A live owner-change RPC for plot 27 drops the count to one and adds a new
                // message.
                PhotonStandIn.ReceiveRpc(Comp<PhotonView>("PhotonManager").ViewID, "MyChunkChangeOwner", Cell(27), "900001");
                Assert.True(Until(() => BeldeMexManager.MyChunkCount == 1));
                Assert.Equal("你被星河收购了1块土地，快去看看吧", NewestMessage());
                Assert.True(Active("Canvas/UIContentManager/msgBtn/msgRedPointObj"));
                Do("click Canvas/UIContentManager/msgBtn");
                Assert.Equal(1, Comp<CanvasGroup>(messages).alpha);
            }
            finally { lock (Server.State) Server.State.Homeland.Map.Plots[27].Owner = ""; }
        }

        [Fact]
        public void PresetPhrasesGoToAnOnlineOwnerAndComeBack()
        {
            EnterHomeland();
            OtherPlayerJoins();
            // One frame lets the join take effect before the tile is clicked.
            EngineHost.Frame(0.05f);
            ClickTile(16);
            Assert.True(Active(Popup + "/DialogueCtrl"));
            // Sending a phrase closes the popup, shows the sent tip, and starts the cooldown that
            // the point-to-player panel shares.
            Do($"click {Popup}/DialogueCtrl/box/list/diaPrefab(Clone)");
            Assert.False(ChunkClickDialogue.Instance.IsShow());
            Assert.Equal("发送成功", Text("Canvas/SHTipManager/contentText"));
            Assert.True(UnityUISingleton<PlayerDiaMessageManager>.Instance.IsCDTime);
            Assert.True(Active("Canvas/PointToPlayerDia/cdImage"));

            // An incoming phrase with index 2 from 900001 opens the message panel and is also
            // added to the system messages.
            PhotonStandIn.ReceiveRpc(Comp<PhotonView>("PhotonManager").ViewID, "SendDialogueMessage", "900001", "2");
            Assert.True(Until(() => Comp<CanvasGroup>("Canvas/PlayerDiaMessageManager").alpha == 1));
            var row = Obj("Canvas/PlayerDiaMessageManager/MsgBox/scrollRect").transform.GetChild(1);
            Assert.Equal("星河：加油！", row.GetChild(1).GetComponent<Text>().text);
            Assert.Equal("星河：加油！", NewestMessage());
            Assert.True(Active("Canvas/UIContentManager/msgBtn/msgRedPointObj"));
        }
    }
}
