// Stand-in for the account server's profile calls made from PKMain: the nickname (setUserName) and
// the password change, which the client sends to the test endpoint aiapp_api_test.php.
// "errorinfo" replies; every call is signed like the other account calls (safekey).
namespace ProgramServer;

static class Profile
{

    public static void Map(GameServer s)
    {
        var st = s.State;
        void Signed(string url, Func<Req, Reply> h) => s.Map(url, Accounts.SafekeyChecked(h));

        // Fields account, name (trimmed by the client): the name every later login returns.
        Signed("https://api.app.example/aiapp_api.php?action=setUserName", r =>
        {
            if (!st.Users.TryGetValue(r["account"], out var u)) return Reply.Info(13, "no such account");
            string name = r["name"].Trim();
            if (name.Length == 0 || name.Length > 20) return Reply.Info(13, "bad name");
            u.Username = name;
            return Reply.Info(1, "");
        });

        // Fields account, password (plain, M24): stored as md5, which the login compares.
        Signed("https://api.app.example/aiapp_api_test.php?action=updateUserPassword", r =>
        {
            if (!st.Users.TryGetValue(r["account"], out var u)) return Reply.Info(12, "no such account");
            if (r["password"].Length < 8) return Reply.Info(12, "bad password");
            u.PasswordMd5 = Reply.Md5(r["password"]);
            return Reply.Info(1, "");
        });
    }
}
