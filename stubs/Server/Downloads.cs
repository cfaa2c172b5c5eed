// Stand-in for the download host (Constants.DownloadURL): the version record, AI.db (SQLite, built at
// start from data/downloads/AI.sql), books.ab and word.ab (AssetBundles in the Unity stand-in's
// format, a zip of named assets), the SingSound offline package; and for the speech vendor's
// warrant endpoint (api.cloud.ssapi.cn/auth/authorize, "code" = 0 replies).
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace ProgramServer;

public sealed partial class State
{
    /// <summary>The versions the download record publishes (word, AI, books); a test may bump one.</summary>
    public readonly Dictionary<string, string> DownloadVersions = Downloads.Record["versions"].AsArray()
        .ToDictionary(v => (string)v["name"], v => (string)v["version"]);
    /// <summary>The text of SSound_Version.json; a test may change it to publish a new package.</summary>
    public string SSoundVersion = "{\"version\":\"1\"}";
    /// <summary>Every file the download host served, by name, in order.</summary>
    public readonly List<string> Downloaded = new();
}

static class Downloads
{
    const string Base = "https://game.example/ai/download/";
    // The same placeholders as the client (SingsoundEngineManager).
    const string SSoundAppKey = "YOUR_SSOUND_APP_KEY", SSoundSecretKey = "YOUR_SSOUND_SECRET_KEY";

    static readonly string Dir = Path.Combine(AppContext.BaseDirectory, "ServerData", "downloads");
    internal static readonly JsonObject Record = JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, "VersionData.json"))).AsObject();
    static readonly Lazy<Dictionary<string, byte[]>> Files = new(() => new()
    {
        ["AI.db"] = Database(File.ReadAllText(Path.Combine(Dir, "AI.sql"))),
        ["books.ab"] = Zip(Directory.GetFiles(Path.Combine(Dir, "books")).ToDictionary(Path.GetFileName, File.ReadAllBytes)),
        ["word.ab"] = Zip(BookWords().ToDictionary(w => w + ".wav", _ => BlankWav(0.5))),
        ["SSound.zip"] = Zip(new() { ["eval/"] = null, ["eval/readme.txt"] = Encoding.UTF8.GetBytes("SingSound offline evaluation resources") }),
    });

    static Reply Bytes(byte[] b, string type = "application/octet-stream") => new(200, type, b);

    public static void Map(GameServer s)
    {
        var st = s.State;
        Reply Served(string name, Reply r) { st.Downloaded.Add(name); return r; }

        s.Map(Base + "VersionData.json", r => Served("VersionData.json", Reply.Json(new
        {
            versions = st.DownloadVersions.Select(v => new { name = v.Key, version = v.Value }),
            courseCards = Record["courseCards"],
        })));
        foreach (var name in new[] { "word.ab", "AI.db", "books.ab" })
            s.Map(Base + name, r => Served(name, Bytes(Files.Value[name])));
        s.Map(Base + "ssound/SSound_Version.json", r => Served("SSound_Version.json", Bytes(Encoding.UTF8.GetBytes(st.SSoundVersion), "application/json")));
        s.Map(Base + "ssound/SSound.zip", r => Served("SSound.zip", Bytes(Files.Value["SSound.zip"], "application/zip")));

        // The warrant: request_sign = md5 of the sorted fields with app_secret first (WebTools.GetWarrantId).
        s.Map("https://api.cloud.ssapi.cn/auth/authorize", r =>
        {
            string sign = Reply.Md5("app_secret=" + SSoundSecretKey + "&appid=" + r["appid"] + "&timestamp=" + r["timestamp"]
                + "&user_client_ip=" + r["user_client_ip"] + "&user_id=" + r["user_id"]);
            if (r["appid"] != SSoundAppKey || r["request_sign"] != sign || r["user_id"] == "")
                return Reply.Json(new { code = 40001, msg = "invalid appid or sign" });
            if (!int.TryParse(r["warrant_available"], out int seconds) || seconds <= 0)
                return Reply.Json(new { code = 40002, msg = "invalid warrant_available" });
            return Reply.Json(new { code = 0, msg = "", data = new { warrant_id = Guid.NewGuid().ToString("N"), expire_at = st.Now() + seconds } });
        });
    }

    /// <summary>The words of every book in the books bundle (the clips word.ab must hold).</summary>
    static IEnumerable<string> BookWords() => Directory.GetFiles(Path.Combine(Dir, "books"), "*_*_*.json")
        .SelectMany(f => JsonNode.Parse(File.ReadAllText(f))["units"].AsArray())
        .SelectMany(u => u["words"].AsArray().Select(w => (string)w)).Distinct();

    static byte[] Database(string sql)
    {
        string path = Path.Combine(Path.GetTempPath(), "ai-" + Guid.NewGuid().ToString("N") + ".db");
        try
        {
            using (var c = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                c.Open();
                using var cmd = c.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
            return File.ReadAllBytes(path);
        }
        finally { File.Delete(path); }
    }

    /// <summary>A zip of named entries; a null entry is a folder.</summary>
    static byte[] Zip(Dictionary<string, byte[]> entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var e in entries)
            {
                var entry = zip.CreateEntry(e.Key);
                if (e.Value != null) using (var s = entry.Open()) s.Write(e.Value);
            }
        return ms.ToArray();
    }

    /// <summary>Silence: 16-bit mono PCM WAV at 16 kHz.</summary>
    static byte[] BlankWav(double seconds)
    {
        int n = (int)(16000 * seconds) * 2;
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n); w.Write(new byte[n]);
        return ms.ToArray();
    }
}
