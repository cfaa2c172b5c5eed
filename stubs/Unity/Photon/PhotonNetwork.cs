// Stand-in for Photon.Pun.PhotonNetwork (PUN 2): the client side of the one-client server in
// PhotonStandIn. Each operation's reply comes on the frame loop (a frame after the call) and is
// raised on every enabled MonoBehaviourPunCallbacks, in the order PUN raises them.
using System;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        enum State { Disconnected, Connecting, Authenticating, ConnectedToMaster, JoiningLobby, JoinedLobby, Joining, Joined, Leaving, Disconnecting }
        static State state;
        static int op;   // the latest operation; the reply of an older one is dropped
        static Room room;

        public static LoadBalancingClient NetworkingClient { get; private set; } = new LoadBalancingClient();
        public static Player LocalPlayer { get; private set; } = new Player(true, "", null);
        public static string GameVersion { get; set; }
        public static TypedLobby CurrentLobby { get; private set; } = TypedLobby.Default;
        public static Room CurrentRoom => room;
        public static bool IsConnected => state > State.Connecting && state < State.Disconnecting;
        public static bool InLobby => state == State.JoinedLobby;
        public static bool InRoom => state == State.Joined;
        public static ServerConnection Server => state == State.Joined || state == State.Leaving ? ServerConnection.GameServer : ServerConnection.MasterServer;
        public static int CountOfPlayers => PhotonStandIn.CountOfPlayers();

        internal static void Reset()
        {
            state = State.Disconnected; op++; room = null;
            NetworkingClient = new LoadBalancingClient();
            LocalPlayer = new Player(true, "", null);
            GameVersion = null;
            CurrentLobby = TypedLobby.Default;
        }

        static void Begin(State next, Action reply)
        {
            state = next;
            int n = ++op;
            PhotonStandIn.Post(() => { if (op == n) reply(); });
        }

        static void Then(Action reply)
        {
            int n = op;
            PhotonStandIn.Post(() => { if (op == n) reply(); });
        }

        static void ToMaster()
        {
            state = State.ConnectedToMaster;
            PhotonStandIn.Raise(c => c.OnConnectedToMaster());
        }

        public static bool ConnectUsingSettings(AppSettings appSettings)
        {
            if (state != State.Disconnected)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
                return false;
            }
            if (appSettings == null || !appSettings.UseNameServer && string.IsNullOrEmpty(appSettings.Server))
            {
                Debug.LogError("ConnectUsingSettings() failed: no server address given and the name server is not used.");
                return false;
            }
            Begin(State.Connecting, () =>
            {
                state = State.Authenticating;
                PhotonStandIn.Raise(c => c.OnConnected());
                Then(() =>
                {
                    // Without a user id the server hands out one.
                    if (string.IsNullOrEmpty(NetworkingClient.UserId)) NetworkingClient.UserId = Guid.NewGuid().ToString();
                    ToMaster();
                });
            });
            return true;
        }

        public static void Disconnect()
        {
            if (state == State.Disconnected || state == State.Disconnecting) return;
            Begin(State.Disconnecting, () =>
            {
                bool wasInRoom = room != null;
                LeaveServerRoom();
                state = State.Disconnected;
                if (wasInRoom) PhotonStandIn.Raise(c => c.OnLeftRoom());
                PhotonStandIn.Raise(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            });
        }

        public static bool JoinLobby() => JoinLobby(null);

        public static bool JoinLobby(TypedLobby typedLobby)
        {
            if (state != State.ConnectedToMaster && state != State.JoiningLobby && state != State.JoinedLobby) return false;
            var lobby = typedLobby ?? TypedLobby.Default;
            CurrentLobby = lobby;
            Begin(State.JoiningLobby, () =>
            {
                state = State.JoinedLobby;
                PhotonStandIn.Raise(c => c.OnJoinedLobby());
                // The server then sends the lobby's whole room list.
                var list = PhotonStandIn.RoomList(lobby);
                PhotonStandIn.Raise(c => c.OnRoomListUpdate(list));
            });
            return true;
        }

        // PUN sends GetGameList only with an SQL filter in an SqlLobby; the game asks for the default lobby.
        public static bool GetCustomRoomList(TypedLobby typedLobby, string sqlLobbyFilter)
        {
            // Every call fails here, including one for an SqlLobby with a filter, whereas PUN
            // sends the request in that case and returns true.
            Debug.LogError(string.IsNullOrEmpty(sqlLobbyFilter) ? "Operation GetGameList requires a filter." : "Operation GetGameList can only be used for lobbies of type SqlLobby.");
            return false;
        }

        static bool ReadyForMatchmaking(string operation)
        {
            if (state == State.ConnectedToMaster || state == State.JoinedLobby) return true;
            Debug.LogError(operation + " failed. Client is not ready for matchmaking on the Master Server (State: " + state + "). Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
        {
            if (!ReadyForMatchmaking("CreateRoom")) return false;
            var lobby = typedLobby ?? (InLobby ? CurrentLobby : TypedLobby.Default);
            var options = roomOptions ?? new RoomOptions();
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            Begin(State.Joining, () => Entered(PhotonStandIn.Create(name, options, lobby, out var r), r, true));
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (!ReadyForMatchmaking("JoinRoom")) return false;
            Begin(State.Joining, () => Entered(PhotonStandIn.Join(roomName, out var r), r, false));
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (!ReadyForMatchmaking("JoinOrCreateRoom")) return false;
            var lobby = typedLobby ?? (InLobby ? CurrentLobby : TypedLobby.Default);
            var options = roomOptions ?? new RoomOptions();
            Begin(State.Joining, () =>
            {
                Room r;
                if (PhotonStandIn.Find(roomName) != null) Entered(PhotonStandIn.Join(roomName, out r), r, false);
                else Entered(PhotonStandIn.Create(roomName, options, lobby, out r), r, true);
            });
            return true;
        }

        static void Entered(short code, Room r, bool created)
        {
            if (code != 0)
            {
                // A refused create or join leaves the client on the master server, outside any lobby.
                state = State.ConnectedToMaster;
                string message = PhotonStandIn.Message(code);
                if (created) PhotonStandIn.Raise(c => c.OnCreateRoomFailed(code, message));
                else PhotonStandIn.Raise(c => c.OnJoinRoomFailed(code, message));
                return;
            }
            room = r;
            state = State.Joined;
            if (created) PhotonStandIn.Raise(c => c.OnCreatedRoom());
            PhotonStandIn.Raise(c => c.OnJoinedRoom());
        }

        public static bool LeaveRoom()
        {
            if (state != State.Joined)
            {
                Debug.LogWarning("PhotonNetwork.CurrentRoom is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
                return false;
            }
            Begin(State.Leaving, () =>
            {
                LeaveServerRoom();
                state = State.Connecting;
                PhotonStandIn.Raise(c => c.OnLeftRoom());
                Then(ToMaster);   // back to the master server
            });
            return true;
        }

        static void LeaveServerRoom()
        {
            if (room == null) return;
            PhotonStandIn.Leave(room, LocalPlayer);
            room = null;
        }

        internal static bool IsMasterClient => room != null && LocalPlayer.ActorNumber == PhotonStandIn.MasterActor(room);

        /// <summary>
        /// The scene loads at once through SceneManager.LoadScene, whereas PUN loads it
        /// asynchronously and pauses the message queue until the scene is ready.
        /// </summary>
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
    }
}
