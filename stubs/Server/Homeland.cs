// Stand-in for the homeland world server (the calls relative to Constants.base_url, "code" = 1
// replies): for now leaving a world (LoginOutUrl), which closes the login_id session.
namespace ProgramServer;

static class Homeland
{
    public static void Map(GameServer s)
    {
        var st = s.State;

        // Fields account, login_id: code 1 when it closes that account's open session.
        s.MapBase("world/loginOut", r =>
        {
            if (int.TryParse(r["login_id"], out int id) && st.LoginIds.TryGetValue(id, out var acc) && acc == r["account"])
            {
                st.LoginIds.Remove(id);
                return Reply.Json(new { code = 1, msg = "" });
            }
            return Reply.Json(new { code = 0, msg = "no such session" });
        });
    }
}
