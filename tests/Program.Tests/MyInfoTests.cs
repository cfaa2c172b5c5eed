/*
 * Drives the homeland's personal-info window end to end. Each test logs into a new account, seeds
 * an answer log on the server and opens the window. It then clicks tabs or calls components, and
 * reads back list rows, chart data, dropdown options and the embedded browser's URL. Open must
 * come first in every test: it creates the account and seeds the log before the window sends its
 * first request. Tab is used wherever a switch starts a server load, so that later assertions see
 * the finished reply rather than the previous panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using XCharts.Runtime;
using ZenFulcrum.EmbeddedBrowser;
using Xunit;

namespace Program.Tests
{
    /// <summary>The homeland's "My info" jobs, from a real login, with the answer log seeded on the server.</summary>
    public class MyInfoTests : GameTest
    {
        /// <summary>
        /// Scene paths of the window and its report, wrong-word and wrong-question panels. Every
        /// lookup in the tests appends child names to one of these.
        /// </summary>
        const string Info = "Canvas/MyInfo";
        const string Report = Info + "/MyLearnRecord";
        const string Words = Info + "/MyWrongWords";
        const string Topics = Info + "/MyWrongTopics";

        /// <summary>
        /// Enters the homeland, seeds the given answers for that account, and only then clicks the
        /// button, so the window's first load already includes the log. With no arguments the
        /// account has no answers at all. The account is returned for tests that need it, for
        /// example to check it inside a browser URL.
        /// </summary>
        string Open(params ProgramServer.Answer[] log)
        {
            string account = EnterHomeland();
            Seed(account, log);
            Do("click Canvas/MyInfoButton");
            return account;
        }

        /// <summary>
        /// Waiting for the overlay before the click keeps the click from landing during the
        /// previous load. The short wait after the click lets the new tab raise its own overlay.
        /// Without it, the second wait could pass at once on the old state.
        /// </summary>
        void Tab(string name)
        {
            Assert.True(Until(() => !Active(Info + "/loadingObj")));
            Do($"click {Info}/Tags/{name}");
            Wait(0.1f);
            Assert.True(Until(() => !Active(Info + "/loadingObj")));
        }

        /// <summary>
        /// Takes the first cell of every row in the "{kind}List" of the wrong-word book, in display
        /// order. The tests use the kinds "not_master" and "master".
        /// </summary>
        static string[] WordList(string kind) => RowTexts(Words + $"/wrongWordsCtrl/{kind}List").Select(r => r[0]).ToArray();

        [Fact]
        public void MyInfoOpensOnTheReportAndSwitchesTabs()
        {
            Open();
            // The window is shown and hidden through its CanvasGroup alpha, 1 when open and 0
            // after closeButton, rather than by deactivating it.
            Assert.Equal(1, Obj(Info).GetComponent<CanvasGroup>().alpha);
            Assert.True(Active(Report + "/Progress"));
            Assert.True(Active(Info + "/Tags/LearnRecordTag/select"));
            Tab("CalendarTag");
            Assert.True(Active(Info + "/MyCalendar"));
            Assert.False(Active(Report));
            Assert.False(Active(Info + "/Tags/LearnRecordTag/select"));
            Do($"click {Info}/closeButton");
            Assert.Equal(0, Obj(Info).GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void ReportListsProgressChartsCountsAndRanksWeakPoints()
        {
            Open(Word("apple", false, 1), Question("Q3", false, 1, knowledge: 2), Word("apple", true), Question("Q1", false), Question("Q2", true));
            // The progress list has one row per day that has answers. The chart's x axis uses the
            // same day order, so each index of series 0 and series 1 lines up with the same row of
            // that list.
            Assert.True(Until(() => RowTexts(Report + "/Progress/List").Count == 2));
            Assert.Equal(new[] { Day(1), "2", "0", "2", "00 : 00 : 35" }, RowTexts(Report + "/Progress/List")[0]);
            Assert.Equal(new[] { Day(0), "3", "2", "1", "00 : 01 : 05" }, RowTexts(Report + "/Progress/List")[1]);

            Do($"click {Report}/Tags/TopicCountTag");
            var chart = Obj(Report + "/TopicCount/chart").GetComponent<BarChart>();
            Assert.True(Until(() => chart.xAxisData.Count == 2));
            Assert.Equal(new[] { Day(1), Day(0) }, chart.xAxisData);
            Assert.Equal(new double[] { 1, 2 }, chart.series[0].data);
            Assert.Equal(new double[] { 0, 50 }, chart.series[1].data);

            Do($"click {Report}/Tags/KnowledgeTag");
            Assert.True(Until(() => RowTexts(Report + "/Knowledge/List").Count == 2));
            // The row whose last column reads 100% is ranked above the one at 50%.
            Assert.Equal(new[] { "1", "名词复数", "1", "100%" }, RowTexts(Report + "/Knowledge/List")[0]);
            Assert.Equal(new[] { "2", "一般现在时", "2", "50%" }, RowTexts(Report + "/Knowledge/List")[1]);
        }

        [Fact]
        public void ScoreStatisticsShowTodayAndDrillDownToAnotherDay()
        {
            const string Score = Report + "/ScoreStatistics";
            // Only Q2 and Q3 are seeded without a day argument. Today's view counts exactly those
            // two answers, one right and one wrong, which gives 50% and a total of 2.
            Open(Question("Q1", true, 2), Question("Q2", true, difficulty: 1), Question("Q3", false, difficulty: 2), Question("Q4", false, 1));
            Do($"click {Report}/Tags/ScoreTag");
            Assert.True(Until(() => RowTexts(Score + "/OneDay/List").Count == 2));
            Assert.Equal("50%", Text(Score + "/OneDay/accuracyText"));
            Assert.Equal("2", Text(Score + "/OneDay/totalText"));
            // The second row reads 2, 0%, 1, 0, which matches Q3: the one difficulty-2 question,
            // answered wrong.
            Assert.Equal(new[] { "2", "0%", "1", "0" }, RowTexts(Score + "/OneDay/List")[1]);

            // moreBtnObj opens the all-days list, with one row for each of the three days that
            // have answers. Its first row is the day with only Q1, which was answered right, so
            // that row shows 100%.
            Do($"click {Score}/moreBtnObj");
            Assert.True(Until(() => RowTexts(Score + "/All/List").Count == 3));
            Assert.Equal(new[] { Day(2), "100%", "1", "1" }, RowTexts(Score + "/All/List")[0]);
            Assert.Equal(new[] { Day(2), Day(1), Day(0) }, RowTexts(Score + "/All/List").Select(r => r[0]));
            // Clicking a row of the all-days list loads that day into the OneDay view and hides
            // the list. The date label then shows the long date two days back, and the view holds
            // a single row for Q1.
            Do($"click {Score}/All/List/prefab(Clone)");
            Assert.True(Until(() => Text(Score + "/OneDay/totalText") == "1"));
            Assert.False(Active(Score + "/All"));
            Assert.Equal(DateTime.Today.AddDays(-2).ToString("D"), Text(Score + "/datetimeText"));
            Assert.Equal(new[] { new[] { "1", "100%", "1", "1" } }, RowTexts(Score + "/OneDay/List"));
        }

        [Fact]
        public void TheCalendarPicksADayOrARangeForTheWrongWordBook()
        {
            Open(Word("cat", false, 2), Word("dog", false, 1), Word("egg", false));
            Tab("CalendarTag");
            // The calendar is driven through ZCalendar.ClickDay calls, not through clicks on day
            // cells. In single-day mode only the picked day's word, dog, reaches the book.
            Do($"call {Info}/MyCalendar/zCalendar_day ZCalendar.ClickDay {Day(1)}");
            Tab("WrongWordsTag");
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "dog" })));
            // The book's date label uses the short date format of the picked day.
            Assert.Equal(DateTime.Today.AddDays(-1).ToShortDateString(), Text(Words + "/dateText"));

            Tab("CalendarTag");
            // The days toggle switches to range mode and hides the single-day calendar. Two
            // ClickDay calls then mark the ends of the range, so cat and dog appear but the word
            // with no day argument, egg, does not.
            Do($"click {Info}/MyCalendar/Toggles/daysToggle");
            Assert.False(Active(Info + "/MyCalendar/zCalendar_day"));
            Do($"call {Info}/MyCalendar/zCalendar_days ZCalendar.ClickDay {Day(2)}");
            Do($"call {Info}/MyCalendar/zCalendar_days ZCalendar.ClickDay {Day(1)}");
            Tab("WrongWordsTag");
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "cat", "dog" })));
        }

        [Fact]
        public void TheWrongWordBookFiltersByEditionGradeAndUnit()
        {
            // wolf is built with an edition and a unit, and its Unit field is then cleared. This
            // makes it the only seeded word that has no unit.
            var wolf = Word("wolf", false, edition: 2, unit: 50);
            wolf.Unit = 0;   // grade 5, no unit
            Open(Word("apple", false), Word("pear", false), Word("apple", true), Word("kiwi", false, unit: 32), Word("lion", false, edition: 2, unit: 41), wolf);
            Tab("WrongWordsTag");
            // Two editions are offered, matching the two edition values used by the seeded words.
            Assert.Equal(new[] { "人教版", "外研版" }, Options(Words + "/versionDp"));
            // apple was answered wrong and then right, so it is listed only as mastered. lion and
            // wolf belong to the other edition and are left out of the first view.
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "pear", "kiwi" })));
            Assert.Equal(new[] { "apple" }, WordList("master"));

            Do($"select {Words}/gradeDp 1");
            Assert.True(Until(() => !Active(Words + "/noWordsObj")));
            // After a grade is picked, the unit dropdown appears with an all entry followed by
            // that grade's units.
            Assert.Equal(new[] { "全部", "Unit 1", "Unit 2" }, Options(Words + "/unitDp"));
            Do($"select {Words}/unitDp 2");
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "kiwi" })));
            // Unit index 2 keeps only kiwi. No mastered word falls in that unit, so the mastered
            // section's title is hidden as well.
            Assert.False(Active(Words + "/wrongWordsCtrl/masterTitleObj"));

            // A new edition asks for the whole edition again, not for the unit chosen before.
            Do($"select {Words}/versionDp 1");
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "lion", "wolf" })));

            // A grade with no units after one with units: its own words, and no unit list left over.
            Do($"select {Words}/gradeDp 1");
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "lion" })));
            Do($"select {Words}/gradeDp 2");
            Assert.True(Until(() => WordList("not_master").SequenceEqual(new[] { "wolf" })));
            Assert.False(Active(Words + "/unitDp"));
        }

        [Fact]
        public void TheWrongQuestionBookLoadsThePageOfTheChosenKnowledgePoint()
        {
            // Two questions are seeded under the default subject, one with knowledge 2, plus a
            // third under subject 2. The subject dropdown offers an all entry and two subjects.
            // The first URL carries the account and subjectId=0 for all subjects.
            string account = Open(Question("What time is it?", false), Question("Two ___ (box)", false, knowledge: 2), Question("1+1", false, subject: 2));
            Tab("WrongTopicsTag");
            var browser = Obj(Topics + "/browserImage/RawImage").GetComponent<Browser>();
            Assert.Equal(new[] { "全部", "数学", "英语" }, Options(Topics + "/subjectDp"));
            Assert.StartsWith($"https://learning.example/static/wrong/topics.html?account={account}&subjectId=0&", browser.Url);

            // maskObj covers the panel while a reply is pending. The test waits it out before the
            // dropdowns, whose options come from that reply.
            Assert.True(Until(() => !Active(Topics + "/maskObj")));
            Do($"select {Topics}/subjectDp 2");
            Assert.True(Until(() => !Active(Topics + "/maskObj")));
            Do($"select {Topics}/versionDp 1");
            Do($"select {Topics}/gradeDp 1");
            Do($"select {Topics}/unitDp 1");
            Assert.Equal(new[] { "全部", "一般现在时", "名词复数" }, Options(Topics + "/knowledgeDp"));
            Do($"select {Topics}/knowledgeDp 2");
            // Dropdown indices are not the ids sent to the page. Subject index 2 becomes
            // subjectId=3, and unit index 1 becomes unitId=31.
            Assert.Contains("&subjectId=3&editionId=1&gradeId=3&unitId=31&kId=2&", browser.Url);
            Assert.Contains("&level=5&", browser.Url);

            // The page is fetched straight from the test server, using the browser URL's path and
            // query. The X-Original-Host header carries the public host name. The HTML must hold
            // the question of the chosen knowledge point and not the other one.
            var page = new HttpRequestMessage(HttpMethod.Get, Server.BaseUrl + new Uri(browser.Url).PathAndQuery);
            page.Headers.Add("X-Original-Host", "learning.example");
            string html = new HttpClient().Send(page).Content.ReadAsStringAsync().Result;
            Assert.Contains("Two ___ (box)", html);
            Assert.DoesNotContain("What time", html);
        }

        [Fact]
        public void TheMedalTabOnlyTakesTheLoadingOverlayAway()
        {
            Open();
            // The medal tab only shows its panel and clears the loading overlay; the report panel
            // stays hidden.
            Tab("MedalTag");
            Assert.True(Active(Info + "/MyMedal"));
            Assert.False(Active(Info + "/loadingObj"));
            Assert.False(Active(Report));
        }

        [Fact]
        public void BackToACachedSubjectTheNoDataOverlayGoes()
        {
            // One wrong question fills the knowledge list with one row. Subject 0 has no data, so
            // it shows noDataObj and empties the list.
            Open(Question("Q1", false));
            Do($"click {Report}/Tags/KnowledgeTag");
            Assert.True(Until(() => RowTexts(Report + "/Knowledge/List").Count == 1));
            Do($"select {Report}/subjectDp 0");
            Assert.True(Until(() => Active(Info + "/noDataObj")));
            Assert.Empty(RowTexts(Report + "/Knowledge/List"));
            // Going back to subject 2 is checked without Until. The cached reply must therefore
            // clear the overlay and refill the list in the same step as the select.
            Do($"select {Report}/subjectDp 2");
            Assert.False(Active(Info + "/noDataObj"));
            Assert.Single(RowTexts(Report + "/Knowledge/List"));
        }

        [Fact]
        public void ATabClickedTwiceBeforeItsReplyListsEachDayOnce()
        {
            // Collects exceptions that Unity logs during the test. The handler is removed in
            // finally so that it never counts errors from later tests.
            var errors = new List<string>();
            Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                Open(Word("apple", false), Question("Q1", false));
                // Both seeded answers have no day argument, so the progress list must hold exactly
                // one day row. Wait(1) gives a late duplicate reply time to add a second row
                // before the count is checked.
                Do($"click {Info}/Tags/LearnRecordTag");
                Assert.True(Until(() => RowTexts(Report + "/Progress/List").Count > 0));
                Wait(1);
                Assert.Single(RowTexts(Report + "/Progress/List"));
                // Each tag is clicked twice before its reply arrives. The chart must still show
                // one day, the knowledge list one row, and no exception may be logged.
                Do($"click {Report}/Tags/TopicCountTag");
                Do($"click {Report}/Tags/TopicCountTag");
                var chart = Obj(Report + "/TopicCount/chart").GetComponent<BarChart>();
                Assert.True(Until(() => chart.xAxisData.Count > 0));
                Do($"click {Report}/Tags/KnowledgeTag");
                Do($"click {Report}/Tags/KnowledgeTag");
                Assert.True(Until(() => RowTexts(Report + "/Knowledge/List").Count > 0));
                Wait(1);
                Assert.Single(chart.xAxisData);
                Assert.Single(RowTexts(Report + "/Knowledge/List"));
                Assert.Empty(errors);
            }
            finally { Application.logMessageReceived -= onLog; }
        }
    }
}
