// The Photon server stand-in (PUN 2) for this one client: the rooms by lobby, their players and
// properties, and the frame-loop dispatch of callbacks. Host hooks (tests, the Player) seed the
// rooms and players of "other clients", which a one-client server would otherwise never have.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonStandIn
    {
        const short GameIdAlreadyExists = 32766, GameFull = 32765, GameDoesNotExist = 32758, JoinFailedFoundActiveJoiner = 32746;

        static readonly List<Room> rooms = new List<Room>();
        static readonly Queue<Action> queue = new Queue<Action>();
        static GameObject runner;
        internal static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        internal static readonly List<PhotonView> views = new List<PhotonView>();

        // ---- host hooks ----

        /// <summary>Adds a room another client made, with <paramref name="playerCount"/> players in it, listed
        /// (with all its properties) in the lobby named <paramref name="lobby"/> (null: the default lobby).</summary>
        public static void AddRoom(string name, int maxPlayers, int playerCount, Hashtable props, string lobby = null)
        {
            if (Find(name) != null) throw new ArgumentException("A room named " + name + " already exists.");
            var r = new Room { name = name, maxPlayers = (byte)maxPlayers, lobby = new TypedLobby(lobby, LobbyType.Default) };
            Merge(r.CustomProperties, StringKeys(props));
            rooms.Add(r);
            for (int i = 0; i < playerCount; i++) Seat(r, new Player(false, "", null));
            Changed(r);
        }

        /// <summary>Another client joins the room; OnPlayerEnteredRoom if this client is in it.</summary>
        public static Player AddPlayer(string roomName, string userId, string nickName, Hashtable props)
        {
            var r = Find(roomName) ?? throw new ArgumentException("No room named " + roomName);
            var p = new Player(false, nickName, userId);
            Merge(p.CustomProperties, StringKeys(props));
            Seat(r, p);
            if (PhotonNetwork.CurrentRoom == r) Post(() => { if (PhotonNetwork.CurrentRoom == r) Raise(c => c.OnPlayerEnteredRoom(p)); });
            Changed(r);
            return p;
        }

        /// <summary>Another client leaves the room; OnPlayerLeftRoom if this client is in it.</summary>
        public static void RemovePlayer(string roomName, int actorNumber)
        {
            var r = Find(roomName);
            var p = r?.GetPlayer(actorNumber);
            if (p == null || p.IsLocal) throw new ArgumentException("No other player " + actorNumber + " in room " + roomName);
            Leave(r, p);
            if (PhotonNetwork.CurrentRoom == r) Post(() => { if (PhotonNetwork.CurrentRoom == r) Raise(c => c.OnPlayerLeftRoom(p)); });
        }

        /// <summary>Another client sets room properties (null removes a key); OnRoomPropertiesUpdate if this
        /// client is in the room, a room list update if it is in the room's lobby.</summary>
        public static void SetRoomProperties(string roomName, Hashtable props)
        {
            var r = Find(roomName) ?? throw new ArgumentException("No room named " + roomName);
            var changed = StringKeys(props);
            Merge(r.CustomProperties, changed);
            if (PhotonNetwork.CurrentRoom == r) Post(() => { if (PhotonNetwork.CurrentRoom == r) Raise(c => c.OnRoomPropertiesUpdate(changed)); });
            Changed(r);
        }

        /// <summary>Another client in this client's room calls an RPC with a target that includes this client:
        /// it runs on the local views with that ViewID in the next frame.</summary>
        public static void ReceiveRpc(int viewId, string methodName, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom) throw new InvalidOperationException("This client is in no room.");
            Post(() => views.FirstOrDefault(v => v != null && v.ViewID == viewId)?.Execute(methodName, parameters));
        }

        /// <summary>Forgets the rooms, the connection and pending callbacks (call with EngineHost.Reset).</summary>
        public static void Reset()
        {
            rooms.Clear(); queue.Clear(); targets.Clear(); views.Clear();
            runner = null;
            PhotonNetwork.Reset();
        }

        // ---- server ----

        internal static Room Find(string name) => rooms.FirstOrDefault(r => r.Name == name);

        internal static short Create(string name, RoomOptions options, TypedLobby lobby, out Room room)
        {
            room = null;
            if (Find(name) != null) return GameIdAlreadyExists;
            room = new Room
            {
                name = name, maxPlayers = options.MaxPlayers, lobby = lobby, publishUserId = options.PublishUserId,
                lobbyProps = options.CustomRoomPropertiesForLobby ?? new string[0],
            };
            Merge(room.CustomProperties, StringKeys(options.CustomRoomProperties));
            rooms.Add(room);
            Seat(room, PhotonNetwork.LocalPlayer);
            Changed(room);
            return 0;
        }

        internal static short Join(string name, out Room room)
        {
            room = Find(name);
            if (room == null) return GameDoesNotExist;
            if (room.MaxPlayers != 0 && room.PlayerCount >= room.MaxPlayers) return GameFull;
            string userId = PhotonNetwork.NetworkingClient.UserId;
            if (!string.IsNullOrEmpty(userId) && room.Players.Values.Any(p => p.userId == userId)) return JoinFailedFoundActiveJoiner;
            Seat(room, PhotonNetwork.LocalPlayer);
            Changed(room);
            return 0;
        }

        internal static string Message(short code)
        {
            switch (code)
            {
                case GameIdAlreadyExists: return "A game with the specified id already exist.";
                case GameFull: return "Game full";
                case GameDoesNotExist: return "Game does not exist";
                case JoinFailedFoundActiveJoiner: return "Join failed: a player with this user id is already active in the room.";
                default: return "Error " + code;
            }
        }

        static void Seat(Room r, Player p)
        {
            p.ActorNumber = r.nextActor++;
            p.RoomReference = r;
            r.Players[p.ActorNumber] = p;
        }

        /// <summary>A player leaves; an empty room is closed at once (no empty-room time to live).</summary>
        internal static void Leave(Room r, Player p)
        {
            r.Players.Remove(p.ActorNumber);
            p.RoomReference = null;
            if (p.IsLocal) p.ActorNumber = -1;
            if (r.Players.Count == 0) rooms.Remove(r);
            Changed(r);
        }

        internal static int MasterActor(Room r) => r.Players.Count == 0 ? -1 : r.Players.Keys.Min();

        internal static int CountOfPlayers() => (PhotonNetwork.IsConnected ? 1 : 0) + rooms.Sum(r => r.Players.Values.Count(p => !p.IsLocal));

        internal static void SetPlayerProperties(Player p, Hashtable changed)
        {
            var r = p.RoomReference;
            Post(() =>
            {
                if (p.RoomReference != r) return;
                Merge(p.CustomProperties, changed);
                if (PhotonNetwork.CurrentRoom == r) Raise(c => c.OnPlayerPropertiesUpdate(p, changed));
            });
        }

        static RoomInfo Info(Room r)
        {
            var info = new RoomInfo { name = r.Name, maxPlayers = r.MaxPlayers, playerCount = r.PlayerCount, RemovedFromList = !rooms.Contains(r) };
            foreach (var pair in (Dictionary<object, object>)r.CustomProperties)
                if (r.lobbyProps == null || r.lobbyProps.Contains(pair.Key)) info.CustomProperties[pair.Key] = pair.Value;
            return info;
        }

        internal static List<RoomInfo> RoomList(TypedLobby lobby) => rooms.Where(r => r.lobby.Key == lobby.Key).Select(Info).ToList();

        /// <summary>Sends the room's new listing to this client if it sits in the room's lobby.</summary>
        static void Changed(Room r)
        {
            var lobby = PhotonNetwork.CurrentLobby;
            if (!PhotonNetwork.InLobby || lobby.Key != r.lobby.Key) return;
            var list = new List<RoomInfo> { Info(r) };
            Post(() => { if (PhotonNetwork.InLobby && PhotonNetwork.CurrentLobby == lobby) Raise(c => c.OnRoomListUpdate(list)); });
        }

        internal static Hashtable StringKeys(Hashtable h)
        {
            var copy = new Hashtable();
            if (h != null) foreach (var pair in (Dictionary<object, object>)h) if (pair.Key is string) copy[pair.Key] = pair.Value;
            return copy;
        }

        internal static void Merge(Hashtable target, Hashtable changes)
        {
            foreach (var pair in (Dictionary<object, object>)changes)
                if (pair.Value == null) target.Remove(pair.Key); else target[pair.Key] = pair.Value;
        }

        // ---- frame loop ----

        /// <summary>Queues a server reply; it runs in the next frame's Update.</summary>
        internal static void Post(Action reply)
        {
            if (runner == null || !EngineHost.Roots().Contains(runner))
            {
                runner = new GameObject("PhotonMono");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                runner.AddComponent<Runner>();
            }
            queue.Enqueue(reply);
        }

        internal static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in targets.ToList())
            {
                if (target == null || !targets.Contains(target)) continue;
                try { callback(target); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        sealed class Runner : MonoBehaviour
        {
            void Update()
            {
                for (int n = queue.Count; n > 0 && queue.Count > 0; n--) queue.Dequeue()();
            }
        }
    }
}
