using System;
using System.Collections.Generic;
using System.Linq;
using BeldeMex;
using DevionGames.UIWidgets;
using Photon.Pun;
using ProgramServer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Program.Tests
{
    /// <summary>The homeland's store, bag and props (scene BeldeMex). The player's base is plot 15; 星河 (900001)
    /// owns 4, 16, 17 and 29 next to it; 14, 27 and 28 are free land around the base.</summary>
    public class StoreTests : GameTest, IDisposable
    {
        const string Bag = "Canvas/SHBag", Store = "Canvas/SHStore";
        /// <summary>
        /// xUnit builds one instance per test, so each test saves its own copy here and hands it
        /// back to RestorePlots in Dispose.
        /// </summary>
        readonly List<string> plots = SavePlots(14, 17, 27, 28);

        public new void Dispose()
        {
            RestorePlots(plots);
            PhotonStandIn.Reset();
            (Data.IsSubject, Data.IsInBeldeMex, Data.BeldeMex_LoginID, Constants.WorldBase_url) = (false, false, -1, null);
            base.Dispose();
        }

        /// <summary>Enters the map with the day's sign-in done (no reward on top of the seeded gems and bag).</summary>
        string Enter(Action<HomelandPlayer> seed)
            => EnterHomeland(p => { (p.LastSignIn, p.SignInDays) = (HomelandWorld.Day(Now), 1); seed(p); });

        /// <summary>
        /// The current player's server record, looked up by the logged-in account; the tests read
        /// it only inside lock (Server.State).
        /// </summary>
        static HomelandPlayer Me => Server.State.Homeland.Players[Data.loginData.data.account];

        /// <summary>星河 joins and watches this player's land (its client sent ObserverByOtherUser).</summary>
        static void AnObserverJoins()
        {
            // Another player joins, and ObserverByOtherUser arrives from that player's actor for
            // account 900001; one 0.05 s frame lets it be handled, and the sent-RPC log is then
            // cleared so Sent sees only what the prop causes.
            var other = OtherPlayerJoins();
            PhotonStandIn.ReceiveRpc(Comp<PhotonView>("PhotonManager").ViewID, "ObserverByOtherUser", other.ActorNumber, "900001");
            EngineHost.Frame(0.05f);
            PhotonStandIn.RpcsToOthers.Clear();
        }

        /// <summary>
        /// Returns the arguments of the last RPC of that name sent to others, joined by commas, or
        /// null when none was sent.
        /// </summary>
        static string Sent(string method) => PhotonStandIn.RpcsToOthers.Where(r => r.method == method).Select(r => string.Join(",", r.args)).LastOrDefault();

        [Fact]
        public void BuyingAPropSpendsItsCostInGemsAndPutsItInTheBag()
        {
            // 45 gems pay for the 20-gem potion and leave 25, which is too few for the 100-gem
            // prop that follows.
            Enter(p => p.Gems = 45);
            Do("click Canvas/SHBarManager/storeBtn");
            var drink = PropItem("SHStore", "能量药水");
            Assert.Equal("20", drink.Number.text);
            Press(drink);
            // The gem label and the bag change only after the server replies, so Until polls for
            // both.
            Assert.True(Until(() => Text("Canvas/SelfData/gemText") == "25" && PropItem("SHBag", "能量药水") != null));
            Assert.Equal("x1", PropItem("SHBag", "能量药水").Number.text);
            Assert.False(Active(Store + "/Stop"));

            Press(PropItem("SHStore", "增生圣符"));   // 25 gems for a 100-gem prop: refused
            Assert.True(Until(() => Active(Store + "/Stop/fail")));
            Assert.Equal("25", Text("Canvas/SelfData/gemText"));
            Assert.Null(PropItem("SHBag", "增生圣符"));
            // The server kept 25 gems and one potion at (0, 3) and added nothing at (1, 2), which
            // GetValueOrDefault reads as 0.
            lock (Server.State) Assert.Equal((25, 1, 0), (Me.Gems, Me.Bag[(0, 3)], Me.Bag.GetValueOrDefault((1, 2))));
            Do($"click {Store}/Stop/fail/closeBtn");
            Assert.False(Active(Store + "/Stop"));
        }

        [Fact]
        public void APropOnOneselfRefreshesTheBuffsAndIsRefusedTheSecondTimeThatDay()
        {
            // Two potions in the bag: the first use works and leaves x1, the second is refused on
            // the same day and still leaves x1.
            Enter(p => p.Bag[(0, 3)] = 2);
            Do("click Canvas/SHBarManager/bagBtn");
            Press(PropItem("SHBag", "能量药水"));
            Assert.True(Until(() => Obj("Canvas/SelfData/Buffs").transform.Cast<Transform>().Any(t => t.name == "03")));
            Assert.Equal("x1", PropItem("SHBag", "能量药水").Number.text);
            Assert.False(Active(Bag + "/Stop"));
            Wait(1.1f);
            // The buff lasts an hour, so 1.1 s after use the tooltip reads 00 : 59 : 5x.
            Assert.Contains("剩余时间：00 : 59 : 5", Comp<TooltipTrigger>("Canvas/SelfData/Buffs/03").tooltip);

            Press(PropItem("SHBag", "能量药水"));
            Assert.True(Until(() => Active(Bag + "/Stop/tip")));
            Assert.Equal("当天已经使用，不允许再使用", Text(Bag + "/Stop/tip/Tiptext"));
            Assert.Equal("x1", PropItem("SHBag", "能量药水").Number.text);
            lock (Server.State) Assert.Equal(1, Me.Bag[(0, 3)]);
            Do($"click {Bag}/Stop/tip/okBtn");
            Assert.False(Active(Bag + "/Stop"));
        }

        [Fact]
        public void TheTransferCardMendsAnOwnPlotAndTellsTheObservers()
        {
            // Plot 27 belongs to this player with 200 max and 120 present HP; the ChangeChunkBuff
            // check below shows the account standing in place of "me" and the HP back at 200|200.
            Enter(p => { p.Bag[(1, 3)] = 1; SetPlot(p, "27_1|2|2|1|1_me_200|120"); });
            AnObserverJoins();
            Do("click Canvas/SHBarManager/bagBtn");
            Press(PropItem("SHBag", "转移卡"));
            // Pressing the card only arms it: the cancel button shows and IsUse stays set until a
            // tile is clicked.
            Assert.True(Active(Bag + "/CancelBtn") && SHBagManager.Get.IsUse);
            ClickTile(27);
            Assert.True(Until(() => Tile(27).showData.PresentHP == 200));
            Assert.False(Tile(27).transform.GetChild(7).gameObject.activeSelf);   // no longer injured
            Assert.Null(PropItem("SHBag", "转移卡"));   // none left
            Assert.False(Active(Bag + "/Stop") || Active(Bag + "/CancelBtn"));
            // Observers get the new HP with the plot's cell, and the plot's whole string with the
            // HP restored.
            Assert.Equal($"{Data.loginData.data.account},{Cell(27)},200", Sent("ChangeChunkHP"));
            Assert.StartsWith($"{Data.loginData.data.account},27_1|2|2|1|1_{Data.loginData.data.account}_200|200", Sent("ChangeChunkBuff"));
        }

        [Fact]
        public void AMeteorAtTheMapsEdgeHitsALineOfPlotsAndEndsNoviceProtection()
        {
            Enter(p => p.Bag[(2, 1)] = 1);
            // A new player starts under novice protection, which using the meteor must end.
            Assert.True(Until(() => UnityUISingleton<SelfDataManager>.Instance.IsNovice));
            AnObserverJoins();
            Do("click Canvas/SHBarManager/bagBtn");
            Press(PropItem("SHBag", "流星雨"));
            ClickTile(16);   // 星河's, next to the base, on row 1: the lines upwards end after one plot
            // The first click only picks a start: Isuse2 is set and tiles 4 and 19 show their
            // child-6 marker as candidate lines.
            Assert.True(SHBagManager.Get.Isuse2);
            Assert.True(Tile(4).transform.GetChild(6).gameObject.activeSelf);
            Assert.True(Tile(19).transform.GetChild(6).gameObject.activeSelf);
            ClickTile(18);   // the line 17, 18, 19
            // Plot 17 falls from 200 to 150 HP, the markers go, the only meteor is used up, and
            // novice protection ends on screen and on the server.
            Assert.True(Until(() => Tile(17).showData.PresentHP == 150));
            Assert.False(Tile(19).transform.GetChild(6).gameObject.activeSelf);
            Assert.Null(PropItem("SHBag", "流星雨"));
            Assert.False(UnityUISingleton<SelfDataManager>.Instance.IsNovice);
            Assert.Equal($"{Data.loginData.data.account},17_1|1|2|1|3_900001_200|150", Sent("ChangeChunkBuff"));
            lock (Server.State) Assert.True(Me.NoviceUntil <= Now);
        }
    
        /// <summary>
        /// Names of the objects under a tile's child 3, each cut at its first '_', so "shield_2"
        /// gives "shield".
        /// </summary>
        static string[] Components(int sid) => Tile(sid).transform.GetChild(3).Cast<Transform>().Select(t => t.name.Split('_')[0]).ToArray();

        [Fact]
        public void BuffsCountDownInTheirTooltipsAndGoWithTheirOwnComponents()
        {
            // plot 27: a tree, novice protection for 6 s (a sprout), a shield for 14 s
            Enter(p => { p.SelfBuffs["04"] = Now + 5; SetPlot(p, "27_1|2|2|1|1_me_200|200_01&6|02&14"); });
            // SelfBuffs "04" ends 5 s after Now, so 1.1 s later its tooltip reads 00 : 00 : 03.
            Assert.True(Until(() => Obj("Canvas/SelfData/Buffs").transform.Cast<Transform>().Any(t => t.name == "04")));
            Wait(1.1f);
            Assert.Equal("宝石加倍", Comp<TooltipTrigger>("Canvas/SelfData/Buffs/04").tooltipTitle);
            Assert.Contains("剩余时间：00 : 00 : 0", Comp<TooltipTrigger>("Canvas/SelfData/Buffs/04").tooltip);
            ClickTile(27);
            var icons = Obj("Canvas/ChunkClickDialogue/buffArea").transform;
            // The popup's first child is skipped; the two icons after it are the plot's buffs in
            // the order the plot string lists them.
            Assert.Equal(new[] { "新手保护", "防护罩" }, icons.Cast<Transform>().Skip(1).Select(t => t.GetComponent<TooltipTrigger>().tooltipTitle));
            Assert.Equal(new[] { "tree", "sprout", "shield" }, Components(27));

            // Components leave as their buffs end, the sprout at 6 s and the shield at 14 s, while
            // the tree stays.
            Assert.True(Until(() => Components(27).SequenceEqual(new[] { "tree", "shield" })));
            Assert.True(Until(() => !Obj("Canvas/SelfData/Buffs").transform.Cast<Transform>().Any(t => t.name == "04")));
            Assert.False(Active("Canvas/SelfData/buffImage"));
            Assert.True(Until(() => icons.childCount == 2));   // the popup's icon follows within its 1 s tick
            Assert.True(Until(() => Components(27).SequenceEqual(new[] { "tree" })));
            Assert.True(Until(() => !icons.gameObject.activeSelf));
        }

        [Fact]
        public void ABuffAddedToAPlotTakesOnlyItsOwnComponentWhenItGoes()
        {
            Enter(p => SetPlot(p, "28_1|2|2|1|1_me_200|200"));
            // Player 900001 adds a 2 s shield by RPC; it comes and goes without taking the tree
            // with it.
            PhotonStandIn.ReceiveRpc(Comp<PhotonView>("PhotonManager").ViewID, "AddBuff", "900001", Cell(28), "02&2");
            Assert.True(Until(() => Components(28).SequenceEqual(new[] { "tree", "shield" })));
            Assert.True(Until(() => Components(28).SequenceEqual(new[] { "tree" })));
        }

        [Fact]
        public void APlotTakenWithTwoBuffsKeepsOnlyItsOwnComponents()
        {
            Enter(p => SetPlot(p, "27_1|2|2|1|1_me_200|200_01&60|02&60"));   // a tree, a sprout and a shield
            // A change of owner drops both buff components at once and leaves only the tree.
            PhotonStandIn.ReceiveRpc(Comp<PhotonView>("PhotonManager").ViewID, "ChunkOwnerChange", "900001", Cell(27));
            Assert.True(Until(() => Tile(27).UserID == "900001"));
            Assert.Equal(new[] { "tree" }, Components(27));
        }

        [Fact]
        public void APlotTakenWithALordCardCountsOnce()
        {
            Enter(p => p.Bag[(1, 4)] = 1);
            Do("click Canvas/SHBarManager/bagBtn");
            Press(PropItem("SHBag", "领主符"));
            ClickTile(14);   // free land next to the base
            Assert.True(Until(() => Tile(14).UserID == Data.loginData.data.account));
            Assert.Equal(1, BeldeMexManager.MyChunkCount);   // it replaces the base
            // On the server the account owns plot 14 and BaseId is -1.
            lock (Server.State) Assert.Equal((Data.loginData.data.account, -1), (Server.State.Homeland.Map.Plots[14].Owner, Me.BaseId));
        }

        [Fact]
        public void OneBarIsOpenAtATimeAndAClickOutsideItClosesIt()
        {
            Enter(p => { });
            Do("click Canvas/SHBarManager/storeBtn");
            Do("click Canvas/SHBarManager/bagBtn");
            // Opening the bag closes the store, so only one bar list is active.
            Assert.True(Active(Bag + "/list") && !Active(Store + "/list"));
            var bar = Comp<SHBars>(Bag + "/list");
            // Presses and releases mouse button 0 with a 0.05 s frame after each, so the bar sees
            // both states.
            void LeftClick() { Input.SetMouseButton(0, true); EngineHost.Frame(0.05f); Input.SetMouseButton(0, false); EngineHost.Frame(0.05f); }
            // A click with the pointer over the bar keeps it open; after the pointer leaves, the
            // same click closes it.
            bar.OnPointerEnter(new PointerEventData(EventSystem.current));
            LeftClick();
            Assert.True(Active(Bag + "/list"));
            bar.OnPointerExit(new PointerEventData(EventSystem.current));
            LeftClick();
            Assert.False(Active(Bag + "/list"));
        }
    }
}
