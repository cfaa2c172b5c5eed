// Stand-in for the textbook part of the content server (calls relative to Constants.base_url, "code"
// 200 replies): the course tree (data/courses.json) with each user's unlocked grades and the book
// covers, the units of a book, each user's saved unit selection and English exercise types, textbook
// unlocks and changes, and the unlock records. Unlocking needs the subject's course card, a purchase
// check: no user has one unless a test calls GameServer.GrantCard.
using System.Text.Json.Nodes;

namespace ProgramServer;

/// <summary>A subject's unlocked textbook: grades up to Grade of one stage and edition.</summary>
public sealed class OpenedBook
{
    public int Pharse, Edition, Grade, Changes;
    public long OpenDate;
}

/// <summary>One user's textbooks.</summary>
public sealed class Shelf
{
    /// <summary>By subject id.</summary>
    public readonly Dictionary<int, OpenedBook> Opened = new();
    /// <summary>The saved unit selection (SetUserUnitsUrl's gradeUnits data) by subject, stage and edition.</summary>
    public readonly Dictionary<(int s, int p, int e), JsonArray> Units = new();
    /// <summary>English exercise types, e.g. "1_2_5"; "" = none saved.</summary>
    public string LearnMode = "";
}

public sealed partial class State
{
    /// <summary>Changes of a subject's textbook allowed after its first unlock.</summary>
    public const int BookChangeLimit = 3;

    JsonArray courses;
    public JsonArray Courses => courses ??= JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "courses.json")))["subjects"].AsArray();

    public readonly Dictionary<string, Shelf> Shelves = new();
    public Shelf ShelfOf(string account) => Shelves.TryGetValue(account, out var s) ? s : Shelves[account] = new Shelf();

    static JsonNode ById(JsonNode list, string key, int id) => list?.AsArray().FirstOrDefault(n => (int)n[key] == id);
    public JsonNode Edition(int s, int p, int e) => ById(ById(ById(Courses, "subjectId", s)?["list"], "pharseId", p)?["list"], "editionId", e);
    public JsonNode Book(int s, int p, int e, int g) => ById(Edition(s, p, e)?["list"], "gradeId", g);

    /// <summary>The names of the grades an unlock of grade g opens: every grade of the edition up to g.</summary>
    public List<string> OpenedGrades(int s, int p, int e, int g) =>
        Edition(s, p, e)["list"].AsArray().Where(n => (int)n["gradeId"] <= g).Select(n => (string)n["gradeName"]).ToList();

    /// <summary>The course card of a subject (Constants.SubjectDic).</summary>
    static string SubjectCard(int s) => s switch { 1 => "CHINESE", 2 => "MATH", 3 => "ENGLISH", _ => "" };

    public Card SubjectCardOf(string account, int s) => Users[account].Cards.FirstOrDefault(c => c.Id == SubjectCard(s));

    /// <summary>
    /// Unlocks (or changes) a subject's textbook; the reply's "open": 1 opened, -1 no card for the
    /// subject, -2 the card has expired, -3 the changes are used up. The same book again is no change.
    /// </summary>
    public int OpenBook(string account, int s, int p, int e, int g)
    {
        var card = SubjectCardOf(account, s);
        if (card == null) return -1;
        if (card.EndTime <= Now()) return -2;
        var shelf = ShelfOf(account);
        shelf.Opened.TryGetValue(s, out var old);
        if (old != null && old.Pharse == p && old.Edition == e && old.Grade == g) return 1;
        if (old != null && old.Changes >= BookChangeLimit) return -3;
        shelf.Opened[s] = new OpenedBook { Pharse = p, Edition = e, Grade = g, OpenDate = Now(), Changes = old == null ? 0 : old.Changes + 1 };
        // A new book drops the subject's saved units, as the client does (RemoveSubject without a deletion record).
        foreach (var k in shelf.Units.Keys.Where(k => k.s == s).ToList()) shelf.Units.Remove(k);
        return 1;
    }
}

static class Books
{
    const string Covers = "https://game.example/ai/images/book/";

    static bool Ints(Req r, bool grade, out int s, out int p, out int e, out int g)
    {
        g = 0;
        return int.TryParse(r["subjectId"], out s) & int.TryParse(r["pharseId"], out p) & int.TryParse(r["editionId"], out e)
            & (!grade || int.TryParse(r["gradeId"], out g));
    }

    public static void Map(GameServer s)
    {
        var st = s.State;

        // Field account: the whole tree; each grade's open is 1 up to the user's unlocked grade of its edition.
        s.MapBase("course/all", r =>
        {
            if (!st.Users.ContainsKey(r["account"])) return Reply.Code(-1);
            var shelf = st.ShelfOf(r["account"]);
            var tree = st.Courses.DeepClone().AsArray();
            foreach (var sub in tree)
                foreach (var ph in sub["list"].AsArray())
                    foreach (var ed in ph["list"].AsArray())
                        foreach (var gr in ed["list"].AsArray())
                        {
                            var o = gr.AsObject();
                            o["coverPicture"] = Covers + (string)o["bookid"] + ".png";
                            o["open"] = shelf.Opened.TryGetValue((int)sub["subjectId"], out var b) && b.Pharse == (int)ph["pharseId"]
                                && b.Edition == (int)ed["editionId"] && b.Grade >= (int)o["gradeId"] ? 1 : 0;
                            o.Remove("bookid");
                            o.Remove("units");
                        }
            return Reply.Json(new JsonObject { ["code"] = 200, ["data"] = tree });
        });

        s.Map(Covers + "*", r => Reply.Png(Accounts.BlankPng));

        // Fields subjectId, pharseId, editionId, gradeId: the book's id and units.
        s.MapBase("course/units", r =>
        {
            var book = Ints(r, true, out int sj, out int p, out int e, out int g) ? st.Book(sj, p, e, g) : null;
            if (book == null) return Reply.Code(-1);
            var names = book["units"].AsArray().Select(n => (string)n).ToList();
            var units = names.Select((n, i) => new { id = e * 1000 + g * 10 + i + 1, name = n, unit = i + 1 });
            return Reply.Json(new { code = 200, data = new { bookid = (string)book["bookid"], units } });
        });

        // Fields account, subjectId, pharseId, editionId, gradeId, teacher: code -1 bad fields, -3 no such
        // book; else 200 with the account's open code and the grades now open.
        s.MapBase("course/open", r =>
        {
            if (!Ints(r, true, out int sj, out int p, out int e, out int g) || !st.Users.ContainsKey(r["account"])) return Reply.Code(-1);
            if (st.Book(sj, p, e, g) == null) return Reply.Code(-3);
            int open = st.OpenBook(r["account"], sj, p, e, g);
            var grades = open == 1 ? st.OpenedGrades(sj, p, e, g) : new List<string>();
            return Reply.Json(new { code = 200, data = new[] { new { account = r["account"], open, openGrade = grades } } });
        });

        // Fields students, account: one record per unlocked textbook ("subject·edition", grades, dates).
        s.MapBase("course/openingRecord", r =>
        {
            string acc = r["students"];
            if (!st.Users.ContainsKey(acc)) return Reply.Code(-1);
            var list = st.ShelfOf(acc).Opened.Select(kv =>
            {
                var sub = ById(st.Courses, kv.Key);
                return new
                {
                    subject = (string)sub["subjectName"] + "·" + (string)st.Edition(kv.Key, kv.Value.Pharse, kv.Value.Edition)["name"],
                    grade = st.OpenedGrades(kv.Key, kv.Value.Pharse, kv.Value.Edition, kv.Value.Grade),
                    openDate = kv.Value.OpenDate,
                    subjectId = kv.Key,
                    endDate = st.SubjectCardOf(acc, kv.Key)?.EndTime ?? 0,
                    teacher = "",
                };
            }).ToList();
            return Reply.Json(new { code = 200, data = list.Count == 0 ? new object[0] : new object[] { new { account = acc, list } } });
        });

        // Field students: the saved English exercise types.
        s.MapBase("course/enMode", r => st.Users.ContainsKey(r["students"])
            ? Reply.Json(new { code = 200, data = new[] { new { learn_mode = st.ShelfOf(r["students"]).LearnMode } } }) : Reply.Code(-1));

        // Fields students, learn_mode ("1_2_5": QuestionType values joined by '_').
        s.MapBase("course/saveEnMode", r =>
        {
            string mode = r["learn_mode"];
            if (!st.Users.ContainsKey(r["students"]) || mode.Split('_').Any(t => !int.TryParse(t, out int q) || q < 1 || q > 6)) return Reply.Code(-1);
            st.ShelfOf(r["students"]).LearnMode = mode;
            return Reply.Code(200);
        });

        // Field account: code 1 with the saved selection (data and the top-level other), -1 when none.
        s.MapBase("word/optionalConfig", r =>
        {
            if (!st.Users.ContainsKey(r["account"])) return Reply.Code(-1);
            var other = new JsonArray(st.ShelfOf(r["account"]).Units.Select(kv => (JsonNode)new JsonObject
            {
                ["subjectId"] = kv.Key.s, ["pharseId"] = kv.Key.p, ["editionId"] = kv.Key.e, ["learnMode"] = "", ["list"] = kv.Value.DeepClone(),
            }).ToArray());
            return other.Count == 0 ? Reply.Code(-1) : Reply.Json(new JsonObject { ["code"] = 1, ["data"] = other.DeepClone(), ["other"] = other });
        });

        // Fields account, subjectId, pharseId, editionId, gradeUnits ({"data":[{gradeId, bookid, unit, aiwordUnit}]}):
        // stores the book's selection; an empty data list removes it.
        s.MapBase("course/setUnits", r =>
        {
            JsonArray data;
            try { data = JsonNode.Parse(r["gradeUnits"])["data"].AsArray(); } catch (Exception) { return Reply.Code(-1); }
            if (!Ints(r, false, out int sj, out int p, out int e, out _) || !st.Users.ContainsKey(r["account"]) || st.Edition(sj, p, e) == null) return Reply.Code(-1);
            var units = st.ShelfOf(r["account"]).Units;
            if (data.Count == 0) units.Remove((sj, p, e));
            else units[(sj, p, e)] = data;
            return Reply.Code(200);
        });
    }

    static JsonNode ById(JsonArray subjects, int id) => subjects.First(n => (int)n["subjectId"] == id);
}
