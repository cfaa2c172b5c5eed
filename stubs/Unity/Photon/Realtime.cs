// Stand-in for Photon.Realtime (PUN 2's matchmaking types): players, rooms and their lobby listing,
// room options, lobbies, connection settings. The one-client server behind them is PhotonStandIn.
using IDictionary = System.Collections.IDictionary;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        Hashtable customProperties = new Hashtable();
        internal readonly string userId;
        internal Room RoomReference;

        internal Player(bool isLocal, string nickName, string userId)
        {
            IsLocal = isLocal;
            NickName = nickName ?? "";
            this.userId = userId;
        }

        public int ActorNumber { get; internal set; } = -1;
        public bool IsLocal { get; }
        public string NickName { get; set; }
        // Other players' ids are only known in rooms created with PublishUserId.
        public string UserId => IsLocal ? PhotonNetwork.NetworkingClient.UserId : RoomReference != null && RoomReference.publishUserId ? userId : null;
        public Hashtable CustomProperties { get => customProperties; set => customProperties = value ?? new Hashtable(); }

        /// <summary>Outside a room the properties are cached at once; in a room the server applies them and
        /// raises OnPlayerPropertiesUpdate on the frame loop. Null values remove keys; only string keys are kept.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            var changed = PhotonStandIn.StringKeys(propertiesToSet);
            if (RoomReference == null) { PhotonStandIn.Merge(customProperties, changed); return true; }
            PhotonStandIn.SetPlayerProperties(this, changed);
            return true;
        }
    }

    /// <summary>A room as listed in a lobby: only the properties the room publishes to the lobby.</summary>
    public class RoomInfo
    {
        internal string name;
        internal byte maxPlayers;
        internal int playerCount;

        public string Name => name;
        public virtual int PlayerCount => playerCount;
        public byte MaxPlayers => maxPlayers;
        public bool RemovedFromList { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    }

    public class Room : RoomInfo
    {
        internal TypedLobby lobby;
        internal string[] lobbyProps;   // null: every property is listed (rooms seeded by the host)
        internal bool publishUserId;
        internal int nextActor = 1;

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;
        public Player GetPlayer(int id) => Players.TryGetValue(id, out var player) ? player : null;
    }

    public class RoomOptions
    {
        public byte MaxPlayers;   // 0: no limit
        public bool PublishUserId;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public enum LobbyType : byte { Default = 0 }

    public class TypedLobby
    {
        public string Name;
        public LobbyType Type;
        public static readonly TypedLobby Default = new TypedLobby("", LobbyType.Default);
        public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
        internal string Key => string.IsNullOrEmpty(Name) ? "" : Name + "/" + (int)Type;
    }

    public class AppSettings
    {
        public string FixedRegion;
        public string Server;
        public int Port;
        public bool EnableLobbyStatistics;
        public bool UseNameServer = true;
    }

    public class LoadBalancingClient
    {
        public string UserId { get; set; }
        public SerializationProtocol SerializationProtocol { get; set; } = SerializationProtocol.GpBinaryV18;
    }

    public enum ServerConnection { MasterServer, GameServer, NameServer }

    public enum DisconnectCause { None, DisconnectByClientLogic }

    public static class Extensions
    {
        public static string ToStringFull(this IDictionary origin)
        {
            if (origin == null) return "null";
            var parts = new List<string>();
            for (var e = origin.GetEnumerator(); e.MoveNext();)
                parts.Add("(" + e.Key.GetType().Name + ")" + e.Key + "=" + (e.Value == null ? "null" : "(" + e.Value.GetType().Name + ")" + e.Value));
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}
