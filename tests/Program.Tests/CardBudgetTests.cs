/*
 * Checks two card limits end to end: it grants cards on the test server, then drives login and
 * play, once for a HIGHVIP learning-time budget used up across a restart and once for a demo
 * account's evaluation quota counting down to the used-up dialog.
 */
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>What a test's grant may set on a card: the HIGHVIP card's learning time and the demo accounts' quota.</summary>
    public class CardBudgetTests : GameTest
    {
        [Fact]
        public void ASessionPastTheHighVipBudgetStopsTheNextLoginAtTheNoTimeBar()
        {
            var (account, _) = Register();
            // The card is given a budget of 5, which the six-second session below uses up.
            Server.GrantCard(account, "HIGHVIP", InDays(1), 5);
            Start();
            EnterPKMain(account, "abc12345");
            Wait(6);
            Do("quit");
            Do("click \"Global Control/OkBtn\"");
            Assert.True(Until(() => EngineHost.HasQuit));

            Restart();
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Active("Canvas/PKLogin/Bar_NoHint")));
            Assert.False(Active("Canvas/LoadingPanel"));
        }

        [Fact]
        public void ADemoAccountsEvaluationsCountItsQuotaDownToTheUsedUpDialog()
        {
            var (account, _) = Register();
            Server.GrantCard(account, "ENGLISH", InDays(1));
            Server.GrantDemoQuota(account, 2);
            Start();
            LogInAs(account, "abc12345");
            // Until demo login is opened, the demo account is refused at login.
            Assert.True(Until(() => Text("Canvas/PKLogin/Bar_Hint") == "该账号不允许登录"));
            Server.OpenDemoLogin();
            try
            {
                EnterPKMain(account, "abc12345");
                Mic(Recording("apple", false, "apple"));
                Do("call Canvas/VoiceModule SpeechPractice.Practise apple");
                var card = Server.State.Users[account].Cards.Find(c => c.Id == "AI_DEMO");
                // Each recording spends one evaluation, so the quota of 2 goes to 1 and then to 0.
                for (int left = 1; left >= 0; left--)
                {
                    Do("click Canvas/VoiceModule/RecordPie/recordButton");
                    Assert.True(Until(() => { lock (Server.State) return card.CountRemain == left; }));
                }
                var text = CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>();
                Assert.True(Until(() => text.text == "您的评测次数已经用完。"), text.text);
                // Both evaluations are logged as call records.
                lock (Server.State) Assert.Equal(2, Server.State.Users[account].CallRecords.Count);
            }
            finally { Server.OpenDemoLogin(false); Mic(null); }
        }
    }
}
