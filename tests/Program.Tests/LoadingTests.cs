/*
 * Follows a logged-in player from the card gate through the loading panel into PKMain. It checks
 * the downloads the server records, the files left in the data directory and what the game then
 * reads from them. It also covers the session time limit and the SQLTest component. DownloadsSince
 * and DownloadCount read the server's download list under its lock, so a test can note the count
 * before a run and see only the later requests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Issue 4: from the card gate through the loading panel into PKMain; the session time limit; SQLTest.</summary>
    public class LoadingTests : GameTest
    {
        const string Panel = "Canvas/LoadingPanel";

        List<string> DownloadsSince(int count)
        {
            lock (Server.State) return Server.State.Downloaded.Skip(count).ToList();
        }

        int DownloadCount()
        {
            lock (Server.State) return Server.State.Downloaded.Count;
        }

        [Fact]
        public void LoadingDownloadsTheFilesOpensTheDatabaseAndOpensPKMain()
        {
            // The sets collect every text the panel showed while loading, because the texts change
            // faster than a single check afterwards could catch.
            var tips = new HashSet<string>();
            var percents = new HashSet<string>();
            LogInToPKMain(whileLoading: () =>
            {
                tips.Add(Text(Panel + "/updateTipText"));
                percents.Add(Text(Panel + "/Progress/progressText"));
            });

            Assert.Contains("正在更新资源，请稍等...", tips);
            Assert.Contains("下载完成，准备进入游戏", tips);
            Assert.Contains("100%", percents);
            foreach (var f in new[] { "AI/word.ab", "AI/AI.db", "AI/books.ab", "VersionData.json", "SSound/eval/readme.txt" })
                Assert.True(File.Exists(Path.Combine(DataDir, f)), f);
            // Only the sound archive's contents remain in the data directory, not the zip itself.
            Assert.False(File.Exists(Path.Combine(DataDir, "SSound/SSound.zip")));
            // The opened database, the book bundle and the word bundle (M9) as the game reads them.
            Assert.Equal(new[] { "I have a book.", "It is a good book." }, Data.FindParagraphData("p0302").sentences);
            Assert.Equal(2, Data.PK_LoadBookData("English", "PEP", 3).units.Count);
            Assert.Equal(0.5f, AssetbundleManager.WordBundle.LoadAsset<AudioClip>("apple").length, 2);
            Assert.Equal("apple", Data.FindWord("apple").word);
            Assert.NotEqual("", Chivox.warrantId);
            Assert.True(Director.isLogin);
        }

        [Fact]
        public void ASecondRunDownloadsOnlyWhatChanged()
        {
            string account = LogInToPKMain();
            int first = DownloadCount();
            // Bumping books to 2 on the server must make the second run fetch the version file,
            // books.ab and the sound version file, and nothing else.
            lock (Server.State) Server.State.DownloadVersions["books"] = "2";
            try
            {
                Restart();
                EnterPKMain(account, "abc12345");
                Assert.Equal(new[] { "VersionData.json", "books.ab", "SSound_Version.json" }, DownloadsSince(first));
                Assert.Equal("2", Data.FindVersion("books").version);
            }
            finally { lock (Server.State) Server.State.DownloadVersions["books"] = "1"; }
        }

        [Fact]
        public void SQLTestLogsTheSentencesItFindsInTheDatabase()
        {
            LogInToPKMain();
            var logged = new List<string>();
            Application.logMessageReceived += (text, trace, type) => logged.Add(text);
            Do("add SQLTest");
            Wait(0.1f);
            Assert.Contains("Open the window, please.|The cat sits by the window.", logged);
            Assert.DoesNotContain(logged, l => l.Contains("I have a book."));
        }

        [Fact]
        public void TheSessionTimeLimitCountsDownThenQuits()
        {
            string account = LogInToPKMain();
            // span carries runTime one second past HintTime, so the hint panel has appeared by the
            // end of the wait.
            float start = Data.runTime, span = Constants.HintTime - start + 1;
            Wait(span);
            Assert.InRange(Data.runTime - start, span - 0.1f, span + 0.1f); // counted once (M10)
            Assert.StartsWith("4:5", Text("Canvas/HintPanel(Clone)/timeText"));
            Do("call Canvas/HintPanel(Clone) HintPanel.onButtonClicked");
            Assert.False(CoreEngine.isClose);

            // Waits until 0.1 s past MaxTime. The quit dialog is up, but the game has not quit.
            Wait(Constants.MaxTime - Data.runTime + 0.1f);
            var quitPanel = Obj("Global Control").GetComponent<CanvasGroup>();
            Assert.False(EngineHost.HasQuit);
            Assert.Equal(1, quitPanel.alpha);
            Assert.Equal("是否确认退出？", Text("Global Control/contentText"));
            Do("click \"Global Control/CancleBtn\"");
            Wait(0.1f);
            Assert.Equal(1, quitPanel.alpha); // the limit stays in force
            Do("click \"Global Control/OkBtn\"");
            Assert.True(Until(() => EngineHost.HasQuit));
            // Quitting reports the session time to the server, and it must be at least MaxTime.
            lock (Server.State) Assert.True(Server.State.Users[account].SessionSeconds >= Constants.MaxTime);
        }
    }
}
