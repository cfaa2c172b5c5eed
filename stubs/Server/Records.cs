// Stand-in for the records server (the calls relative to Constants.base_url that "My info" makes,
// "code" = 200 replies) and its wrong-question page: the learning report, the study calendar and
// the wrong-word and wrong-question books, each computed from the answer log (State.Answers) of the
// account sent. b_ts..e_ts is a range of unix seconds, end excluded; days are the server's local days.
using System.Text.Encodings.Web;

namespace ProgramServer;

static class Records
{
    const string WrongPage = "https://learning.example/static/wrong/topics.html";
    static readonly Dictionary<int, string> SubjectNames = new() { [1] = "语文", [2] = "数学", [3] = "英语" };

    static Reply Fail(string msg) => Reply.Json(new { code = 400, msg });
    static Reply Ok(object data) => Reply.Json(new { code = 200, data });
    static Reply Html(string body) => new(200, "text/html; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(
        "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>错题集</title></head><body>" + body + "</body></html>"));

    static DateTime Day(long t) => DateTimeOffset.FromUnixTimeSeconds(t).LocalDateTime.Date;
    static long Unix(DateTime localDay) => new DateTimeOffset(localDay).ToUnixTimeSeconds();
    static string Date(DateTime day) => day.ToString("yyyy-MM-dd");
    static int Percent(int part, int whole) => whole == 0 ? 0 : part * 100 / whole;

    /// <summary>The account's answers, or an error reply: unknown account, or a bad range when one is asked for.</summary>
    static Reply Log(State st, Func<string, string> field, bool range, out IEnumerable<Answer> log)
    {
        log = null;
        string account = field("account");
        if (!st.Users.ContainsKey(account)) return Fail("no such account");
        log = st.Answers.Where(a => a.Account == account);
        if (!range) return null;
        if (!long.TryParse(field("b_ts"), out long b) || !long.TryParse(field("e_ts"), out long e)) return Fail("bad b_ts/e_ts");
        log = log.Where(a => a.Time >= b && a.Time < e);
        return null;
    }

    /// <summary>The answers of one subject (form field id).</summary>
    static Reply Subject(State st, Req r, out IEnumerable<Answer> log)
    {
        var fail = Log(st, f => r[f], false, out log);
        if (fail != null) return fail;
        if (!int.TryParse(r["id"], out int id)) return Fail("bad id");
        log = log.Where(a => a.Subject == id);
        return null;
    }

    static bool Question(Answer a) => a.Word == null;

    /// <summary>Questions answered, right, and the share right in % (one decimal).</summary>
    static (int total, int right, double accuracy) Totals(IEnumerable<Answer> xs)
    {
        int n = xs.Count(), right = xs.Count(a => a.Right);
        return (n, right, n == 0 ? 0 : Math.Round(100.0 * right / n, 1));
    }

    public static void Map(GameServer s)
    {
        var st = s.State;

        // E6: per day, every answer of the subject: {date, total, master (right), notMaster, usetime (s)}.
        s.MapBase("record/progress", r => Subject(st, r, out var log) ?? Ok(log.GroupBy(a => Day(a.Time)).OrderBy(g => g.Key)
            .Select(g => new { date = Date(g.Key), total = g.Count(), master = g.Count(a => a.Right), notMaster = g.Count(a => !a.Right), usetime = g.Sum(a => a.SpendTime) })));

        // E7: per day, questions answered and the share right.
        s.MapBase("record/topicCount", r => Subject(st, r, out var log) ?? Ok(log.Where(Question).GroupBy(a => Day(a.Time)).OrderBy(g => g.Key)
            .Select(g => new { date = Date(g.Key), total = g.Count(), rate = Percent(g.Count(a => a.Right), g.Count()) })));

        // E8: knowledge points with wrong answers: {name, total, rate (% wrong)}.
        s.MapBase("record/weakKnowledge", r => Subject(st, r, out var log) ?? Ok(log.Where(a => Question(a) && a.KnowledgeName != "")
            .GroupBy(a => a.KnowledgeName).Where(g => g.Any(a => !a.Right))
            .Select(g => new { name = g.Key, total = g.Count(), rate = Percent(g.Count(a => !a.Right), g.Count()) })));

        // E9: the days with questions answered.
        s.MapBase("record/calendar", r => Subject(st, r, out var log) ?? Ok(log.Where(Question).GroupBy(a => Day(a.Time)).OrderBy(g => g.Key)
            .Select(g => new { ts = Unix(g.Key), total = g.Count(), correct_num = g.Count(a => a.Right), accuracy = Percent(g.Count(a => a.Right), g.Count()), date = Date(g.Key) })));

        // E10: one day's questions (ts = its local midnight; absent = today), in all and per difficulty.
        s.MapBase("record/todayTopics", r =>
        {
            var fail = Subject(st, r, out var log);
            if (fail != null) return fail;
            long b = Unix(DateTime.Today);
            if (r["ts"] != "" && !long.TryParse(r["ts"], out b)) return Fail("bad ts");
            var day = log.Where(a => Question(a) && a.Time >= b && a.Time < b + 86400).ToList();
            var (total, right, accuracy) = Totals(day);
            return Ok(new
            {
                total, correct_num = right, accuracy,
                list = day.GroupBy(a => a.Difficulty).OrderBy(g => g.Key).Select(g =>
                {
                    var t = Totals(g);
                    return new { diff = g.Key, t.total, correct_num = t.right, t.accuracy };
                }),
            });
        });

        // E1: the subjects with wrong questions in the range, after {0, 全部} (id 0 = all subjects).
        s.MapBase("wrong/subjects", r =>
        {
            var fail = Log(st, f => r[f], true, out var log);
            if (fail != null) return fail;
            var ids = log.Where(a => Question(a) && !a.Right).Select(a => a.Subject).Distinct().OrderBy(i => i).ToList();
            if (ids.Count == 0) return Ok(Array.Empty<object>());
            return Ok(ids.Select(i => new { id = i, value = SubjectNames.GetValueOrDefault(i, "科目" + i) }).Prepend(new { id = 0, value = "全部" }));
        });

        // E2: the subject's (0 = all) wrong questions as a tree: edition > grade > units > knowledge.
        s.MapBase("wrong/topics", r =>
        {
            var fail = Log(st, f => r[f], true, out var log);
            if (fail != null) return fail;
            if (!int.TryParse(r["id"], out int id)) return Fail("bad id");
            var wrong = log.Where(a => Question(a) && !a.Right && (id == 0 || a.Subject == id));
            return Ok(wrong.GroupBy(a => (a.Edition, a.EditionName)).Select(e => new
            {
                id = e.Key.Edition, name = e.Key.EditionName,
                grade = e.GroupBy(a => (a.Grade, a.GradeName)).Select(g => new
                {
                    id = g.Key.Grade, name = g.Key.GradeName,
                    units = g.GroupBy(a => (a.Unit, a.UnitName)).Select(u => new
                    {
                        id = u.Key.Unit, name = u.Key.UnitName,
                        knowledge = u.Where(a => a.KnowledgeName != "").GroupBy(a => (a.Knowledge, a.KnowledgeName)).Select(k => new { id = k.Key.Knowledge, name = k.Key.KnowledgeName }),
                    }),
                }),
            }));
        });

        // E3: the page the embedded browser shows: the wrong questions down to the level asked
        // (1 subject, 2 + edition, 3 + grade, 4 + unit, 5 + knowledge point).
        s.Map(WrongPage, r =>
        {
            var fail = Log(st, f => r.Query[f].FirstOrDefault() ?? "", true, out var log);
            if (fail != null) return fail;
            string[] keys = { "subjectId", "editionId", "gradeId", "unitId", "kId" };
            Func<Answer, int>[] of = { a => a.Subject, a => a.Edition, a => a.Grade, a => a.Unit, a => a.Knowledge };
            int.TryParse(r.Query["level"].FirstOrDefault(), out int level);
            var wrong = log.Where(a => Question(a) && !a.Right);
            for (int i = 0; i < Math.Min(level, 5); i++)
            {
                string v = r.Query[keys[i]].FirstOrDefault() ?? "";
                if (!int.TryParse(v, out int want)) return Fail("bad " + keys[i]);
                int k = i;
                if (k > 0 || want != 0) wrong = wrong.Where(a => of[k](a) == want);
            }
            var h = HtmlEncoder.Default;
            var items = wrong.Select(a => "<li><p>" + h.Encode(a.Title) + "</p><p>你的答案：" + h.Encode(a.Given) + "</p></li>").ToList();
            return Html(items.Count == 0 ? "<p>没有错题</p>" : "<ol>" + string.Concat(items) + "</ol>");
        });
        // The page the wrong-question browser opens with, before any filter (MyWrongTopics.InitWebView).
        s.Map("https://learning.example/static/game/loading.html", r => Html("<p>加载中…</p>"));

        // E4: the books of the words answered wrong in the range: edition > grade > unit (a word of
        // no unit, unit 0, lists its grade only).
        s.MapBase("wrong/wordTopics", r =>
        {
            var fail = Log(st, f => r[f], true, out var log);
            if (fail != null) return fail;
            return Ok(log.Where(a => !Question(a) && !a.Right).GroupBy(a => (a.Edition, a.EditionName)).Select(e => new
            {
                edition_id = e.Key.Edition, course_name = e.Key.EditionName,
                grade = e.GroupBy(a => (a.Grade, a.GradeName)).Select(g => new
                {
                    grade_id = g.Key.Grade, grade_name = g.Key.GradeName,
                    unit = g.Where(a => a.Unit != 0).GroupBy(a => (a.Unit, a.UnitName)).Select(u => new { unit_id = u.Key.Unit, unit_name = u.Key.UnitName }),
                }),
            }));
        });

        // E5: the words answered wrong in the range, in the edition (level 1), grade (2) or unit (3):
        // mastered when the word's last answer in the range was right.
        s.MapBase("wrong/words", r =>
        {
            var fail = Log(st, f => r[f], true, out var log);
            if (fail != null) return fail;
            if (!int.TryParse(r["level"], out int level) || level < 1 || level > 3) return Fail("bad level");
            string[] keys = { "edition_id", "grade_id", "unit_id" };
            Func<Answer, int>[] of = { a => a.Edition, a => a.Grade, a => a.Unit };
            var words = log.Where(a => !Question(a));
            for (int i = 0; i < level; i++)
            {
                if (!int.TryParse(r[keys[i]], out int want)) return Fail("bad " + keys[i]);
                int k = i;
                words = words.Where(a => of[k](a) == want);
            }
            var wrong = words.GroupBy(a => a.Word).Where(g => g.Any(a => !a.Right)).Select(g => (word: g.Key, last: g.OrderBy(a => a.Time).Last().Right)).ToList();
            return Ok(new
            {
                master = wrong.Where(w => w.last).Select(w => w.word),
                not_master = wrong.Where(w => !w.last).Select(w => w.word),
            });
        });
    }
}
