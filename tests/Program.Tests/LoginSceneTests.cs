/*
 * Exercises the login scene against the in-process server. It covers sign-up and its validation
 * hints, password and SMS-code login, the card gate, an unreachable server and the lock after
 * three failures. It also covers activation codes, the DebugPanel region builder, update notices,
 * the full-screen setting, quitting and the log file. Register returns a new account and its
 * phone, Start opens the scene, and LogInAs submits the password form. Tests that point
 * GAME_SERVER elsewhere or change the server's version record restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The login scene's jobs, driven through the Player's commands with the server in-process.</summary>
    public class LoginSceneTests : GameTest
    {
        const string SignUp = "Canvas/SignUpPanel";
        const string Login = "Canvas/PKLogin";

        /// <summary>
        /// Types the five text fields and picks fixed entries in the grade list and the three
        /// region lists, so only the arguments vary between attempts.
        /// </summary>
        void FillSignUp(string name, string phone, string code, string password, string password1)
        {
            Do($"type {SignUp}/userName {name}");
            Do($"type {SignUp}/phone {phone}");
            Do($"type {SignUp}/code {code}");
            Do($"type {SignUp}/password {password}");
            Do($"type {SignUp}/password1 {password1}");
            Do($"select {SignUp}/gradeDrop 3");
            Do($"select {SignUp}/dropList1 2");
            Do($"select {SignUp}/dropList2 1");
            Do($"select {SignUp}/dropList3 1");
        }

        string SignUpHintAfterYes()
        {
            // The hint is blanked first, so the wait below ends on the new hint rather than one
            // left over from the previous attempt.
            Obj(SignUp + "/Bar_Hint").GetComponents<UnityEngine.UI.Text>()[0].text = "";
            Do($"call {SignUp} SignUpPanelCtrl.onYesButtonClicked");
            // An attempt ends with either a hint text or the yesHint success marker.
            Assert.True(Until(() => Text(SignUp + "/Bar_Hint") != "" || Active(SignUp + "/yesHint")));
            return Text(SignUp + "/Bar_Hint");
        }

        [Fact]
        public void RegisterFillsTheLoginFormWithTheNewAccount()
        {
            Start();
            string phone = NewPhone();
            Do($"type {SignUp}/phone {phone}");
            // Requesting a code starts the countdown on the button. The code itself is read back
            // from the server.
            Do($"call {SignUp} SignUpPanelCtrl.OnGetCodeButtonClicked");
            Assert.True(Until(() => Text(SignUp + "/codeText").StartsWith("发送验证码(")));
            FillSignUp("小明", phone, Server.LastSmsCode(phone), "abc12345", "abc12345");
            // Leaves the login panel on its phone form, so the checks below show that sign-up
            // switched it to the password form and filled it.
            Do($"call {Login} PKLogin.ChangeObj False");

            SignUpHintAfterYes();

            Assert.True(Active(SignUp + "/yesHint"));
            string account;
            lock (Server.State) account = Server.State.ByPhone(phone).Account;
            Assert.Equal(account, Text(Login + "/passWordObj/userName"));
            Assert.Equal("abc12345", Text(Login + "/passWordObj/passWord"));
            Assert.True(Active(Login + "/passWordObj"));
            Assert.False(Active(Login + "/phoneObj"));
        }

        [Fact]
        public void RegisterRefusesBannedNamesWeakPasswordsMismatchesAndWrongCodes()
        {
            Start();
            string phone = NewPhone();
            // The same phone and a code that is not the sent one are reused each time. Each fault
            // is caught in turn, ending with the code error, and no account is created.
            FillSignUp("笨蛋", phone, "000000", "abc12345", "abc12345");
            Assert.Equal("用户名包含敏感词", SignUpHintAfterYes());
            FillSignUp("小红", phone, "000000", "abcdefgh", "abcdefgh");
            Assert.Equal("需要包含字母和数字", SignUpHintAfterYes());
            FillSignUp("小红", phone, "000000", "abc12345", "abc12346");
            Assert.Equal("两次输入的密码不一致", SignUpHintAfterYes());
            FillSignUp("小红", phone, "000000", "abc12345", "abc12345");
            Assert.Equal("短信验证码错误", SignUpHintAfterYes());
            lock (Server.State) Assert.Null(Server.State.ByPhone(phone));
        }

        [Fact]
        public void PasswordLoginWithoutACardStopsAtTheGate()
        {
            var (account, _) = Register();
            Start();
            // A wrong password gives the account-or-password hint. The right one, without a card,
            // shows the no-card bar instead of loading.
            LogInAs(account, "wrong999");
            Assert.True(Until(() => Text(Login + "/Bar_Hint") == "账号或密码错误"));
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Active(Login + "/Bar_NoHint")));
            Assert.False(Active("Canvas/LoadingPanel"));
        }

        [Fact]
        public void AGrantedCardOpensTheLoadingPanel()
        {
            var (account, _) = Register();
            // A card valid for an hour lets the login go on to loading.
            Server.GrantCard(account, "ENGLISH", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600);
            Start();
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Active("Canvas/LoadingPanel")));
            Assert.False(Active(Login + "/Bar_NoHint"));
        }

        [Fact]
        public void ANetworkErrorOnLoginTakesTheSpinnerAway()
        {
            Start();
            // Nothing listens on port 1 of localhost, so the request fails, the network error
            // shows and the spinner goes away.
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");   // no server there
            try
            {
                LogInAs("100001", "abc12345");
                Assert.True(Until(() => Text(Login + "/Bar_Hint") == "网路错误"));
                Assert.False(Active(Login + "/loadingImage"));
            }
            finally { Environment.SetEnvironmentVariable("GAME_SERVER", Server.BaseUrl); }
        }

        [Fact]
        public void ThreeFailedLoginsLockInputForThirtySeconds()
        {
            var (account, _) = Register();
            Start();
            for (int i = 0; i < 3; i++)
            {
                LogInAs(account, "wrong999");
                Assert.True(Until(() => Text(Login + "/Bar_Hint") == "账号或密码错误"));
            }
            // After the third failure, loadingImage shows a retry-later text. Thirty-one seconds
            // then clears the 30-second lock.
            Assert.True(Until(() => Active(Login + "/loadingImage") && Text(Login + "/loadingImage").StartsWith("请稍后再试")));
            Wait(31);
            Assert.False(Active(Login + "/loadingImage"));
        }

        [Fact]
        public void PhoneLoginChecksTheSmsCode()
        {
            var (_, phone) = Register();
            Start();
            Do($"call {Login} PKLogin.ChangeObj False");
            Do($"type {Login}/phoneObj/phone {phone}");
            Do($"call {Login} PKLogin.OnGetCodeButtonClicked");
            // The wait is for both the code stored on the server and the countdown on the button.
            Assert.True(Until(() => Server.LastSmsCode(phone) != null && Text(Login + "/phoneObj/codeText").StartsWith("发送验证码(")));
            Do($"type {Login}/phoneObj/code 000000");
            Do($"call {Login} PKLogin.Click");
            Assert.True(Until(() => Text(Login + "/Bar_Hint") == "验证码错误"));
            Do($"type {Login}/phoneObj/code {Server.LastSmsCode(phone)}");
            Do($"call {Login} PKLogin.Click");
            Assert.True(Until(() => Active(Login + "/Bar_NoHint")));
        }

        [Fact]
        public void ActivationCodesAreRefused()
        {
            var (account, _) = Register();
            Start();
            Assert.False(Active("Canvas/CodePanel"));
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Active(Login + "/Bar_NoHint")));
            Do($"click {Login}/Bar_NoHint/Btn_Code");
            Do("type Canvas/CodePanel/code ABCD-1234");
            Do("call Canvas/CodePanel CodePanel.Click");
            // The failure text appears on the no-card bar, and the code panel's success bar stays
            // hidden.
            Assert.True(Until(() => Text(Login + "/Bar_NoHint") == "激活失败，序列号错误"));
            Assert.False(Active("Canvas/CodePanel/Bar_YesHint"));
        }

        [Fact]
        public void DebugPanelLogsAProvinceWithItsCitiesAndCounties()
        {
            Start();
            var logged = new List<string>();
            // Every logged line is collected; the last one after the debug call is the province as
            // JSON.
            Application.logMessageReceived += (text, trace, type) => logged.Add(text);
            Do("add DebugPanel");
            Do("type DebugPanel/inputField 广东省");
            Do("call DebugPanel DebugPanel.provinceButton");
            // Tabs separate several names in one entry. Each regionButton call fills the next
            // city: the first gives two counties to the first city, and the second gives one to
            // the second city.
            Do("type DebugPanel/inputField 广州市\t深圳市");
            Do("call DebugPanel DebugPanel.cityButton");
            Do("type DebugPanel/inputField 天河区\t越秀区");
            Do("call DebugPanel DebugPanel.regionButton");
            Do("type DebugPanel/inputField 南山区");
            Do("call DebugPanel DebugPanel.regionButton");
            Do("call DebugPanel DebugPanel.debug");
            var province = JsonUtility.FromJson<ProvinceData>(logged.Last());
            Assert.Equal("广东省: 广州市 天河区,越秀区; 深圳市 南山区",
                province.provinceName + ": " + string.Join("; ", province.cityDatas.Select(c => c.cityName + " " + string.Join(",", c.countyList))));

            Do("type DebugPanel/inputField 海南省"); // names one per line
            Do("call DebugPanel DebugPanel.provinceButton");
            Do("type DebugPanel/inputField 海口市\n三亚市");
            Do("call DebugPanel DebugPanel.cityButton");
            Do("type DebugPanel/inputField 秀英区\n龙华区");
            Do("call DebugPanel DebugPanel.regionButton");
            Do("call DebugPanel DebugPanel.debug");
            province = JsonUtility.FromJson<ProvinceData>(logged.Last());
            Assert.Equal(new[] { "海口市", "三亚市" }, province.cityDatas.Select(c => c.cityName));
            Assert.Equal(new[] { "秀英区", "龙华区" }, province.cityDatas[0].countyList);
        }

        [Fact]
        public void VersionCheckShowsTheUpdateNotice()
        {
            // A server version above the app's, with a notice text, shows the update bar with both
            // buttons.
            lock (Server.State) { Server.State.Version["version"] = "2.0.0"; Server.State.Version["link"] = "新版本上线"; }
            try
            {
                Start();
                Assert.True(Until(() => Active("Canvas/PKUpdate/UpdateBar")));
                Assert.Equal("新版本上线", Text("Canvas/PKUpdate/UpEssay"));
                Assert.True(Active("Canvas/PKUpdate/Btn_Update"));
                Assert.True(Active("Canvas/PKUpdate/Btn_Close"));
                Do("click Canvas/PKUpdate/Btn_Close");
                Assert.False(Active("Canvas/PKUpdate/UpdateBar"));

                EngineHost.Reset();   // 1.2.10 is older than 1.3.0, part by part
                Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "1.2.10");
                lock (Server.State) Server.State.Version["version"] = "1.3.0";
                Start();
                Assert.True(Until(() => Active("Canvas/PKUpdate/UpdateBar")));
                Assert.True(Active("Canvas/PKUpdate/Btn_Update"));
            }
            finally
            {
                // The app version override and the server's version record go back to their
                // defaults.
                Environment.SetEnvironmentVariable("UNITY_APP_VERSION", null);
                lock (Server.State) { Server.State.Version["version"] = "1.0.0"; Server.State.Version["link"] = "-1"; }
            }
        }

        [Fact]
        public void AnUpdateDueWithinTenMinutesShowsTheStickBar()
        {
            // Five minutes ahead falls within the ten-minute window that shows the stick bar.
            long soon = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 300;
            lock (Server.State) Server.State.Version["nextUpdateDate"] = soon;
            try
            {
                Start();
                Assert.True(Until(() => Active("Canvas/PKUpdate/Bars/StickBar")));
            }
            finally { lock (Server.State) Server.State.Version["nextUpdateDate"] = -1; }
        }

        [Fact]
        public void FullScreenChoiceIsKeptAcrossRuns()
        {
            Start();
            Do($"click {Login}/fullScreenToggle");
            Assert.True(Screen.fullScreen);
            Assert.Equal("True", PlayerPrefs.GetString("fullscreen"));
            // After a reset and a fresh start, the toggle reads the saved choice back.
            EngineHost.Reset();
            Start();
            Assert.True(Obj(Login + "/fullScreenToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
        }

        [Fact]
        public void QuitAsksFirstThenReportsTheSessionTime()
        {
            var (account, _) = Register();
            Server.GrantCard(account, "ENGLISH", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600);
            Start();
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Active("Canvas/LoadingPanel")));
            // Set by hand, so the quit counts as happening after login and has a session time of
            // 42.5 s to report.
            Director.isLogin = true;
            Data.runTime = 42.5f;
            var panel = Obj("Global Control").GetComponent<CanvasGroup>();

            Do("quit");
            Assert.False(EngineHost.HasQuit);
            Assert.Equal(1, panel.alpha);
            Assert.Equal("是否确认退出？", Text("Global Control/contentText"));
            Do("click \"Global Control/CancleBtn\"");
            Assert.Equal(0, panel.alpha);

            Do("quit");
            Do("click \"Global Control/OkBtn\"");
            Assert.True(Until(() => EngineHost.HasQuit));
            // The server receives at least the 42 whole seconds.
            lock (Server.State) Assert.True(Server.State.Users[account].SessionSeconds >= 42);
        }

        [Fact]
        public void QuitBeforeLoginEndsAtOnce()
        {
            Start();
            Do("quit");
            // Before login, quit does not ask for confirmation.
            Assert.True(EngineHost.HasQuit);
        }

        [Fact]
        public void EveryLogLineGoesToTheLogFile()
        {
            Start();
            Debug.Log("a line for the log file");
            // The log file in the data directory must hold both a line the game writes at start
            // and the line this test logged.
            string log = File.ReadAllText(Path.Combine(DataDir, "output.txt"));
            Assert.Contains("注册离开程序的事件", log);
            Assert.Contains("a line for the log file", log);
        }
    }
}
