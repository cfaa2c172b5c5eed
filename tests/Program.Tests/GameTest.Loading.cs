using System;
using ProgramServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public abstract partial class GameTest
    {
        /// <summary>
        /// The game's static session state back to a fresh start of the program (each test is one run):
        /// login flags, session time, the portrait, the open bundles, the engine keys.
        /// </summary>
        static void ResetGameState()
        {
            Director.isLogin = false;
            Data.runTime = 0;
            Data.IsSubject = Data.IsAiLayer = Data.IsLeftTime = false;
            Data.loginData = null;
            Constants.isToB = true;
            CoreEngine.isQuit = false;
            CoreEngine.isClose = true;
            CoreEngine.isDele = false;
            WebTools.UserPortrait = null;
            AssetbundleManager.BookListBundle?.Unload(true);
            AssetbundleManager.WordBundle?.Unload(true);
            AssetbundleManager.BookListBundle = AssetbundleManager.WordBundle = null;
            SSoundEngine.appKey = SSoundEngine.secretKey = "";
            Chivox.warrantId = "";
            (Data.IsInBeldeMex, Data.BeldeMex_LoginID, Constants.WorldBase_url) = (false, -1, null);   // a homeland run's
        }

        /// <summary>Types the account and password into the login scene's form and clicks login.</summary>
        protected void LogInAs(string account, string password)
        {
            const string login = "Canvas/PKLogin";
            Obj(login + "/Bar_Hint").GetComponent<UnityEngine.UI.Text>().text = "";
            Do($"type {login}/passWordObj/userName {account}");
            Do($"type {login}/passWordObj/passWord {password}");
            Do("key Return");
        }

        protected static bool InScene(string name) => SceneManager.GetActiveScene().name == name;

        /// <summary>A new run of the program on the same persistentDataPath: nothing kept but the files.</summary>
        protected void Restart()
        {
            EngineHost.Reset();
            ResetGameState();
            Start();
        }

        /// <summary>
        /// Registers an account (<paramref name="setUp"/> may change it first, e.g. its school), grants it
        /// the ENGLISH card for a day by the test's own call, starts the Login scene and enters PKMain.
        /// Returns the account.
        /// </summary>
        protected string LogInToPKMain(string password = "abc12345", Action<User> setUp = null, Action whileLoading = null)
        {
            var (account, _) = Register(password);
            if (setUp != null) lock (Server.State) setUp(Server.State.Users[account]);
            Server.GrantCard(account, "ENGLISH", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 24 * 3600);
            Start();
            EnterPKMain(account, password, whileLoading);
            return account;
        }

        /// <summary>
        /// From the Login scene: logs in and runs the loading panel until PKMain is built and started;
        /// <paramref name="whileLoading"/> runs each frame the loading panel is up.
        /// </summary>
        protected void EnterPKMain(string account, string password, Action whileLoading = null)
        {
            LogInAs(account, password);
            if (!Until(() => Active("Canvas/LoadingPanel")))
                Assert.Fail("the login did not pass the card gate: " + Text("Canvas/PKLogin/Bar_Hint"));
            if (!Until(() => { if (InScene("PKMain")) return true; whileLoading?.Invoke(); return false; }, 60))
                Assert.Fail("the loading panel did not open PKMain: " + Text("Canvas/LoadingPanel/updateTipText"));
            Wait(0.1f);
        }
    }
}
