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
        /// Logs a new user in for real with a granted card into PKMain, then sets only what the PK hall and the world
        /// choice would leave: SaveUserStatus's session (login_id), world 1's host as WorldBase_url, the
        /// world's Photon room joined as EnterBeldeMex joins it; OnJoinedRoom marks IsInBeldeMex and loads
        /// BeldeMex. <paramref name="seed"/> sets the player's world state (what earlier sessions left).
        /// </summary>
        protected string EnterHomeland(Action<HomelandPlayer> seed = null, bool session = true, bool waitForMap = true)
        {
            PhotonStandIn.Reset();
            Input.SetMousePosition(new Vector3(640, 360, 0));
            var (account, _) = Register();
            Server.GrantCard(account, "ENGLISH", Now + 3600);
            Start();
            EnterPKMain(account, "abc12345");   // the loading panel's work done (Data.Init: the master word list)

            lock (Server.State)
            {
                Data.BeldeMex_LoginID = session ? Server.State.OpenSession(account) : -1;
                var player = Server.State.Homeland.Player(account, Server.State.Now());
                player.BaseId = 15;
                seed?.Invoke(player);
            }
            Constants.WorldBase_url = HomelandWorld.Host;

            PhotonNetwork.ConnectUsingSettings(new AppSettings { Server = "203.0.113.10", Port = 5055, UseNameServer = false });
            Assert.True(Until(() => PhotonNetwork.JoinLobby()));   // accepted once on the master server
            Assert.True(Until(() => PhotonNetwork.InLobby));
            PhotonNetwork.LocalPlayer.CustomProperties = new Hashtable
            {
                { Constants.PLAYER_ACCOUNT, Data.loginData.data.account },
                { Constants.PLAYER_USERNAME, Data.loginData.data.username },
                { Constants.PLAYER_AVATAR, Data.loginData.data.avatar },
            };
            PhotonNetwork.JoinOrCreateRoom(WorldRoom, new RoomOptions { MaxPlayers = 0, PublishUserId = true }, PhotonNetwork.CurrentLobby);
            Assert.True(Until(() => PhotonNetwork.InRoom));
            Data.IsInBeldeMex = true;
            PhotonNetwork.LoadLevel("BeldeMex");
            EngineHost.Frame(0.05f);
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

        /// <summary>A left click on a tile: the pointer over it, the button down and up (Unity's mouse messages).</summary>
        protected static void ClickTile(int sid)
        {
            Input.SetMouseOver(Tile(sid).gameObject);
            Input.SetMousePosition(new Vector3(640, 360, 0));
            EngineHost.Frame(0.05f);
            Input.SetMouseButton(0, true);
            EngineHost.Frame(0.05f);
            Input.SetMouseButton(0, false);
            EngineHost.Frame(0.05f);
            Input.SetMouseOver(null);
        }

        /// <summary>Game time in one-second frames, a little real time each for web replies.</summary>
        protected static void WaitLong(float seconds)
        {
            for (float t = 0; t < seconds; t += 1) { EngineHost.Frame(1); System.Threading.Thread.Sleep(2); }
        }

        protected static T Comp<T>(string path) => Obj(path).GetComponents<T>().First();
    }
}
