using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ProgramPlayer;
using ProgramServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Each test starts from nothing: a fresh persistentDataPath, no objects, and the Player's scene
    /// built as the Player builds it. One server stand-in runs in-process for the whole run.
    /// </summary>
    public abstract partial class GameTest : IDisposable
    {
        protected static readonly GameServer Server = StartServer();
        static int nextPhone = 1000;
        protected readonly string DataDir;

        static GameServer StartServer()
        {
            var server = GameServer.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER", server.BaseUrl);
            return server;
        }

        protected GameTest()
        {
            EngineHost.Reset();
            ResetGameState();
            Photon.Pun.PhotonStandIn.Reset();
            lock (Server.State) Server.State.Homeland.Reset();
            DataDir = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("UNITY_DATA", DataDir);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        protected static string NewPhone() => "139" + Interlocked.Increment(ref nextPhone).ToString("00000000");

        protected void Start(string scene = Scenes.First)
        {
            Player.Start(scene);
            EngineHost.Frame(0.05f);
        }

        /// <summary>Runs one Player command.</summary>
        protected static void Do(string command) => Commands.Run(command, Wait);

        /// <summary>The path that show prints for an object: a repeated name with its "#n".</summary>
        protected static string PathOf(GameObject go)
            => go.transform.parent == null ? Commands.Step(go) : PathOf(go.transform.parent.gameObject) + "/" + Commands.Step(go);

        /// <summary>Runs game frames for a span of game time.</summary>
        protected static void Wait(float seconds)
        {
            for (float t = 0; t < seconds && !EngineHost.HasQuit; t += 0.05f) EngineHost.Frame(0.05f);
        }

        /// <summary>Runs frames until the condition holds (web replies arrive in real time); frames of 0 s hold game time.</summary>
        protected static bool Until(Func<bool> done, double realSeconds = 20, float frame = 0.05f)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < realSeconds)
            {
                if (done()) return true;
                if (EngineHost.HasQuit) break;
                EngineHost.Frame(frame);
                Thread.Sleep(1);
            }
            return done();
        }

        protected static GameObject Obj(string path) => Commands.Find(path);
        protected static bool Active(string path) => Obj(path).activeInHierarchy;
        protected static string Text(string path)
        {
            var go = Obj(path);
            if (go.TryGetComponent<InputField>(out var input)) return input.text;
            if (go.TryGetComponent<TMP_InputField>(out var tmpInput)) return tmpInput.text;
            if (go.TryGetComponent<TMP_Text>(out var tmp)) return tmp.text;
            var texts = go.GetComponentsInChildren<Text>(true);
            return texts.Length > 0 ? texts[0].text : null;
        }

        /// <summary>Registers an account through the server's own sign-up route; returns (account, password).</summary>
        protected static (string account, string phone) Register(string password = "abc12345")
        {
            string phone = NewPhone();
            lock (Server.State)
            {
                var account = (Server.State.NextAccount++).ToString();
                Server.State.Users[account] = new User
                {
                    Account = account, Phone = phone, Username = "u" + account, PasswordMd5 = Reply.Md5(password),
                    Grade = "三年级", Province = "北京市", City = "北京市", County = "海淀区",
                };
                return (account, phone);
            }
        }
    }
}
