using System;
using System.Linq;
using BeldeMex;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using ProgramServer;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Entering the homeland (BeldeMex) as the PK hall leads there, and reading its map.</summary>
    public abstract partial class GameTest
    {
        protected const string WorldRoom = "BeldeMex-1";
        protected static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// The real way in: a new user with a granted card logs in, PKMain, the PK hall, the homeland's
        /// game (SaveUserStatus opens the session, the world list), world 1 entered (InitWord,
        /// WorldBase_url, BeldeMexReset, room "BeldeMex-1"), BeldeMex loaded. <paramref name="seed"/>
        /// sets the player's world state before (what earlier sessions left), <paramref name="account"/> a
        /// user the test registered (else a new one with an English card); without
        /// <paramref name="session"/> the hall's session has ended before the map asks for it.
        /// </summary>
        protected string EnterHomeland(Action<HomelandPlayer> seed = null, bool session = true, bool waitForMap = true, string account = null)
        {
            PhotonStandIn.Reset();   // a new run of the game (a test may enter twice)
            Input.SetMousePosition(new Vector3(640, 360, 0));
            account ??= NewPKUser("ENGLISH");
            lock (Server.State)
            {
                var player = Server.State.Homeland.Player(account, Server.State.Now());
                player.BaseId = 15;
                seed?.Invoke(player);
            }
            EnterHall(account);
            Do($"click {Hall}/selectGamePanelObj/Games/BeldeMex");
            Assert.True(Until(() => Active(Hall + "/pkServerCtrl")));
            if (!session) lock (Server.State) Server.State.LoginIds.Remove(Data.BeldeMex_LoginID);
            Press(Rows(Hall + "/pkServerCtrl/Worlds")[0]);
            Do($"click {Hall}/pkServerCtrl/Btn_Enter");
            Assert.True(Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BeldeMex"));
            Assert.Equal(WorldRoom, PhotonNetwork.CurrentRoom.Name);
            if (waitForMap) Assert.True(Until(() => !Active("Canvas/Load"), 60));
            return account;
        }

        /// <summary>Enters again from the map (as the rebirth tip's OK does): the scene is loaded anew.</summary>
        protected static void Reenter()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("BeldeMex");
            EngineHost.Frame(0.05f);
            Assert.True(Until(() => !Active("Canvas/Load"), 60));
        }

        /// <summary>Another player of the world joins the room (星河 owns plots 4, 16, 17, 29).</summary>
        protected static Player OtherPlayerJoins(string account = "900001", string username = "星河")
            => PhotonStandIn.AddPlayer(WorldRoom, Guid.NewGuid().ToString(), username + "-" + account,
                new Hashtable { { Constants.PLAYER_ACCOUNT, account }, { Constants.PLAYER_USERNAME, username } });

        /// <summary>The tile key ("X_Y") of a plot in Resources/MapData (12 columns, odd rows half a plot right).</summary>
        protected static string Cell(int sid)
        {
            int row = (sid - 1) / 12, col = (sid - 1) % 12;
            return (col * 100 + (row % 2 == 1 ? 50 : 0)) + "_" + (-85 * row);
        }

        /// <summary>The tile view drawn for a plot, or null when it is not on the map.</summary>
        protected static SHChunk Tile(int sid) => BeldeMexManager.Get.GetArea(Cell(sid));

        /// <summary>A left click on a tile with the mouse command.</summary>
        protected static void ClickTile(int sid) => Do("mouse " + PathOf(Tile(sid).gameObject));

        /// <summary>Game time in one-second frames, a little real time each for web replies.</summary>
        protected static void WaitLong(float seconds)
        {
            // 10 ms of real time a game second, so a web request made in a frame reaches the server
            // (which stamps it with game time) before many more game seconds have gone by.
            for (float t = 0; t < seconds; t += 1) { EngineHost.Frame(1); System.Threading.Thread.Sleep(10); }
        }

        protected static T Comp<T>(string path) => Obj(path).GetComponents<T>().First();
    }
}
