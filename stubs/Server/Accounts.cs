// Stand-in for the account server (api.app.example/aiapp_api.php?action=..., "errorinfo" replies),
// the SMS gateway (prints each code it "sends" on the console), the avatar host, and the account
// calls of the game records server (login status, speech-call records, the app version record).
// Unpaid: cards, activation codes and the demo quota are purchase and licence checks. No user has a
// card unless a test calls GameServer.GrantCard, every serial is refused, and no account is a demo
// account with a quota, nor lets the login control pass, unless a test calls GrantDemoQuota/OpenDemoLogin.
using System.Security.Cryptography;

namespace ProgramServer;

static class Accounts
{
    // The same scrubbed placeholders as src (Constants.TKsecretid; PKLogin.LoginCtrl's salt literal).
    const string TKsecretid = "YOUR_TK_SECRET";
    const string SignSalt = "YOUR_SIGN_SALT";

    const string Api = "https://api.app.example/aiapp_api.php?action=";
    const string Records = "https://game.example/ai/aisys/";
    const string AvatarBase = "https://assets.game-host.example/avatar/";

    /// <summary>A 64×64 transparent PNG: the avatar until one is uploaded (the login waits for a valid image).</summary>
    internal static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAJ0lEQVR42u3BAQ0AAADCoPdPbQ43oAAAAAAAAAAAAAAAAAAAAIB3A0BAAAGveg7oAAAAAElFTkSuQmCC");

    static Reply Ok(object data) => Reply.Json(new { data, errorinfo = new { errorid = 1, error = "" } });

    static bool IsPhone(string s) => s.Length == 11 && s.All(char.IsAsciiDigit);
    static bool IsPng(byte[] b) => b != null && b.Length > 8 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';

    /// <summary>Every account-server call is signed: safekey = md5(TKsecretid + timestamp); 11 when wrong.</summary>
    internal static Func<Req, Reply> SafekeyChecked(Func<Req, Reply> h) =>
        r => r["timestamp"] != "" && r["safekey"] == Reply.Md5(TKsecretid + r["timestamp"]) ? h(r) : Reply.Info(11, "safekey check failed");

    /// <summary>The LoginData shape (src/LoginData.cs): login, phone login and another user's profile.</summary>
    static Reply LoginReply(State st, User u) => Ok(new
    {
        account = u.Account,
        username = u.Username,
        type = u.Type,
        avatar = AvatarBase + u.Account + ".png",
        school = u.School,
        serialnumber = "",
        grade = u.Grade,
        card = u.Cards.Select(c => new
        {
            id = c.Id,
            endtime = c.EndTime.ToString(),
            timeleft = (int)Math.Clamp(c.SecondsLeft ?? c.EndTime - st.Now(), 0, int.MaxValue),
            countremain = c.CountRemain,
        }),
        classmate = Array.Empty<object>(),
    });

    public static void Map(GameServer s)
    {
        var st = s.State;

        void Signed(string action, Func<Req, Reply> h) => s.Map(Api + action, SafekeyChecked(h));

        Signed("getLoginCode", r =>
        {
            string phone = r["phone"];
            if (!IsPhone(phone)) return Reply.Info(13, "not a phone number");
            if (st.Sms.TryGetValue(phone, out var last) && st.Now() - last.SentAt < 120) return Reply.Info(21, "wait 120 s between SMS");
            string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            st.Sms[phone] = new SmsCode { Code = code, SentAt = st.Now() };
            Console.WriteLine("[SMS to " + phone + "] your code is " + code);
            return Reply.Info(1, "");
        });

        Signed("signup", r =>
        {
            string phone = r["phone"];
            if (st.ByPhone(phone) != null) return Reply.Info(13, "phone already registered");
            if (!st.TakeSmsCode(phone, r["code"])) return Reply.Info(21, "wrong SMS code");
            var u = new User
            {
                Account = (st.NextAccount++).ToString(), Phone = phone, Username = r["name"],
                PasswordMd5 = Reply.Md5(r["password"]), // plain here; login sends md5(plain) (M24)
                Grade = r["grade"], Province = r["province"], City = r["city"], County = r["county"],
            };
            st.Users[u.Account] = u;
            return Ok(new { account = u.Account, password = r["password"] });
        });

        Signed("login", r =>
        {
            var u = st.ByAccountOrPhone(r["account"]);
            if (u == null || !string.Equals(u.PasswordMd5, r["password"], StringComparison.OrdinalIgnoreCase))
                return Reply.Info(21, "wrong account or password");
            return LoginReply(st, u);
        });

        Signed("phoneLogin", r =>
        {
            var u = st.ByPhone(r["phone"]);
            return u != null && st.TakeSmsCode(r["phone"], r["code"]) ? LoginReply(st, u) : Reply.Info(21, "wrong SMS code");
        });

        Signed("activateCard", r => Reply.Info(13, "serial number not valid"));

        Signed("getUserInfo", r => st.Users.TryGetValue(r["account"], out var u) ? LoginReply(st, u) : Reply.Info(13, "no such account"));

        Signed("updatePortrait", r =>
        {
            var png = r.File("avatar");
            if (!st.Users.TryGetValue(r["account"], out var u)) return Reply.Info(13, "no such account");
            if (!IsPng(png)) return Reply.Info(13, "avatar is not a PNG");
            u.Avatar = png;
            return Ok(new { account = u.Account, avatar = AvatarBase + u.Account + ".png" });
        });

        // The session seconds reported at quit (card "HIGHVIP", field time), taken off the card's budget.
        Signed("updateUserCardTime", r =>
        {
            if (!st.Users.TryGetValue(r["account"], out var u)) return Reply.Info(13, "no such account");
            if (!int.TryParse(r["time"], out int t) || t < 0) return Reply.Info(13, "bad time");
            u.SessionSeconds += t;
            var c = u.Cards.Find(k => k.Id == r["card"] && k.SecondsLeft != null);
            if (c != null) c.SecondsLeft = Math.Max(0, c.SecondsLeft.Value - t);
            return Reply.Info(1, "");
        });

        // One evaluation taken off the demo quota (card "AI_DEMO", field count); 13 when it is spent.
        // countremain is the count before this call: the client stores it less one (WebTools.UpdateChivoxTime).
        Signed("updateUserCardCount", r =>
        {
            if (!st.Users.TryGetValue(r["account"], out var u)) return Reply.Info(13, "no such account");
            var c = u.Cards.Find(k => k.Id == r["card"]);
            if (!int.TryParse(r["count"], out int n) || n < 1 || c == null || c.CountRemain < n) return Reply.Info(13, "no count left");
            c.CountRemain -= n;
            return Ok(new { countremain = c.CountRemain + n });
        });

        // The avatar URL of the login reply: the uploaded PNG or the blank one.
        s.Map(AvatarBase + "*", r =>
        {
            string name = Path.GetFileName(r.Path);
            return name.EndsWith(".png") && st.Users.TryGetValue(name[..^4], out var u)
                ? Reply.Png(u.Avatar ?? BlankPng) : Reply.NotFound(r.Host + r.Path);
        });

        // Login control for "sales" (demo) accounts: sign = md5(timestamp + salt), 401 when wrong.
        // The request names no account, so there is nothing to look up: status 0 keeps demo accounts
        // out (unpaid), status 1 only after a test's OpenDemoLogin.
        s.Map(Records + "user/loginStatus", r => r["timestamp"] != "" && r["sign"] == Reply.Md5(r["timestamp"] + SignSalt)
            ? Reply.Json(new { code = 200, msg = "", data = new { status = st.DemoLoginOpen ? 1 : 0 } })
            : Reply.Json(new { code = 401, msg = "bad sign" }));

        // A demo account's speech-call record (account, recordid), saved before its quota is counted down.
        s.Map(Records + "record/call", r =>
        {
            if (!st.Users.TryGetValue(r["account"], out var u) || u.Type != "sales" || r["recordid"] == "") return Reply.Code(400, "not a demo account's record");
            u.CallRecords.Add(r["recordid"]);
            return Reply.Code(200, "");
        });

        // The app version record PKUpdate GETs (literal URL in src/PKUpdate.cs): data.version is a PKVersion.
        s.Map(Records + "game/ver", r => Reply.Json(new { code = 200, data = new { version = st.Version } }));
    }
}
