using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using ProgramPlayer;
using ProgramServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Helpers of the PK tests: a carded user's way into PKMain and the hall, list rows, PK results.</summary>
    public abstract partial class GameTest
    {
        protected const string Menu = "Canvas/PKMenu", Hall = "Canvas/Hall";

        protected static string NewPKUser(params string[] cards)
        {
            var (account, _) = Register();
            foreach (var card in cards) Server.GrantCard(account, card, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600);
            return account;
        }

        /// <summary>Logs in for real (the card gate) and the loading panel opens PKMain.</summary>
        protected void EnterPKMain(string account)
        {
            Start();
            EnterPKMain(account, "abc12345");
            Assert.True(Until(() => Obj(Menu + "/Btn_Begin").GetComponent<Button>().interactable));
        }

        /// <summary>PKMain, then the PK menu's begin button into the hall, connected and in its lobby.</summary>
        protected void EnterHall(string account)
        {
            EnterPKMain(account);
            Do($"click {Menu}/Btn_Begin");
            Assert.True(Until(() => PhotonNetwork.InLobby && Obj(Hall + "/selectGamePanelObj/Games/PKCar").GetComponent<Button>().interactable));
        }

        /// <summary>The active rows of a list (its children), in order.</summary>
        protected static GameObject[] Rows(string list) => Obj(list).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();

        /// <summary>The click command on a row among copies of the same name.</summary>
        protected static void Press(GameObject row) => Do("click " + PathOf(row));

        /// <summary>Runs frames until the scene is loaded.</summary>
        protected static bool Reached(string scene) => Until(() => SceneManager.GetActiveScene().name == scene);

        protected static void AddSolo(string account, string game, int score, long time)
        {
            lock (Server.State) Server.State.PkSolos.Add(new PkSolo { Account = account, Nickname = "u" + account, GameID = game, Score = score, StartTime = time });
        }

        protected static void AddTeam(string account, string game, int score, long time)
        {
            lock (Server.State) Server.State.PkTeams.Add(new PkTeam { GameID = game, IdRooms = "r" + account, StartTime = time, Member =
                { new PkMember { Account = account, Nickname = "u" + account, Score = score }, new PkMember { Account = "900003", Nickname = "小丽", Score = 100 } } });
        }

        protected static void RemovePK(string account)
        {
            lock (Server.State)
            {
                Server.State.PkSolos.RemoveAll(s => s.Account == account);
                Server.State.PkTeams.RemoveAll(t => t.Member.Any(m => m.Account == account));
            }
        }
    }
}
