// Stand-in for the homeland world server (the calls relative to Constants.base_url, "code" = 1
// replies; the map replies LZMA-compressed), the world directory's base list (Constants.Uri_Base)
// and the homeland asset server (ModuleVer.json and the catalog, module and props bundles in the
// AssetBundle stand-in's format: a zip of named assets, art as blank entries).
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using SharpCompress.Compressors.LZMA;

namespace ProgramServer;

static class Homeland
{
    const string Assets = "https://assets.game-host.example/BeldeMexGame/";
    const string UriBase = "https://world.game-host.example/api/map/bases";
    const string AvatarBase = "https://assets.game-host.example/avatar/";
    /// <summary>A session with no heartbeat (every 5 minutes) for this long has ended.</summary>
    const long SessionSeconds = 15 * 60;

    static Reply Code(int code, string msg = "") => Reply.Code(code, msg);

    /// <summary>The map JSON compressed as SevenZipHelper does (LZMA alone: properties, length, stream).</summary>
    static Reply Lzma(object o)
    {
        byte[] json = JsonSerializer.SerializeToUtf8Bytes(o), props;
        var body = new MemoryStream();
        using (var lzma = LzmaStream.Create(new LzmaEncoderProperties(false, 1 << 23), false, body))
        {
            lzma.Write(json, 0, json.Length);
            props = lzma.Properties;
        }
        var output = new MemoryStream();
        output.Write(props, 0, 5);
        var size = new byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(size, json.Length);
        output.Write(size);
        output.Write(body.ToArray());
        return new Reply(200, "application/octet-stream", output.ToArray());
    }

    static byte[] Zip(IEnumerable<(string name, byte[] data)> entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (name, data) in entries.DistinctBy(e => e.name))
                using (var s = zip.CreateEntry(name).Open()) s.Write(data);
        return ms.ToArray();
    }

    /// <summary>The three bundles: the catalogue texts; the chunk prefab, a prefab and a preview sprite per
    /// catalogue entry; a sprite per prop and per buff icon. Art is a blank entry (a blank placeholder).</summary>
    static Dictionary<string, byte[]> Bundles(HomelandWorld w)
    {
        byte[] Text(string f) => File.ReadAllBytes(Path.Combine(w.Dir, f));
        var blank = Array.Empty<byte>();
        var catalog = JsonDocument.Parse(Text("catalogdata.json")).RootElement.GetProperty("data").EnumerateArray()
            .Select(c => c.GetProperty("AbName").GetString()).ToList();
        var module = new List<(string, byte[])> { ("chunk.prefab", blank) };
        module.AddRange(catalog.SelectMany(n => new[] { (n + ".prefab", blank), (n + "_icon.png", blank) }));
        var props = w.Props.Values.SelectMany(p => new[] { (string)p["AbName"], (string)p["BuffIcon"] })
            .Where(n => !string.IsNullOrEmpty(n)).Select(n => (n + ".png", blank));
        return new Dictionary<string, byte[]>
        {
            ["catalog/PC/catalog.ab"] = Zip(new[] { ("catalogdata.json", Text("catalogdata.json")), ("propcatalog.json", Text("propcatalog.json")) }),
            ["module/PC/module.ab"] = Zip(module),
            ["prop/PC/props.ab"] = Zip(props),
        };
    }

    public static void Map(GameServer s)
    {
        var st = s.State;
        var w = st.Homeland;
        if (!st.BaseUrls.Contains(HomelandWorld.Host[8..])) st.BaseUrls.Add(HomelandWorld.Host[8..]);
        // The other players on the map are accounts too (their names and faces come from getUserInfo).
        foreach (var (account, username) in w.FixtureUsers)
            st.Users.TryAdd(account, new User { Account = account, Username = username, Grade = "五年级" });
        var bundles = Bundles(w);

        // The session the hall opened (SaveUserStatus → login_id) must still be alive: it ends at
        // LoginOut or SessionSeconds after it was first seen or last had a heartbeat.
        bool Alive(string account)
        {
            long now = st.Now();
            var ids = st.LoginIds.Where(kv => kv.Value == account).Select(kv => kv.Key).ToList();
            foreach (var id in ids) w.SessionSeen.TryAdd(id, now);
            return ids.Any(id => now - w.SessionSeen[id] <= SessionSeconds);
        }

        s.Map(Assets + "*", r =>
        {
            string path = r.Path.Substring("/BeldeMexGame/".Length);
            if (path == "ModuleVer.json")
                return Reply.Json(new
                {
                    catalog = (string)w.Versions["catalog"], module = (string)w.Versions["module"], prop = (string)w.Versions["prop"],
                    uri_catalog = Assets + "catalog/", uri_module = Assets + "module/", uri_prop = Assets + "prop/",
                });
            return bundles.TryGetValue(path, out var b) ? new Reply(200, "application/octet-stream", b) : Reply.NotFound(r.Host + r.Path);
        });

        // GET: every base plot (system land where players start).
        s.Map(UriBase, r => Reply.Json(new { count = w.Map.Bases.Count, data = w.Map.Bases }));

        // Field account: the player's first map around their base (made on first entry; reborn on a
        // base when all land is lost, tip = true).
        s.MapBase("map/init", r =>
        {
            string account = r["account"];
            if (!Alive(account)) return Code(300, "登录过期");
            long now = st.Now();
            var (p, reborn) = w.Enter(account, now);
            var home = w.Home(p);
            return Lzma(new
            {
                block = w.Blocks(p), tip = reborn, base_id = p.BaseId,
                focus = new[] { home.X, home.Y }, row = new[] { w.Map.Cols, w.Map.Rows },
                areas = w.Map.Around(home).Select(x => w.Record(x, now)),
            });
        });

        // Fields x, y (map units of the view's plot), account: the plots around that point; more than
        // 20 moves in 10 seconds are refused as too frequent (500).
        var moves = new Dictionary<string, List<long>>();
        s.MapBase("map/move", r =>
        {
            if (!Alive(r["account"])) return Code(300, "登录过期");
            var recent = moves.TryGetValue(r["account"], out var l) ? l : moves[r["account"]] = new List<long>();
            recent.RemoveAll(t => st.Now() - t >= 10);
            recent.Add(st.Now());
            if (recent.Count > 20) return Code(500, "频繁访问");
            if (!int.TryParse(r["x"], out int x) || !int.TryParse(r["y"], out int y)) return Code(0, "bad x, y");
            long now = st.Now();
            return Lzma(new { areas = w.Map.Around(w.Map.Nearest(x, y)).Select(p => w.Record(p, now)) });
        });

        // Fields account, login_id: keeps the session alive (the client only logs the reply).
        s.MapBase("world/heartbeat", r =>
        {
            if (!int.TryParse(r["login_id"], out int id) || !st.LoginIds.TryGetValue(id, out var acc) || acc != r["account"] || !Alive(acc)
                || st.Now() - w.SessionSeen[id] > SessionSeconds)
                return Code(300, "登录过期");
            w.SessionSeen[id] = st.Now();
            return Code(1);
        });

        // Fields account, login_id: code 1 when it closes that account's open session.
        s.MapBase("world/loginOut", r =>
        {
            if (int.TryParse(r["login_id"], out int id) && st.LoginIds.TryGetValue(id, out var acc) && acc == r["account"])
            {
                st.LoginIds.Remove(id);
                w.SessionSeen.Remove(id);
                return Code(1);
            }
            return Code(0, "no such session");
        });

        // Field account: the daily sign-in. The first call of a day signs in (consecutive days count
        // 1..7, then again from 1) and gives that day's reward: code 1. Later calls that day: code 2.
        // Either way prop[] is the whole bag, gems first.
        s.MapBase("reward/get", r =>
        {
            long now = st.Now();
            var p = w.Player(r["account"], now);
            int code = 2;
            if (p.LastSignIn != HomelandWorld.Day(now))
            {
                p.SignInDays = p.LastSignIn == HomelandWorld.Day(now - 86400) && p.SignInDays < 7 ? p.SignInDays + 1 : 1;
                p.LastSignIn = HomelandWorld.Day(now);
                var day = w.Rewards.First(x => x.Day == p.SignInDays);
                w.Give(p, day.Type, day.Id, day.Amount);
                code = 1;
            }
            return Reply.Json(new
            {
                code,
                data = new
                {
                    now_day = p.SignInDays,
                    reward = w.Rewards.Select(x => new { day = x.Day, type = x.Type, id = x.Id, amount = x.Amount, status = x.Day <= p.SignInDays ? 1 : 0 }),
                },
                prop = w.BagList(p),
            });
        });

        // Field account: energy (refilled each day), the self buffs' seconds left, novice protection.
        s.MapBase("energy/get", r =>
        {
            long now = st.Now();
            var p = w.Player(r["account"], now);
            var props = new[] { "03", "04" }.ToDictionary(id => id, id => Math.Max(0, p.SelfBuffs.GetValueOrDefault(id) - now));
            return p.NoviceUntil > now
                ? Reply.Json(new { code = 1, total_energy = w.TotalEnergy, energy = p.Energy, props, novice = new { sec = p.NoviceUntil - now } })
                : Reply.Json(new { code = 1, total_energy = w.TotalEnergy, energy = p.Energy, props });
        });

        // Field account: the captures of the player's land made while away; read once.
        s.MapBase("message/offline", r =>
        {
            string account = r["account"];
            if (!Alive(account)) return Code(300, "登录过期");
            var p = w.Player(account, st.Now());
            var data = p.Offline.Select(m => new { user = m.User, blocks = m.Blocks, date = m.Date }).ToList();
            p.Offline.Clear();
            return Reply.Json(new { code = 1, data });
        });

        // Field account: every player ranked by land, then answers; rate = right answers in %;
        // personal = the caller's place (1 = first), -1 when not ranked.
        s.MapBase("world/ranking", r =>
        {
            var accounts = w.Players.Keys.Concat(w.Answers.Select(a => a.Account))
                .Concat(w.Map.Plots.Values.Select(p => p.Owner)).Where(a => a != "").Distinct();
            var rank = accounts.Select(a =>
            {
                var answers = w.Answers.Where(x => x.Account == a).ToList();
                int blocks = w.Map.OwnedBy(a).Count() + (w.Players.TryGetValue(a, out var p) && p.BaseId != -1 ? 1 : 0);
                return new
                {
                    uid = a, avatar = AvatarBase + a + ".png", nickname = st.Users.TryGetValue(a, out var u) ? u.Username : a,
                    num = answers.Count, blocks, rate = answers.Count == 0 ? 0f : 100f * answers.Count(x => x.Right) / answers.Count,
                };
            }).OrderByDescending(x => x.blocks).ThenByDescending(x => x.num).ThenBy(x => x.uid).ToList();
            int personal = rank.FindIndex(x => x.uid == r["account"]);
            return Reply.Json(new { code = 1, data = new { personal = personal < 0 ? -1 : personal + 1, rank } });
        });
    }
}
