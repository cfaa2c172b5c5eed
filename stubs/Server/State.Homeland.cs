// Stand-in for the homeland world server's database: the map of plots (positions from the client's
// Resources/MapData), each player's base, bag, gems, energy, sign-in days, self buffs, novice
// protection and offline messages, and the answers logged in attacks (the ranking reads them).
// Fixtures: data/homeland/world.json and the catalogue the bundles are built from.
using System.Globalization;
using System.Text.Json.Nodes;

namespace ProgramServer;

/// <summary>A timed buff on a plot: Id = prop type digit + prop id ("02"); Until in unix seconds, -1 = no end.</summary>
public sealed class PlotBuff
{
    public string Id;
    public long Until;
}

/// <summary>One plot of the map, in the terms of the client's tile record (BeldeMexData.ChunkData).</summary>
public sealed class Plot
{
    public int Sid, X, Y, Col, Row;
    public int CloseId, OpenId, SelectId, FlagMId;
    public List<int> Components = new();
    /// <summary>The owner's account; "" = neutral.</summary>
    public string Owner = "";
    public int HP;
    public double PresentHP;
    public List<PlotBuff> Buffs = new();

    /// <summary>Takes "SID_Close|Open|Select|FlagM[|comp…]_Owner_HP|PresentHP[_buff&amp;sec|…]" (sec counted from now).</summary>
    public void Apply(string record, long now)
    {
        var f = record.Split('_');
        var t = f[1].Split('|').Select(int.Parse).ToArray();
        (CloseId, OpenId, SelectId, FlagMId) = (t[0], t[1], t[2], t[3]);
        Components = t.Skip(4).ToList();
        Owner = f[2];
        var hp = f[3].Split('|');
        HP = int.Parse(hp[0]);
        PresentHP = double.Parse(hp[1], CultureInfo.InvariantCulture);
        Buffs = f.Length > 4 && f[4] != ""
            ? f[4].Split('|').Select(b => b.Split('&')).Select(b => new PlotBuff { Id = b[0], Until = b[1] == "-1" ? -1 : now + long.Parse(b[1]) }).ToList()
            : new List<PlotBuff>();
    }

    /// <summary>The tile record the client parses: expired buffs dropped, the seconds left sent, and each
    /// buff's component (the catalogue's BuffCID, "a_b") drawn on the plot.</summary>
    public string Record(long now, Func<string, string> buffCid)
    {
        Buffs.RemoveAll(b => b.Until != -1 && b.Until <= now);
        var comps = new List<int>(Components);
        foreach (var b in Buffs)
            foreach (var c in (buffCid(b.Id) ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse))
                if (!comps.Contains(c)) comps.Add(c);
        string table = string.Join("|", new[] { CloseId, OpenId, SelectId, FlagMId }.Concat(comps));
        string s = Sid + "_" + table + "_" + Owner + "_" + HP + "|" + PresentHP.ToString("0.##", CultureInfo.InvariantCulture);
        if (Buffs.Count > 0) s += "_" + string.Join("|", Buffs.Select(b => b.Id + "&" + (b.Until == -1 ? -1 : b.Until - now)));
        return s;
    }
}

/// <summary>The hex map: rows Y = -85·row, columns X = 100·col (+50 on odd rows), as in Resources/MapData.</summary>
public sealed class HomelandMap
{
    public readonly int Cols, Rows;
    public readonly Dictionary<int, Plot> Plots = new();
    public readonly List<int> Bases;
    /// <summary>Half the width and height of the window MapInit and MapMove send, in plots.</summary>
    public int Reach = 5;
    readonly Dictionary<(int, int), Plot> byCell = new();

    public HomelandMap(int cols, int rows, IEnumerable<(int id, int x, int y)> positions, IEnumerable<int> bases)
    {
        (Cols, Rows, Bases) = (cols, rows, bases.ToList());
        foreach (var (id, x, y) in positions)
        {
            int row = -y / 85, col = (x - (row % 2 == 1 ? 50 : 0)) / 100;
            byCell[(col, row)] = Plots[id] = new Plot { Sid = id, X = x, Y = y, Col = col, Row = row };
        }
    }

    public bool IsBase(int sid) => Bases.Contains(sid);

    /// <summary>The plot nearest a point in map units (x, y as MapMove sends them), clamped to the map.</summary>
    public Plot Nearest(int x, int y)
    {
        int row = Math.Clamp((int)Math.Round(-y / 85.0), 0, Rows - 1);
        int col = Math.Clamp((int)Math.Round((x - (row % 2 == 1 ? 50 : 0)) / 100.0), 0, Cols - 1);
        return byCell[(col, row)];
    }

    /// <summary>The plots within Reach columns and rows of a plot: what the client draws around its view.</summary>
    public IEnumerable<Plot> Around(Plot center)
        => Plots.Values.Where(p => Math.Abs(p.Col - center.Col) <= Reach && Math.Abs(p.Row - center.Row) <= Reach).OrderBy(p => p.Sid);

    public IEnumerable<Plot> OwnedBy(string account) => Plots.Values.Where(p => p.Owner == account);
}

/// <summary>One player of the world: base, economy and the messages waiting for the next entry.</summary>
public sealed class HomelandPlayer
{
    public string Account;
    /// <summary>The base plot (system land the player starts from); -1 once the first plot is taken.</summary>
    public int BaseId = -1;
    public int Gems;
    /// <summary>Props held: (type, id) → amount. Gems (type 0, id 0) are kept in Gems.</summary>
    public readonly Dictionary<(int Type, int Id), int> Bag = new();
    public int Energy;
    /// <summary>The day (yyyy-MM-dd, China time) the energy was last refilled.</summary>
    public string EnergyDay = "";
    /// <summary>Consecutive sign-in days (1–7) and the day of the last sign-in.</summary>
    public int SignInDays;
    public string LastSignIn = "";
    /// <summary>Self buffs by buff id ("03", "04") → end, unix seconds.</summary>
    public readonly Dictionary<string, long> SelfBuffs = new();
    /// <summary>End of novice protection, unix seconds.</summary>
    public long NoviceUntil;
    /// <summary>Captures of this player's land made while they were away; read (and cleared) on entry.</summary>
    public readonly List<OfflineMessage> Offline = new();
}

public sealed class OfflineMessage
{
    public string User, Date;
    public int Blocks;
}

/// <summary>One answer given in an attack: the ranking's count and rate come from these.</summary>
public sealed class HomelandAnswer
{
    public string Account;
    public long Time;
    public bool Right;
}

/// <summary>The world: its map, players, answer log and the fixed tables (catalogue, rewards, energy).</summary>
public sealed class HomelandWorld
{
    /// <summary>The world's host (Constants.WorldBase_url once the world is chosen); its paths are the base_url routes.</summary>
    public const string Host = "https://s1.game-host.example/";
    public readonly string Dir;
    public readonly HomelandMap Map;
    public readonly Dictionary<string, HomelandPlayer> Players = new();
    public readonly List<HomelandAnswer> Answers = new();
    /// <summary>Open sessions (login_id) → when last seen (entry or heartbeat), unix seconds.</summary>
    public readonly Dictionary<int, long> SessionSeen = new();
    public readonly JsonObject Versions;
    /// <summary>The prop catalogue (propcatalog.json) by (Type, ID).</summary>
    public readonly Dictionary<(int, int), JsonObject> Props;
    public readonly List<(int Day, int Type, int Id, int Amount)> Rewards;
    public readonly List<(string Account, string Username)> FixtureUsers;
    public readonly int TotalEnergy;
    public readonly long NoviceSeconds;

    public HomelandWorld(string dir)
    {
        Dir = dir;
        var w = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "world.json"))).AsObject();
        var positions = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "MapData.json")))["datas"].AsArray()
            .Select(d => ((int)d["ID"], (int)d["X"], (int)d["Y"]));
        Map = new HomelandMap((int)w["cols"], (int)w["rows"], positions, w["bases"].AsArray().Select(b => (int)b));
        Versions = w["versions"].AsObject();
        TotalEnergy = (int)w["energy"];
        NoviceSeconds = (long)w["noviceSeconds"];
        Rewards = w["rewards"].AsArray().Select(r => ((int)r["day"], (int)r["type"], (int)r["id"], (int)r["amount"])).ToList();
        FixtureUsers = w["players"].AsArray().Select(p => ((string)p["account"], (string)p["username"])).ToList();
        Props = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "propcatalog.json")))["data"].AsArray()
            .Select(p => p.AsObject()).ToDictionary(p => ((int)p["Type"], (int)p["ID"]));
        LoadPlots(w);
    }

    void LoadPlots(JsonObject w)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string tile = (string)w["tile"];
        foreach (var p in Map.Plots.Values) p.Apply(p.Sid + "_" + tile + "__" + w["hp"] + "|" + w["hp"], now);
        foreach (var rec in w["plots"].AsArray().Select(n => (string)n)) Map.Plots[int.Parse(rec.Split('_')[0])].Apply(rec, now);
    }

    /// <summary>Puts the map, the fixture players and the answers back as the fixtures have them (a test's own call).</summary>
    public void Reset()
    {
        LoadPlots(JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "world.json"))).AsObject());
        Answers.Clear();
        foreach (var (account, _) in FixtureUsers) Players.Remove(account);
    }

    /// <summary>The day of a unix time in China time (the game's day for sign-in and energy).</summary>
    public static string Day(long unix) => DateTimeOffset.FromUnixTimeSeconds(unix).ToOffset(TimeSpan.FromHours(8)).ToString("yyyy-MM-dd");

    /// <summary>The catalogue's BuffCID of a buff id ("02" = prop type 0, id 2), null if unknown.</summary>
    public string BuffCid(string buffId)
        => buffId.Length >= 2 && Props.TryGetValue((buffId[0] - '0', int.Parse(buffId.Substring(1))), out var p) ? (string)p["BuffCID"] : null;

    public string Record(Plot p, long now) => p.Record(now, BuffCid);

    /// <summary>The account's player, made on first entry (a base with the fewest players, novice protection);
    /// the energy is refilled on a new day.</summary>
    public HomelandPlayer Player(string account, long now)
    {
        if (!Players.TryGetValue(account, out var p))
        {
            Players[account] = p = new HomelandPlayer { Account = account, NoviceUntil = now + NoviceSeconds };
            p.BaseId = LeastUsedBase();
        }
        if (p.EnergyDay != Day(now)) (p.Energy, p.EnergyDay) = (TotalEnergy, Day(now));
        return p;
    }

    int LeastUsedBase() => Map.Bases.OrderBy(b => Players.Values.Count(q => q.BaseId == b)).First();

    /// <summary>Entering the map: a player with neither base nor plot (all land lost) is reborn on a base.</summary>
    public (HomelandPlayer player, bool reborn) Enter(string account, long now)
    {
        var p = Player(account, now);
        if (p.BaseId != -1 || Map.OwnedBy(account).Any()) return (p, false);
        p.BaseId = LeastUsedBase();
        return (p, true);
    }

    /// <summary>Where the player's view starts: the base, else the first plot owned.</summary>
    public Plot Home(HomelandPlayer p) => p.BaseId != -1 ? Map.Plots[p.BaseId] : Map.OwnedBy(p.Account).OrderBy(x => x.Sid).First();

    /// <summary>Own land count as the client keeps it: the plots owned, or 1 for the base alone.</summary>
    public int Blocks(HomelandPlayer p) => Map.OwnedBy(p.Account).Count() + (p.BaseId != -1 ? 1 : 0);

    /// <summary>Adds to the bag; type 0 id 0 is gems.</summary>
    public void Give(HomelandPlayer p, int type, int id, int amount)
    {
        if (type == 0 && id == 0) p.Gems += amount;
        else p.Bag[(type, id)] = p.Bag.GetValueOrDefault((type, id)) + amount;
    }

    /// <summary>The whole bag as the client reads it: gems as type 0 id 0 first, then each prop held.</summary>
    public List<object> BagList(HomelandPlayer p)
    {
        var list = new List<object> { new { type = 0, id = 0, amount = p.Gems } };
        list.AddRange(p.Bag.Where(b => b.Value > 0).OrderBy(b => b.Key).Select(b => new { type = b.Key.Type, id = b.Key.Id, amount = b.Value }));
        return list;
    }
}

public sealed partial class State
{
    HomelandWorld homeland;
    /// <summary>The homeland world (one map, served on every world host), loaded from data/homeland/ on first use.</summary>
    public HomelandWorld Homeland => homeland ??= new HomelandWorld(Path.Combine(AppContext.BaseDirectory, "ServerData", "homeland"));
}
