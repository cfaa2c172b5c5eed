// Stand-in for the attack on a homeland plot (calls relative to Constants.base_url): spending energy
// on an attack, drawing an "other subject" question (fixtures data/questions.json; its page and its
// answer page for the embedded browser), saving a question's or a word's answer (appended to the answer
// log State.Answers and to the world's HomelandWorld.Answers; a right answer damages the attacked plot
// or captures it), the words learned, reports of faulty questions, and the word audio (a blank clip).
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace ProgramServer;

/// <summary>An "other subject" multiple-choice question; Unit is the unit's number in its book.</summary>
public sealed class Question
{
    public int TitleId, Subject, Pharse, Edition, Grade, Unit, EstimatedTime, Knowledge, Difficulty;
    public string Title, Answer, KnowledgeName;
    public List<string> Options;
    /// <summary>The unit's id as course/units gives it.</summary>
    public int UnitId => Edition * 1000 + Grade * 10 + Unit;
    /// <summary>The answer may list alternatives joined by '|'; any one of them is right.</summary>
    public bool Accepts(string given) => given != "" && Answer.Split('|').Contains(given);
}

public sealed partial class State
{
    List<Question> questions;
    public List<Question> Questions => questions ??= JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData", "questions.json")))["questions"]
        .AsArray().Select(q => new Question
        {
            TitleId = (int)q["titleid"], Subject = (int)q["subjectId"], Pharse = (int)q["pharseId"], Edition = (int)q["editionId"],
            Grade = (int)q["gradeId"], Unit = (int)q["unit"], Title = (string)q["title"], Answer = (string)q["answer"],
            Options = q["options"].AsArray().Select(o => (string)o).ToList(), EstimatedTime = (int)q["estimatedTime"],
            Knowledge = (int)q["knowledge"], KnowledgeName = (string)q["knowledgeName"], Difficulty = (int)q["difficulty"],
        }).ToList();

    /// <summary>Attacks paid for with energy and not yet answered: account → plot.</summary>
    public readonly Dictionary<string, int> Attacks = new();
    /// <summary>Reports of faulty questions: who, which question.</summary>
    public readonly List<(string Account, int TitleId)> WrongReports = new();

    /// <summary>The first book (a grade of the course tree, with its edition's editionId and editionName added)
    /// that matches (edition id, grade node); null when none does.</summary>
    public JsonNode BookOf(Func<int, JsonNode, bool> match)
    {
        foreach (var e in Courses.SelectMany(sj => sj["list"].AsArray()).SelectMany(p => p["list"].AsArray()))
            foreach (var g in e["list"].AsArray())
                if (match((int)e["editionId"], g))
                {
                    var book = g.DeepClone();
                    book["editionId"] = (int)e["editionId"];
                    book["editionName"] = (string)e["name"];
                    return book;
                }
        return null;
    }

    /// <summary>Fills an answer's edition, grade and unit (ids and names) from the course tree.</summary>
    public void Place(Answer a, JsonNode book, int unit)
    {
        a.Edition = (int)book["editionId"];
        a.EditionName = (string)book["editionName"];
        a.Grade = (int)book["gradeId"];
        a.GradeName = (string)book["gradeName"];
        a.Unit = a.Edition * 1000 + a.Grade * 10 + unit;
        var units = book["units"].AsArray();
        a.UnitName = unit >= 1 && unit <= units.Count ? (string)units[unit - 1] : "";
    }
}

static class Attack
{
    const string Pages = "https://learning.example/static/question/";
    const string WordAudio = "https://game.example/ai/audio/word/";
    /// <summary>A right answer takes this much HP off the plot; at 0 the plot is captured.</summary>
    public const int Damage = 50;
    /// <summary>Gems for a hit and for a capture (twice as many while the self buff "04" lasts).</summary>
    public const int HitGems = 5, CaptureGems = 20;
    /// <summary>A word answer is right (and the word learned) from this score on.</summary>
    public const float LearnedScore = 90;
    const long OnlineSeconds = 15 * 60;

    static bool Active(PlotBuff b, long now) => b.Until == -1 || b.Until > now;

    static Reply Html(string title, string body) => new(200, "text/html; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(
        "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body>" + body + "</body></html>"));

    public static void Map(GameServer s)
    {
        var st = s.State;
        var w = st.Homeland;

        // Fields account, bid: one energy for an attack on the plot. -1 no such user or plot, -2 no energy
        // left, -31 the plot is shielded by its owner's novice protection (buff "01"). novice_expires is
        // sent once the player's own novice protection has ended.
        s.MapBase("energy/use", r =>
        {
            if (!st.Users.ContainsKey(r["account"]) || !int.TryParse(r["bid"], out int bid) || !w.Map.Plots.TryGetValue(bid, out var plot)) return Reply.Code(-1);
            long now = st.Now();
            var p = w.Player(r["account"], now);
            if (p.Energy <= 0) return Reply.Code(-2);
            if (plot.Owner != "" && plot.Owner != p.Account && plot.Buffs.Any(b => b.Id == "01" && Active(b, now))) return Reply.Code(-31);
            p.Energy--;
            st.Attacks[p.Account] = bid;
            var reply = new JsonObject { ["code"] = 1, ["total_energy"] = w.TotalEnergy, ["energy"] = p.Energy };
            if (p.NoviceUntil <= now) reply["novice_expires"] = p.NoviceUntil;
            return Reply.Json(reply);
        });

        // Fields account, subjectId, pharseId, editionId, gradeId, units ("id_id"): a question of those
        // units that the account has not yet answered right; -4 when there is none (the grade is done).
        s.MapBase("question/other", r =>
        {
            string account = r["account"];
            if (!st.Users.ContainsKey(account) || !int.TryParse(r["subjectId"], out int sj) || !int.TryParse(r["pharseId"], out int p)
                || !int.TryParse(r["editionId"], out int e) || !int.TryParse(r["gradeId"], out int g) || r["units"] == "") return Reply.Code(-1);
            var units = r["units"].Split('_').Select(u => int.TryParse(u, out int id) ? id : 0).ToHashSet();
            var left = st.Questions.Where(q => q.Subject == sj && q.Pharse == p && q.Edition == e && q.Grade == g && units.Contains(q.UnitId)
                && !st.Answers.Any(a => a.Account == account && a.TitleId == q.TitleId && a.Right)).ToList();
            if (left.Count == 0) return Reply.Code(-4);
            var q = left[Random.Shared.Next(left.Count)];
            return Reply.Json(new
            {
                code = 200,
                data = new
                {
                    subjectId = q.Subject.ToString(), editionId = q.Edition.ToString(), pharseId = q.Pharse.ToString(), gradeId = q.Grade.ToString(),
                    unitId = q.UnitId.ToString(), title = q.Title, titleid = q.TitleId, numberOptions = q.Options.Count,
                    options = q.Options.Select((op, i) => new { id = ((char)('A' + i)).ToString(), op }), answer = q.Answer, estimatedTime = q.EstimatedTime,
                },
                link = Pages + q.TitleId + ".html",
                rightLink = Pages + q.TitleId + "-answer.html",
            });
        });

        // The question's page (text and options) and its answer page.
        s.Map(Pages + "*", r =>
        {
            string name = r.Path.Substring(r.Path.LastIndexOf('/') + 1).Replace(".html", "");
            bool answer = name.EndsWith("-answer");
            var q = int.TryParse(answer ? name[..^7] : name, out int id) ? st.Questions.FirstOrDefault(x => x.TitleId == id) : null;
            if (q == null) return Reply.NotFound(r.Host + r.Path);
            string body = "<p>" + WebUtility.HtmlEncode(q.Title) + "</p><ol type=\"A\">"
                + string.Concat(q.Options.Select(o => "<li>" + WebUtility.HtmlEncode(o) + "</li>")) + "</ol>";
            if (answer) body += "<p>正确答案：" + WebUtility.HtmlEncode(q.Answer) + "</p><p>知识点：" + WebUtility.HtmlEncode(q.KnowledgeName) + "</p>";
            return Html(answer ? "题目详解" : "题目", body);
        });

        // Fields account, subjectId, editionId, pharseId, gradeId, unitId, titleid, answers, score, spend_time, bid.
        // The answer is judged against the question, logged, and a right one hits the plot.
        s.MapBase("question/saveOtherScore", r =>
        {
            var q = int.TryParse(r["titleid"], out int id) ? st.Questions.FirstOrDefault(x => x.TitleId == id) : null;
            if (q == null || !st.Users.ContainsKey(r["account"])) return Reply.Code(-1);
            bool right = q.Accepts(r["answers"]);
            var a = new Answer
            {
                Account = r["account"], Time = st.Now(), Subject = q.Subject, TitleId = q.TitleId, Title = q.Title, Knowledge = q.Knowledge,
                KnowledgeName = q.KnowledgeName, Difficulty = q.Difficulty, Given = r["answers"], Right = right, Score = right ? 100 : 0,
                SpendTime = int.TryParse(r["spend_time"], out int t) ? t : 0,
            };
            st.Place(a, st.BookOf((e, g) => e == q.Edition && (int)g["gradeId"] == q.Grade), q.Unit);
            return Reply.Json(Hit(st, a, r["bid"]));
        });

        // Fields account, word, score, spend_time, bookid, unit (its number in the book), bid, mold: the word's
        // answer is logged (right from LearnedScore on) and a right one hits the plot; the reply repeats the score.
        s.MapBase("word/saveScore", r =>
        {
            var book = st.BookOf((_, g) => (string)g["bookid"] == r["bookid"]);
            if (book == null || !st.Users.ContainsKey(r["account"]) || r["word"] == "" || !int.TryParse(r["unit"], out int unit)
                || !float.TryParse(r["score"].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float score)) return Reply.Code(-1);
            var a = new Answer
            {
                Account = r["account"], Time = st.Now(), Word = r["word"], Given = r["word"], Right = score >= LearnedScore, Score = (int)score,
                SpendTime = int.TryParse(r["spend_time"], out int t) ? t : 0,
            };
            st.Place(a, book, unit);
            var reply = Hit(st, a, r["bid"]);
            reply["score"] = score;
            return Reply.Json(reply);
        });

        // Field account: the words answered right (LearnedScore or more) per book and unit, with the best score.
        s.MapBase("word/learned", r =>
        {
            string account = r["account"];
            if (!st.Users.ContainsKey(account)) return Reply.Code(-1);
            var learned = st.Answers.Where(a => a.Account == account && a.Word != null && a.Score >= LearnedScore)
                .GroupBy(a => (string)st.BookOf((e, g) => e == a.Edition && (int)g["gradeId"] == a.Grade)?["bookid"] ?? "").Where(b => b.Key != "").Select(b => new
                {
                    bookid = b.Key,
                    units = b.GroupBy(a => a.Unit - a.Edition * 1000 - a.Grade * 10).Select(u => new
                    {
                        unit = u.Key.ToString(),
                        words = u.GroupBy(a => a.Word).Select(x => new { word = x.Key, score = x.Max(a => a.Score) }),
                    }),
                });
            return Reply.Json(new { code = 1, data = learned });
        });

        // Fields account, subjectId, editionId, gradeId, unitId, titleid: a faulty question reported (200).
        s.MapBase("question/submitWrong", r =>
        {
            if (!st.Users.ContainsKey(r["account"]) || !int.TryParse(r["titleid"], out int id) || st.Questions.All(q => q.TitleId != id)) return Reply.Code(-1);
            st.WrongReports.Add((r["account"], id));
            return Reply.Code(200);
        });

        // GET <word>.mp3: a blank clip (no recordings here).
        s.Map(WordAudio + "*", r => new Reply(200, "audio/mpeg", Array.Empty<byte>()));
    }

    /// <summary>
    /// Logs the answer, then applies it to the plot attacked (the one the energy was spent on): -1 when no
    /// attack on that plot is open, -2 for a wrong answer. A right one takes Damage off the plot (code 1),
    /// or only the plot's shield ("02": guard_ts 0), or captures it at 0 HP (code 2): the plot passes to
    /// the attacker at full HP with their flag, the base is given up, a novice's protection goes with it,
    /// and a previous owner who is not online gets an offline message.
    /// </summary>
    static JsonObject Hit(State st, Answer a, string bidText)
    {
        var w = st.Homeland;
        st.Answers.Add(a);
        w.Answers.Add(new HomelandAnswer { Account = a.Account, Time = a.Time, Right = a.Right });
        if (!int.TryParse(bidText, out int bid) || !st.Attacks.TryGetValue(a.Account, out int attacked) || attacked != bid) return new JsonObject { ["code"] = -1 };
        st.Attacks.Remove(a.Account);
        if (!a.Right) return new JsonObject { ["code"] = -2 };

        long now = a.Time;
        var p = w.Player(a.Account, now);
        var plot = w.Map.Plots[bid];
        int gemsFactor = p.SelfBuffs.GetValueOrDefault("04") > now ? 2 : 1;
        var reply = new JsonObject { ["code"] = 1 };
        var shield = plot.Buffs.FirstOrDefault(b => b.Id == "02" && Active(b, now));
        if (shield != null)
        {
            plot.Buffs.Remove(shield);
            reply["guard_ts"] = 0;
        }
        else plot.PresentHP = Math.Max(0, plot.PresentHP - Damage);

        bool capture = plot.PresentHP <= 0;
        if (capture)
        {
            string before = plot.Owner;
            plot.FlagMId = w.Map.OwnedBy(p.Account).Select(x => x.FlagMId).FirstOrDefault(plot.FlagMId);
            plot.Owner = p.Account;
            plot.PresentHP = plot.HP;
            plot.Buffs.Clear();
            if (p.NoviceUntil > now) plot.Buffs.Add(new PlotBuff { Id = "01", Until = p.NoviceUntil });
            p.BaseId = -1;
            if (before != "" && !Online(st, before, now))
            {
                var inbox = w.Player(before, now).Offline;
                string name = st.Users.TryGetValue(p.Account, out var u) ? u.Username : p.Account;
                string date = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(TimeSpan.FromHours(8)).ToString("yyyy-MM-dd HH:mm");
                var last = inbox.LastOrDefault();
                if (last != null && last.User == name && last.Date[..10] == date[..10]) last.Blocks++;
                else inbox.Add(new OfflineMessage { User = name, Blocks = 1, Date = date });
            }
            reply["code"] = 2;
        }
        p.Gems += (capture ? CaptureGems : HitGems) * gemsFactor;
        reply["blood"] = capture ? 0 : plot.PresentHP;
        reply["is_capture"] = capture;
        reply["gem_amount"] = p.Gems;
        if (p.NoviceUntil <= now) reply["novice_expires"] = p.NoviceUntil;
        return reply;
    }

    /// <summary>Whether the account has a homeland session seen (entry or heartbeat) in the last 15 minutes.</summary>
    static bool Online(State st, string account, long now)
        => st.LoginIds.Any(kv => kv.Value == account && st.Homeland.SessionSeen.TryGetValue(kv.Key, out long seen) && now - seen <= OnlineSeconds);
}
