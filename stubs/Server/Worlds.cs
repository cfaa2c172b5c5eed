// Stand-in for the homeland world directory (Constants.SaveUserStatus, GetWordListUrl, InitWordUrl;
// "code" = 1 replies) and the worlds' reset call (base_url + BeldeMexResetUrl, "code" = 200): the
// worlds of data/worlds.json, each user's chosen world, and the homeland sessions (login_id).
using System.Text.Json;

namespace ProgramServer;

public sealed class World
{
    public int Id, Capacity;
    public string Name, Host;
    /// <summary>host + path of Host, as State.BaseUrls holds it.</summary>
    public string Base => Host.Substring(Host.IndexOf("://") + 3);
}

public sealed partial class State
{
    public readonly List<World> Worlds = new();
    /// <summary>The world each account chose on its first entry (one world per account).</summary>
    public readonly Dictionary<string, int> WorldOf = new();
}

static class Worlds
{
    const string Dir = "https://world.game-host.example/api/";

    static object Row(State st, World w) => new { id = w.Id, name = w.Name, allow = st.WorldOf.Values.Count(id => id == w.Id) < w.Capacity ? 1 : 0, host = w.Host };

    public static void Map(GameServer s)
    {
        var st = s.State;
        var opts = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        st.Worlds.AddRange(JsonSerializer.Deserialize<List<World>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "worlds.json")), opts));
        // The relative endpoints are served on each world's host once a client has switched to it.
        foreach (var w in st.Worlds) st.BaseUrls.Add(w.Base);

        // Fields account (twice), avatar, nickname: a registered user becomes a homeland player and
        // gets a session; login_id -1 when refused.
        s.Map(Dir + "user/status", r => st.Users.ContainsKey(r["account"])
            ? Reply.Json(new { code = 1, status = true, login_id = st.OpenSession(r["account"]) })
            : Reply.Json(new { code = 0, status = false, login_id = -1 }));

        // Field account: the worlds (allow 1 while there is room) and the caller's world (id -1: none yet).
        s.Map(Dir + "world/list", r =>
        {
            if (!st.Users.ContainsKey(r["account"])) return Reply.Json(new { code = 0, msg = "no such account" });
            var mine = st.WorldOf.TryGetValue(r["account"], out int id) ? st.Worlds.First(w => w.Id == id) : null;
            return Reply.Json(new
            {
                code = 1,
                data = new
                {
                    latest_login = mine != null ? Row(st, mine) : new { id = -1, name = "", allow = 0, host = "" },
                    list = st.Worlds.Select(w => Row(st, w)).ToList(),
                },
            });
        });

        // Fields account, world_id: 1 first entry (the world is now the account's), 2 entry into the
        // account's world, 0 another world than the account's, -1 the world is full.
        s.Map(Dir + "world/init", r =>
        {
            var w = int.TryParse(r["world_id"], out int id) ? st.Worlds.FirstOrDefault(x => x.Id == id) : null;
            if (w == null || !st.Users.ContainsKey(r["account"])) return Reply.Json(new { code = -2, msg = "no such world or account" });
            if (st.WorldOf.TryGetValue(r["account"], out int chosen)) return Reply.Json(new { code = chosen == id ? 2 : 0, msg = "" });
            if (st.WorldOf.Values.Count(x => x == id) >= w.Capacity) return Reply.Json(new { code = -1, msg = "world full" });
            st.WorldOf[r["account"]] = id;
            return Reply.Json(new { code = 1, msg = "" });
        });

        // Field account, sent to the chosen world's host: 200 when that is the account's world.
        s.MapBase("world/reset", r =>
        {
            var w = st.WorldOf.TryGetValue(r["account"], out int id) ? st.Worlds.First(x => x.Id == id) : null;
            return w != null && (r.Host + r.Path).StartsWith(w.Base) ? Reply.Json(new { code = 200, msg = "" }) : Reply.Json(new { code = 400, msg = "not this account's world" });
        });
    }
}
