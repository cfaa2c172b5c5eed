/*
 * Runs the game client through homeland attacks against the test server and scripted input. Each
 * test seeds the server state in the EnterHomeland callback, waits for the subject selection to
 * load, taps a plot, then answers or times out the quiz with Do clicks. Results are checked on
 * both sides: in the UI tree through Text, Active and Shown, and in Server.State, which is read
 * while holding its lock. Until polls a condition and yields a bool, so every wait is wrapped in
 * Assert.True.
 */
using System;
using System.Globalization;
using System.Linq;
using BeldeMex;
using ProgramServer;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Program.Tests
{
    /// <summary>Attacking a plot of the homeland with an "other subject" question (the base is plot 15; 14 is
    /// neutral next to it, 4 and 16 are 星河's, 16 with a shield).</summary>
    public class AttackTests : GameTest, IDisposable
    {
        /// <summary>
        /// The class lists IDisposable again, so a call through the interface reaches this method
        /// and not the hidden base Dispose, which it then calls after leaving the homeland.
        /// </summary>
        public new void Dispose()
        {
            LeaveHomeland();
            base.Dispose();
        }

        /// <summary>
        /// The embedded browser on the manager's browserImage shows each question page, and the
        /// tests read its Url to tell the question page from the answer page.
        /// </summary>
        static Browser Page => BeldeMexManager.Get.browserImage.GetComponent<Browser>();
        /// <summary>
        /// Path prefix of the gold and gem labels in the victory panel that carries rewards.
        /// </summary>
        const string Reward = Result + "/victoryObj/withRewardVictoryObj/";

        /// <summary>Answers the question on screen with the option given, or the right one.</summary>
        void Answer(string option = null)
        {
            Assert.True(Until(() => Shown(OtherMC)));
            // With no option given, it clicks the part of the page question's answer before the
            // first '|', so an answer of "B|C" clicks option B.
            Do($"click {OtherMC}/options/{option ?? PageQuestion().Answer.Split('|')[0]}");
            Do($"click {OtherMC}/okBtn");
        }

        [Fact]
        public void ARightAnswerDamagesThePlotAndTheSecondCapturesIt()
        {
            // Plot 4 starts at 100 HP, so the first right answer leaves 50 and the second brings
            // it to 0 and takes it.
            string me = EnterHomeland(p => { MathGrade1(p); Server.State.Homeland.Map.Plots[4].PresentHP = 100; });
            SelectionLoaded();
            AttackTile(4);
            Assert.True(Until(() => Shown(OtherMC)));
            // Either of the two questions MathGrade1 seeds, 2001 or 2002, may be drawn.
            Assert.Matches(@"^https://learning\.example/static/question/200[12]\.html$", Page.Url);
            // Energy drops by one as soon as the quiz opens.
            Assert.True(Until(() => Text("Canvas/SelfData/energyText") == "19/20"));
            Answer();
            Assert.True(Until(() => Active(Result + "/closeButton")));
            Assert.True(Active(Result + "/victoryObj") && !Active("Canvas/Browser"));
            // A right answer against an owned plot pays 50 gold and 5 gems and takes HP from 100
            // to 50.
            Assert.Equal(("×50", "×5", 50), (Text(Reward + "goldText"), Text(Reward + "gemText"), Tile(4).showData.PresentHP));
            Do($"click {Result}/closeButton");

            AttackTile(4);
            Answer();
            // The capture shows only once the tile's data refreshes, so this polls instead of
            // asserting at once.
            Assert.True(Until(() => Tile(4).showData.UserID == me));
            // The captured plot comes back at its full 200 HP, and the capture still pays 50 gold.
            Assert.Equal((200, 200, "×50"), (Tile(4).showData.HP, Tile(4).showData.PresentHP, Text(Reward + "goldText")));
            Assert.True(Until(() => Text("Canvas/SelfData/gemText") == "35"));   // 10 signed in, 5 for the hit, 20 for the capture
            Assert.Equal(1, BeldeMexManager.MyChunkCount);   // the first plot taken replaces the base
            // The tile keeps the novice buff as its ID followed by '&' and further data.
            Assert.StartsWith(Constants.noviceBuffID + "&", Tile(4).GetBuff(Constants.noviceBuffID));
            lock (Server.State)
            {
                var plot = Server.State.Homeland.Map.Plots[4];
                Assert.Equal((me, 200.0, "01"), (plot.Owner, plot.PresentHP, plot.Buffs.Single().Id));   // a novice's plot is protected
                Assert.Equal(1, Server.State.Homeland.Players["900001"].Offline.Last().Blocks);   // 星河 is away: told on return
                // Both right answers are recorded against this account.
                Assert.Equal(2, Server.State.Homeland.Answers.Count(a => a.Account == me && a.Right));
            }
            // Every logged answer carries the edition, grade and subject 2 that MathGrade1
            // selected.
            Assert.All(Logged(me), a => Assert.Equal(("人教版", "一年级", 2), (a.EditionName, a.GradeName, a.Subject)));
            // The draw order is not fixed, so both IDs are compared sorted.
            Assert.Equal(new[] { 2001, 2002 }, Logged(me).Select(a => a.TitleId).OrderBy(t => t));
        }

        [Fact]
        public void HpWithADecimalPointReadsTheSameUnderACommaLocale()
        {
            // The culture is saved here and restored in finally, so the comma locale never leaks
            // into the next test.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a device that writes 1,5
            try
            {
                EnterHomeland(p => { MathGrade1(p); Server.State.Homeland.Map.Plots[4].PresentHP = 100.4; });
                // Under de-DE a culture-bound double.Parse of "100.4" would read the dot as a
                // group separator and give 1004; the tile shows 100.
                Assert.Equal(100, Tile(4).showData.PresentHP);
                SelectionLoaded();
                AttackTile(4);
                Answer();
                Assert.True(Until(() => Active(Result + "/closeButton")));
                Assert.Equal(50, Tile(4).showData.PresentHP);   // the reply's 50.4
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void AWrongAnswerFailsAndShowsTheAnswer()
        {
            string me = EnterHomeland(MathGrade1);
            SelectionLoaded();
            AttackTile(14);
            Assert.True(Until(() => Shown(OtherMC)));
            var q = PageQuestion();
            // Picks A unless A is the right answer, then B, so the given answer is always wrong.
            Answer(q.Answer == "A" ? "B" : "A");
            Assert.True(Until(() => Text(OtherMC + "/answerText") == "正确答案：" + q.Answer));
            Assert.Equal($"https://learning.example/static/question/{q.TitleId}-answer.html", Page.Url);
            // While the correct answer is on screen, every button that could leave the dialog is
            // hidden.
            Assert.False(Active(OtherMC + "/okBtn") || Active(OtherMC + "/_CloseBtn") || Active(OtherMC + "/closeBtn"));
            Wait(3.1f);
            Do($"click {OtherMC}/closeBtn");
            Assert.False(Shown(OtherMC) || Shown(Quiz) || Shown(Result));
            // A wrong answer leaves the neutral plot at its full 200 HP, and the log holds a
            // single wrong answer with score 0.
            Assert.Equal(200, Tile(14).showData.PresentHP);
            Assert.Equal((false, 0), (Logged(me).Single().Right, Logged(me).Single().Score));
        }

        [Fact]
        public void NoEnergyAndANoviceShieldStopTheAttackWithTheirTips()
        {
            EnterHomeland(p =>
            {
                MathGrade1(p);
                (p.Energy, p.EnergyDay) = (0, HomelandWorld.Day(Now));
                // Buff 01 is the novice protection asserted in the capture test, here lasting an
                // hour from Now.
                Server.State.Homeland.Map.Plots[4].Buffs.Add(new PlotBuff { Id = "01", Until = Now + 3600 });
            });
            SelectionLoaded();
            AttackTile(14);
            Assert.True(Until(() => Text("Canvas/SHTipManager/contentText") == "能量值已经耗尽，休息一下，明天再来答题吧"));
            Do("click Canvas/SHTipManager/okBtnObj");
            // Energy is restored straight on the server so that the second tap gets past the
            // energy check and reaches the shield check.
            lock (Server.State) Server.State.Homeland.Players[Data.loginData.data.account].Energy = 5;
            AttackTile(4);
            Assert.True(Until(() => Text("Canvas/SHTipManager/contentText") == "这块土地有防护罩，不可以收购"));
            Assert.False(Shown(Quiz));
            // A tap stopped by the shield spends no energy: it is still 5.
            lock (Server.State) Assert.Equal(5, Server.State.Homeland.Players[Data.loginData.data.account].Energy);
        }

        [Fact]
        public void TimeRunningOutSubmitsAZeroAndSetsTheAnswer()
        {
            string me = EnterHomeland(p => Selection(p, 1, 1, 5, 1, "yw1", new[] { 5011 }));
            SelectionLoaded();
            AttackTile(14);
            // The timer shows 44 after its first tick, and the 46-second wait below lets it run
            // out.
            Assert.True(Until(() => Text(OtherMC + "/timeText") == "00:00:44"));
            WaitLong(46);
            Assert.False(Shown(OtherMC));
            Assert.True(Active(Result + "/defeatObj"));
            Assert.True(Until(() => Active(Result + "/closeButton")));
            Assert.Equal("正确答案：B", Text(OtherMC + "/answerText"));
            Assert.Equal("https://learning.example/static/question/1001.html", Page.Url);   // nothing chosen: no answer page
            var a = Logged(me).Single();
            // A timeout is logged as an empty answer with score 0, and the spent time is the
            // roughly 45 seconds the timer ran, give or take a second.
            Assert.Equal((1001, "", 0, false), (a.TitleId, a.Given, a.Score, a.Right));
            Assert.InRange(a.SpendTime, 45, 47);
        }

        [Fact]
        public void AFaultyQuestionIsReportedWhileTheTimerWaits()
        {
            string me = EnterHomeland(MathGrade1);
            SelectionLoaded();
            AttackTile(14);
            Assert.True(Until(() => Shown(OtherMC)));
            int id = PageQuestion().TitleId;
            Do($"click {OtherMC}/reportBtn");
            // The uploading tip appears at once, before the report reaches the server.
            Assert.Equal("正在上传", Text("Canvas/SHTipManager/contentText"));
            Assert.True(Until(() => Text("Canvas/SHTipManager/contentText") == "报错成功"));
            lock (Server.State) Assert.Contains((me, id), Server.State.WrongReports);
            // While the report tip is open the timer stands still, so it reads the same after five
            // seconds; it runs again only once the tip is dismissed.
            string time = Text(OtherMC + "/timeText");
            WaitLong(5);
            Assert.Equal(time, Text(OtherMC + "/timeText"));
            Do("click Canvas/SHTipManager/okBtnObj");
            WaitLong(5);
            Assert.NotEqual(time, Text(OtherMC + "/timeText"));
        }

        [Fact]
        public void AShieldTakesTheHitAndGemsDoubleUnderTheGemCard()
        {
            EnterHomeland(p => { MathGrade1(p); p.SelfBuffs["04"] = Now + 3600; });
            SelectionLoaded();
            AttackTile(16);
            Answer();
            Assert.True(Until(() => Active(Result + "/closeButton")));
            Assert.Equal(120, Tile(16).showData.PresentHP);
            // Under the tile's fourth child the objects are named type_rest, and after the hit
            // only the tree is left.
            Assert.Equal(new[] { "tree" }, Tile(16).transform.GetChild(3).Cast<Transform>().Select(t => t.name.Split('_')[0]));   // the shield is gone
            Assert.Equal("20", Text("Canvas/SelfData/gemText"));   // 10 signed in, 2 × 5 for the hit
            lock (Server.State) Assert.Empty(Server.State.Homeland.Map.Plots[16].Buffs);
        }

        [Fact]
        public void AGradeWithNoQuestionLeftIsDroppedFromTheDraw()
        {
            EnterHomeland(p =>
            {
                Selection(p, 2, 1, 4, 1, "sx1", new[] { 4011 });
                // Question 2001 marked as answered right leaves the selected unit with nothing to
                // draw.
                Server.State.Answers.Add(new ProgramServer.Answer { Account = p.Account, Subject = 2, TitleId = 2001, Right = true, Score = 100 });
            });
            SelectionLoaded();
            AttackTile(14);
            Assert.True(Until(() => Text("Canvas/SHTipManager/contentText") == "所选内容已完成，请重新选择"));
            // The exhausted grade is dropped from the client's draw list, which is then empty.
            Assert.Empty(OtherQuestionBankManager.Instance.otherConfigData.other);
            Assert.False(Shown(Quiz));
        }

        [Fact]
        public void ASubjectSavedUnderTwoStagesStillGivesAQuestion()
        {
            // The units under key (2, 1, 4) are deep-cloned to (2, 2, 4), so the subject is saved
            // under two stages and the draw must still find a question.
            EnterHomeland(p => { MathGrade1(p); var u = Server.State.ShelfOf(p.Account).Units; u[(2, 2, 4)] = u[(2, 1, 4)].DeepClone().AsArray(); });
            SelectionLoaded();
            AttackTile(14);
            Assert.True(Until(() => Shown(OtherMC)));
        }
    }
}
