// Stand-in for the game's servers (accounts, game records, homeland worlds, downloads): one small
// ASP.NET Core program. The Unity stand-in sends every request here with the URL's path and query
// kept and the original host in X-Original-Host; this file routes on host + path (+ ?action=).
// Run: dotnet run --project stubs/Server [--urls http://127.0.0.1:5099]; tests: GameServer.Start().
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ProgramServer;

/// <summary>One request as a handler sees it.</summary>
public sealed class Req
{
    public string Host, Path;
    public IQueryCollection Query;
    public IFormCollection Form;

    /// <summary>A form field's first value, "" when absent (SaveUserStatus sends a field twice).</summary>
    public string this[string name] => Form.TryGetValue(name, out var v) && v.Count > 0 ? v[0] ?? "" : "";

    /// <summary>An uploaded file's bytes (multipart), null when absent.</summary>
    public byte[] File(string name)
    {
        var f = Form.Files.GetFile(name);
        if (f == null) return null;
        using var ms = new MemoryStream();
        f.CopyTo(ms);
        return ms.ToArray();
    }
}

public sealed record Reply(int Status, string ContentType, byte[] Body)
{
    static readonly JsonSerializerOptions opts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>One line of JSON, no trailing newline: the client parses the body's last line.</summary>
    public static Reply Json(object o) => new(200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(o, opts));
    /// <summary>The account server's reply style: {"errorinfo":{"errorid":N,"error":S}}.</summary>
    public static Reply Info(int errorid, string error) => Json(new { errorinfo = new { errorid, error } });
    /// <summary>A bare result code, with or without a message.</summary>
    public static Reply Code(int code) => Json(new { code });
    public static Reply Code(int code, string msg) => Json(new { code, msg });
    public static Reply Png(byte[] b) => new(200, "image/png", b);
    public static Reply NotFound(string what) => new(404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("no such route: " + what));

    public static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
}

public sealed class GameServer : IDisposable
{
    readonly WebApplication app;
    readonly Dictionary<string, Func<Req, Reply>> routes = new();
    readonly List<(string prefix, Func<Req, Reply> h)> prefixes = new();

    public State State { get; }
    /// <summary>The bound address, e.g. http://127.0.0.1:5080 (no trailing slash).</summary>
    public string BaseUrl { get; }

    /// <summary>Starts the server in-process (port 0 = a free port) and returns once it listens.</summary>
    public static GameServer Start(string url = "http://127.0.0.1:0") => new GameServer(url, null);

    public static void Main(string[] args)
    {
        using var s = new GameServer("http://127.0.0.1:5080", args);
        Console.WriteLine("Game server stand-in listening on " + s.BaseUrl + " (Ctrl+C stops it)");
        s.app.WaitForShutdown();
    }

    GameServer(string url, string[] args)
    {
        State = new State(Path.Combine(AppContext.BaseDirectory, "ServerData"));
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args ?? Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
        b.Logging.SetMinimumLevel(LogLevel.Warning);
        // Only the command line (--urls) may change the address; a test's url is kept as given.
        b.WebHost.UseUrls(args != null ? b.Configuration["urls"] ?? url : url);
        app = b.Build();
        app.Run(Handle);
        // Each area (one file a server: Accounts, Homeland, ...) maps its routes in a static Map(GameServer).
        foreach (var area in typeof(GameServer).Assembly.GetTypes().OrderBy(t => t.Name))
            area.GetMethod("Map", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, new[] { typeof(GameServer) })?.Invoke(null, new object[] { this });
        app.Start();
        BaseUrl = app.Urls.First().TrimEnd('/');
    }

    /// <summary>Maps a client URL as written in src ("https://host/path[?action=x]"); a trailing * maps a path prefix.</summary>
    public void Map(string url, Func<Req, Reply> h)
    {
        string key = url.Substring(url.IndexOf("://") + 3);
        if (key.EndsWith("*")) prefixes.Add((key.TrimEnd('*'), h));
        else routes[key] = h;
    }

    /// <summary>Maps a path relative to Constants.base_url: served on every base in State.BaseUrls.</summary>
    public void MapBase(string relative, Func<Req, Reply> h) => routes["base_url/" + relative] = h;

    Func<Req, Reply> Find(Req r)
    {
        string key = r.Host + r.Path;
        string action = r.Query["action"].FirstOrDefault();
        if (!string.IsNullOrEmpty(action) && routes.TryGetValue(key + "?action=" + action, out var h)) return h;
        if (routes.TryGetValue(key, out h)) return h;
        foreach (var p in prefixes)
            if (key.StartsWith(p.prefix)) return p.h;
        foreach (var b in State.BaseUrls)
            if (key.StartsWith(b) && routes.TryGetValue("base_url/" + key.Substring(b.Length), out h)) return h;
        return null;
    }

    async Task Handle(HttpContext ctx)
    {
        var rq = ctx.Request;
        var r = new Req
        {
            Host = (rq.Headers["X-Original-Host"].FirstOrDefault() ?? rq.Host.Value).ToLowerInvariant(),
            Path = rq.Path.Value,
            Query = rq.Query,
            Form = rq.HasFormContentType ? await rq.ReadFormAsync() : FormCollection.Empty,
        };
        var h = Find(r);
        Reply reply;
        lock (State) reply = h == null ? Reply.NotFound(r.Host + r.Path + rq.QueryString) : h(r);
        ctx.Response.StatusCode = reply.Status;
        ctx.Response.ContentType = reply.ContentType;
        await ctx.Response.Body.WriteAsync(reply.Body);
    }

    // ---- Test hooks: C# only. Nothing over HTTP, no setting and no start option grants a card. ----

    /// <summary>Gives the account a course card (e.g. "ENGLISH", "HIGHVIP") valid until endTime (unix seconds),
    /// with secondsLeft of learning time when given (HIGHVIP: the login's timeleft).</summary>
    public void GrantCard(string account, string cardId, long endTime, long? secondsLeft = null)
    {
        lock (State)
        {
            if (!State.Users.TryGetValue(account, out var u)) throw new ArgumentException("no such account: " + account);
            u.Cards.RemoveAll(c => c.Id == cardId);
            u.Cards.Add(new Card { Id = cardId, EndTime = endTime, SecondsLeft = secondsLeft });
        }
    }

    /// <summary>Makes the account a demo ("sales") account with an AI_DEMO quota of count evaluations.</summary>
    public void GrantDemoQuota(string account, int count)
    {
        GrantCard(account, "AI_DEMO", 0);
        lock (State)
        {
            var u = State.Users[account];
            u.Type = "sales";
            u.Cards.Find(c => c.Id == "AI_DEMO").CountRemain = count;
        }
    }

    /// <summary>Lets the login control answer status 1 (demo accounts may log in), or 0 again.</summary>
    public void OpenDemoLogin(bool open = true)
    {
        lock (State) State.DemoLoginOpen = open;
    }

    /// <summary>The last SMS code "sent" to the phone, or null.</summary>
    public string LastSmsCode(string phone)
    {
        lock (State) return State.Sms.TryGetValue(phone, out var s) ? s.Code : null;
    }

    public void Stop() => app.StopAsync().GetAwaiter().GetResult();

    public void Dispose()
    {
        Stop();
        ((IDisposable)app).Dispose();
    }
}
