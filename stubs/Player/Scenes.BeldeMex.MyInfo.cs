// The homeland's "My info" screen (BeldeMex scene): the button that opens it, its top tabs (learning report, calendar,
// wrong words, wrong questions, medals) and their panels, and the Inspector wiring the code leaves
// to the scene: which panel each tab opens, the no-data overlay events, the default tabs, the
// report's caches cleared on close. MyInfo is active but hidden (CanvasGroup), so it wakes at load;
// the panels start inactive. Its "my textbooks" tab is the textbook part's (MyTextbooks). Row templates start inactive under their list, with blank cells: the
// code writes each row's texts as it clones it.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XCharts.Runtime;
using ZenFulcrum.EmbeddedBrowser;
using ZTools;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void BeldeMexMyInfo(GameObject canvas) => MyTextbooks(MyInfoPanels(canvas));

        static GameObject MyInfoPanels(GameObject canvas)
        {
            var root = Child(canvas, "MyInfo", typeof(CanvasGroup), typeof(MyInfo));
            Hide(root.GetComponent<CanvasGroup>());
            var myInfo = root.GetComponent<MyInfo>();
            Child(canvas, "MyInfoButton", typeof(Button)).GetComponent<Button>().onClick.AddListener(myInfo.Show);
            Child(root, "closeButton", typeof(Button));
            Child(root, "loadingObj").SetActive(false);
            Child(root, "noDataObj").SetActive(false);
            var tags = Child(root, "Tags");
            Action<MyBase> overlay = p => { p.noDataEvent = InfoEvent(myInfo.ShowNoData); p.hasDataEvent = InfoEvent(myInfo.CloseNoData); };

            // The learning report and its four sub-tabs.
            var learn = InfoPanel<MyLearnRecord>(root, "MyLearnRecord");
            Child(learn.gameObject, "subjectDp", typeof(TMP_Dropdown));
            var subTags = Child(learn.gameObject, "Tags");
            var progress = InfoPanel<LearnRecord_Progress>(learn.gameObject, "Progress");
            InfoRow(Child(progress.gameObject, "List"), 5);
            var count = InfoPanel<LearnRecord_TopicCount>(learn.gameObject, "TopicCount");
            Child(count.gameObject, "chart", typeof(BarChart));
            var knowledge = InfoPanel<LearnRecord_Knowledge>(learn.gameObject, "Knowledge");
            InfoRow(Child(knowledge.gameObject, "List"), 4);
            var score = InfoPanel<LearnRecord_ScoreStatistics>(learn.gameObject, "ScoreStatistics");
            Child(score.gameObject, "moreBtnObj", typeof(Button)).GetComponent<Button>().onClick.AddListener(score.OnMoreBtnEvent);
            Child(score.gameObject, "backBtnObj", typeof(Button)).GetComponent<Button>().onClick.AddListener(score.OnBackBtnEvent);
            var all = Child(score.gameObject, "All", typeof(ScoreStatistics_All)).GetComponent<ScoreStatistics_All>();
            Child(all.gameObject, "loadingObj").SetActive(false);
            InfoRow(Child(all.gameObject, "List"), 4, typeof(Button));
            all.gameObject.SetActive(false);
            var oneDay = Child(score.gameObject, "OneDay", typeof(ScoreStatistics_OneDay)).GetComponent<ScoreStatistics_OneDay>();
            Child(oneDay.gameObject, "loadingObj").SetActive(false);
            InfoRow(Child(oneDay.gameObject, "List"), 4);
            oneDay.gameObject.SetActive(false);
            all.noDataEvent = oneDay.noDataEvent = InfoEvent(myInfo.ShowNoData);
            all.hasDataEvent = oneDay.hasDataEvent = InfoEvent(myInfo.CloseNoData);
            MyBase[] reports = { progress, count, knowledge, score };
            TagButton progressTag = null;
            foreach (var (panel, name) in new (MyBase, string)[] { (progress, "ProgressTag"), (count, "TopicCountTag"), (knowledge, "KnowledgeTag"), (score, "ScoreTag") })
            {
                var tag = InfoTag(subTags, name, panel);
                tag.onClick.AddListener(() => learn.OnButtonClicked(tag));
                progressTag ??= tag;
                overlay(panel);
            }
            learn.showEvent = InfoEvent(() => learn.OnButtonClicked(progressTag));
            learn.clearEvent = InfoEvent(() => { foreach (var p in reports) p.ClearData(); });

            // The date picker: one day or a range.
            var calendar = InfoPanel<MyCalendar>(root, "MyCalendar");
            var group = Child(calendar.gameObject, "Toggles", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            var day = Child(group.gameObject, "dayToggle", typeof(Toggle)).GetComponent<Toggle>();
            day.isOn = true;
            day.group = group;
            Child(group.gameObject, "daysToggle", typeof(Toggle)).GetComponent<Toggle>().group = group;
            Child(calendar.gameObject, "zCalendar_day", typeof(ZCalendar), typeof(ZCalendarDemo));
            var days = Child(calendar.gameObject, "zCalendar_days", typeof(ZCalendar), typeof(ZCalendarDemo));
            days.GetComponent<ZCalendar>().RangeCalendar = true;
            days.SetActive(false);

            // The wrong-word book: filters, and mastered / not mastered word lists.
            var words = InfoPanel<MyWrongWords>(root, "MyWrongWords");
            foreach (var name in new[] { "versionDp", "gradeDp", "unitDp" }) Child(words.gameObject, name, typeof(TMP_Dropdown)).SetActive(false);
            Child(words.gameObject, "noWordsObj").SetActive(false);
            var list = Child(words.gameObject, "wrongWordsCtrl", typeof(WrongWordsCtrl));
            foreach (var kind in new[] { "master", "not_master" })
            {
                Child(list, kind + "TitleObj").SetActive(false);
                Child(Child(list, kind + "List"), kind + "Prefab").SetActive(false);
            }

            // The wrong-question book: filters and the embedded browser.
            var topics = InfoPanel<MyWrongTopics>(root, "MyWrongTopics");
            foreach (var name in new[] { "subjectDp", "versionDp", "gradeDp", "unitDp", "knowledgeDp" }) Child(topics.gameObject, name, typeof(TMP_Dropdown));
            Child(topics.gameObject, "maskObj").SetActive(false);
            Child(topics.gameObject, "noKnowledgeObj").SetActive(false);
            Child(Child(topics.gameObject, "browserImage"), "RawImage", typeof(RawImage), typeof(Browser));

            var medal = InfoPanel<MyMedal>(root, "MyMedal");

            TagButton learnTag = null;
            foreach (var (panel, name) in new (MyBase, string)[] { (learn, "LearnRecordTag"), (calendar, "CalendarTag"), (words, "WrongWordsTag"), (topics, "WrongTopicsTag"), (medal, "MedalTag") })
            {
                var tag = InfoTag(tags, name, panel);
                tag.onClick.AddListener(() => myInfo.OnTagButtonClicked(tag));
                learnTag ??= tag;
            }
            myInfo.showEvent = InfoEvent(() => myInfo.OnTagButtonClicked(learnTag));
            myInfo.closeEvent = InfoEvent(learn.ClearData);
            return root;
        }

        static T InfoPanel<T>(GameObject parent, string name) where T : Component
        {
            var go = Child(parent, name, typeof(T));
            go.SetActive(false);
            return go.GetComponent<T>();
        }

        static TagButton InfoTag(GameObject parent, string name, MyBase panel)
        {
            var tag = Child(parent, name, typeof(TagButton)).GetComponent<TagButton>();
            Child(tag.gameObject, "select").SetActive(false);
            tag.panel = panel;
            return tag;
        }

        /// <summary>A list's inactive row template "prefab" with its cells (each row's texts come on first look-up).</summary>
        static void InfoRow(GameObject list, int cells, params Type[] components)
        {
            var row = Child(list, "prefab", components);
            for (int i = 0; i < cells; i++) Child(row, "cell" + i);
            row.SetActive(false);
        }

        static UIEvent.SimpleEvent InfoEvent(UnityEngine.Events.UnityAction action)
        {
            var e = new UIEvent.SimpleEvent();
            e.AddListener(action);
            return e;
        }
    }
}
