// Stand-in for the PK ranking server (game records server, Constants.GetPKSelfURL, GetPKTeamURL,
// GetPKSelfAllURL; "code" = 200 replies): rankings and records computed from the PK results held.
// Nothing in the game uploads results (SavePKSelfURL/SavePKTeamURL have no caller), so they come
// from data/pk.json; a test may add its own under lock(State).
using System.Text.Json;

namespace ProgramServer;

/// <summary>One player's result in a solo match.</summary>
public sealed class PkSolo
{
    public string Account, Nickname, GameID;
    public int Score;
    public long StartTime;
}

public sealed class PkMember
{
    public string Account, Nickname;
    public int Score;
}

/// <summary>One team's result in a team match (idRooms: the room).</summary>
public sealed class PkTeam
{
    public string GameID, IdRooms;
    public List<PkMember> Member = new();
    public long StartTime;
    public int TotalScore => Member.Sum(m => m.Score);
}

public sealed partial class State
{
    public readonly List<PkSolo> PkSolos = new();
    public readonly List<PkTeam> PkTeams = new();
}

static class PK
{
    const string Records = "https://game.example/ai/aisys/";
    const string AvatarBase = "https://assets.game-host.example/avatar/";

    static Reply Fail(string info) => Reply.Json(new { code = 400, info });
    static Reply Ok(object data) => Reply.Json(new { code = 200, info = "", data });
    static object Player(string account, string nickname, int score) => new { account, nickname, avatar = AvatarBase + account + ".png", score };
    static object Members(PkTeam t) => t.Member.Select(m => Player(m.Account, m.Nickname, m.Score)).ToList();

    /// <summary>Each account's best solo result in the game, best first (earlier first on a tie).</summary>
    static List<PkSolo> SoloBoard(State st, string game) => st.PkSolos.Where(s => s.GameID == game)
        .OrderByDescending(s => s.Score).ThenBy(s => s.StartTime).GroupBy(s => s.Account).Select(g => g.First()).ToList();

    static List<PkTeam> TeamBoard(State st, string game) => st.PkTeams.Where(t => t.GameID == game)
        .OrderByDescending(t => t.TotalScore).ThenBy(t => t.StartTime).ToList();

    public static void Map(GameServer s)
    {
        var st = s.State;
        var opts = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "pk.json")), opts);
        st.PkSolos.AddRange(seed.Solo);
        st.PkTeams.AddRange(seed.Team);

        // Fields account, gameID: the top 10 players (best result each) and the caller's place (ix 0: none).
        s.Map(Records + "pk/self", r =>
        {
            if (!st.Users.TryGetValue(r["account"], out var u)) return Fail("no such account");
            if (r["gameID"] == "") return Fail("gameID missing");
            var board = SoloBoard(st, r["gameID"]);
            int ix = board.FindIndex(x => x.Account == u.Account) + 1;
            var mine = ix > 0 ? board[ix - 1] : null;
            return Ok(new
            {
                result = new
                {
                    ranking = board.Take(10).Select(x => Player(x.Account, x.Nickname, x.Score)).ToList(),
                    user = new { account = u.Account, nickname = u.Username, avatar = AvatarBase + u.Account + ".png", score = mine?.Score ?? 0, ix },
                },
            });
        });

        // Fields account, gameID: the top 10 teams and the caller's best team with its place.
        s.Map(Records + "pk/team", r =>
        {
            if (!st.Users.ContainsKey(r["account"])) return Fail("no such account");
            if (r["gameID"] == "") return Fail("gameID missing");
            var board = TeamBoard(st, r["gameID"]);
            int ix = board.FindIndex(t => t.Member.Any(m => m.Account == r["account"])) + 1;
            var mine = ix > 0 ? board[ix - 1] : new PkTeam { IdRooms = "" };
            return Ok(new
            {
                result = new
                {
                    ranking = board.Take(10).Select(t => new { totalScore = t.TotalScore, member = Members(t), idRooms = t.IdRooms }).ToList(),
                    user = new { totalScore = mine.TotalScore, member = Members(mine), idRooms = mine.IdRooms, ix },
                },
            });
        });

        // Field account: every result of the caller, newest first; mold 1 solo, 2 team; ranking is
        // the result's place among that game's results.
        s.Map(Records + "pk/selfAll", r =>
        {
            string acc = r["account"];
            if (!st.Users.ContainsKey(acc)) return Fail("no such account");
            var solo = st.PkSolos.Where(x => x.Account == acc).Select(x => (x.StartTime, rec: (object)new
            {
                gameID = x.GameID, member = new[] { Player(x.Account, x.Nickname, x.Score) }, mold = 1, score = x.Score, startTime = x.StartTime,
                ranking = 1 + st.PkSolos.Count(o => o.GameID == x.GameID && o.Score > x.Score),
            }));
            var team = st.PkTeams.Where(t => t.Member.Any(m => m.Account == acc)).Select(t => (t.StartTime, rec: (object)new
            {
                gameID = t.GameID, member = Members(t), mold = 2, score = t.TotalScore, startTime = t.StartTime,
                ranking = 1 + st.PkTeams.Count(o => o.GameID == t.GameID && o.TotalScore > t.TotalScore),
            }));
            return Ok(new { record = solo.Concat(team).OrderByDescending(x => x.StartTime).Select(x => x.rec).ToList() });
        });
    }

    sealed class Seed
    {
        public List<PkSolo> Solo = new();
        public List<PkTeam> Team = new();
    }
}
