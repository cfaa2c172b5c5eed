// Stand-in for the game servers' databases: the state kept in memory (users, SMS codes, homeland
// sessions) and the fixtures read from stubs/Server/data/ (copied to the output as ServerData/).
// Every handler runs under lock(State); a test that changes the state directly should lock it too.
using System.Text.Json.Nodes;

namespace ProgramServer;

public sealed class Card
{
    public string Id;
    /// <summary>Unix seconds.</summary>
    public long EndTime;
    /// <summary>Learning seconds left (HIGHVIP), set by the test's grant; null: timeleft runs to EndTime.</summary>
    public long? SecondsLeft;
    /// <summary>Evaluations left (AI_DEMO), set by the test's GrantDemoQuota.</summary>
    public int CountRemain;
}

public sealed class User
{
    public string Account, Phone, Username, PasswordMd5, Grade, Province, City, County;
    public string School = "", Type = "student";
    /// <summary>The uploaded avatar PNG; null serves the blank PNG.</summary>
    public byte[] Avatar;
    /// <summary>Empty (unpaid) unless a test's GrantCard added cards.</summary>
    public List<Card> Cards = new();
    /// <summary>Session seconds reported by UpdateUserCardTime, summed.</summary>
    public long SessionSeconds;
    /// <summary>The speech-call record ids saved by record/call (demo accounts).</summary>
    public List<string> CallRecords = new();
}

public sealed class SmsCode
{
    public string Code;
    public long SentAt;
    public bool Used;
}

/// <summary>The servers' memory; each area may add its part in its own file (partial).</summary>
public sealed partial class State
{
    /// <summary>The clock in unix seconds; a test may replace it to step past the 120 s SMS rule.</summary>
    public Func<long> Now = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public readonly Dictionary<string, User> Users = new();
    /// <summary>The last code sent per phone.</summary>
    public readonly Dictionary<string, SmsCode> Sms = new();
    /// <summary>Open homeland sessions: login_id → account.</summary>
    public readonly Dictionary<int, string> LoginIds = new();
    int nextLoginId = 1;
    /// <summary>Accounts are numbers handed out in order from 100001 (never 11 digits, so never a phone).</summary>
    public int NextAccount = 100001;
    /// <summary>The login control's answer for demo accounts: false (status 0) unless a test calls OpenDemoLogin.</summary>
    public bool DemoLoginOpen;

    /// <summary>host + path of each Constants.base_url the client may use: the default, later the worlds' hosts.</summary>
    public readonly List<string> BaseUrls = new() { "learning.example/api/" };

    /// <summary>The app version record PKUpdate reads (data/version.json); a test may change it.</summary>
    public JsonObject Version;

    public State(string dataDir)
    {
        Version = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "version.json"))).AsObject();
    }

    public User ByPhone(string phone) => Users.Values.FirstOrDefault(u => u.Phone == phone);

    /// <summary>By account id or by phone number (the sign-up hint: "log in with the account or the phone").</summary>
    public User ByAccountOrPhone(string id) => Users.TryGetValue(id, out var u) ? u : ByPhone(id);

    /// <summary>True and the code used up when it is the phone's last code, unused and under 10 minutes old.</summary>
    public bool TakeSmsCode(string phone, string code)
    {
        if (!Sms.TryGetValue(phone, out var s) || s.Used || s.Code != code || Now() - s.SentAt > 600) return false;
        s.Used = true;
        return true;
    }

    /// <summary>Opens a homeland session for the account and returns its login_id.</summary>
    public int OpenSession(string account)
    {
        LoginIds[nextLoginId] = account;
        return nextLoginId++;
    }
}
