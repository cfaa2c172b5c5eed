using System;
using System.Collections.Generic;
using System.Linq;
using ProgramServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>Helpers for the homeland's "My info" screen: the server's answer log.</summary>
    public abstract partial class GameTest
    {
        /// <summary>Adds answers to the server's answer log for the account.</summary>
        protected static void Seed(string account, params Answer[] answers)
        {
            lock (Server.State)
                foreach (var a in answers) { a.Account = account; Server.State.Answers.Add(a); }
        }

        protected static long Noon(int daysAgo) => new DateTimeOffset(DateTime.Today.AddDays(-daysAgo).AddHours(12)).ToUnixTimeSeconds();
        protected static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd");

        /// <summary>A word-drill answer; unit 31 is grade 3's Unit 1 of edition 1, and so on.</summary>
        protected static Answer Word(string word, bool right, int daysAgo = 0, int edition = 1, int unit = 31) => new Answer
        {
            Time = Noon(daysAgo), Word = word, Right = right, Score = right ? 95 : 40, SpendTime = 5,
            Edition = edition, EditionName = edition == 1 ? "人教版" : "外研版",
            Grade = unit / 10, GradeName = unit / 10 + "年级", Unit = unit, UnitName = "Unit " + unit % 10,
        };

        /// <summary>An answer to a question of edition 1, grade 3, Unit 1.</summary>
        protected static Answer Question(string title, bool right, int daysAgo = 0, int knowledge = 1, int difficulty = 1, int subject = 3) => new Answer
        {
            Time = Noon(daysAgo), Subject = subject, TitleId = Math.Abs(title.GetHashCode()) + 1, Title = title, Given = "B",
            Right = right, Score = right ? 100 : 0, SpendTime = 30, Difficulty = difficulty,
            Edition = 1, EditionName = "人教版", Grade = 3, GradeName = "三年级", Unit = 31, UnitName = "Unit 1",
            Knowledge = knowledge, KnowledgeName = knowledge == 1 ? "一般现在时" : "名词复数",
        };

        /// <summary>The shown rows cloned from a list's template: each row's cell texts.</summary>
        protected static List<string[]> RowTexts(string list) => Obj(list).transform.Cast<Transform>()
            .Where(t => t.name.EndsWith("(Clone)") && t.gameObject.activeSelf)
            .Select(t => t.GetComponentsInChildren<TextMeshProUGUI>().Select(x => x.text).ToArray()).ToList();

        protected static string[] Options(string dropdown) => Obj(dropdown).GetComponent<TMP_Dropdown>().options.Select(o => o.text).ToArray();
    }
}
