/*
 * Plays the English word drills end to end through the game UI. Each test enters the homeland with
 * a prepared player, loads a word selection, attacks tile 14 and answers the drill screen that
 * opens. It then checks the result panel, the tile's HP and the log entries for that player. A
 * right answer leaves the tile at 150 HP and logs a score of 100, while a wrong answer or giving
 * up logs 0. The last test looks a word up in the word table directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BeldeMex;
using ProgramServer;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The English word drills of an attack: the words of the chosen units (MySQL: basicmodule_bookversion,
    /// their meanings in basicmodule_pep) that are not learned yet. pep3 unit 1 holds ruler, pencil and eraser.</summary>
    public class WordDrillTests : GameTest, IDisposable
    {
        /// <summary>
        /// Paths of the three drill screens: choice (SC), listen-and-write (LW) and letter
        /// arrangement (LS). Each test waits until one of them is shown.
        /// </summary>
        const string SC = Drills + "/WordQuestion_SC", LW = Drills + "/WordQuestion_LW", LS = Drills + "/WordQuestion_LS";

        /// <summary>
        /// Because the class restates IDisposable, this public method, which hides the base one
        /// with new, is the one called when the test is disposed.
        /// </summary>
        public new void Dispose()
        {
            // Leaves the homeland before the base cleanup runs.
            LeaveHomeland();
            base.Dispose();
        }

        /// <summary>The option label ("A".."D") the choice screen shows before the given text.</summary>
        static string Label(string text) => Regex.Match(Text(SC + "/contentText"), @"([A-D])\." + Regex.Escape(text) + "\n").Groups[1].Value;

        [Fact]
        public void ARightChoiceHitsAndLearnsTheWordWhichIsThenLeftOut()
        {
            // Pencil and eraser are already learned, so ruler is the only word this drill can ask.
            string me = EnterHomeland(p => { Pep3Words(p, "1"); Learned(p, "pencil", "eraser"); });
            SelectionLoaded(words: true);
            AttackTile(14);
            Assert.True(Until(() => Shown(SC)));
            Assert.StartsWith("汉译英（选择单词的汉译）\n\nruler\n\n\n", Text(SC + "/contentText"));
            // Label matches "X." followed by the escaped meaning and a newline in the content
            // text. For a line "B.n. 尺子" it gives "B", so the click hits the right option wherever
            // the options were shuffled.
            Do($"click {SC}/options/{Label("n. 尺子")}");
            Do($"click {SC}/okBtn");
            Assert.False(Shown(SC));
            Assert.True(Until(() => Active(Result + "/closeButton")));
            Assert.True(Active(Result + "/victoryObj"));
            // After a miss the tile stays at 200 (see the wrong-choice test), so a hit takes off
            // 50.
            Assert.Equal(150, Tile(14).showData.PresentHP);
            var a = Logged(me).Last();
            Assert.Equal(("ruler", 100, true, 1031, "Unit 1 Hello!"), (a.Word, a.Score, a.Right, a.Unit, a.UnitName));
            // The learned list holds a single entry with a single unit, and ruler is recorded
            // there with score 100.
            Assert.Contains(WordQuestionManager.Instance.wordLearnedList.data.Single().units.Single().words, w => w.word == "ruler" && w.score == 100);
            Do($"click {Result}/closeButton");

            AttackTile(14);   // every word of the unit is learned and the question bank is not chosen
            // The tip text is the only sign that the attack was refused, and no quiz may open.
            Assert.True(Until(() => Text("Canvas/SHTipManager/contentText") == "所选内容已完成，请重新选择"));
            Assert.False(Shown(Quiz));
        }

        [Fact]
        public void AWrongChoiceTheOtherWayFailsAndShowsTheAnswer()
        {
            string me = EnterHomeland(p => Pep3Words(p, "2"));
            SelectionLoaded(words: true);
            AttackTile(14);
            Assert.True(Until(() => Shown(SC)));
            // Any of the three words can be drawn, so its meaning is taken from this fixed table
            // to build the expected prompt.
            string word = Drill.word, meaning = new[] { ("ruler", "n. 尺子"), ("pencil", "n. 铅笔"), ("eraser", "n. 橡皮") }.Single(x => x.Item1 == word).Item2;
            Assert.StartsWith("英译汉（选择中文对应的英文单词）\n\n" + meaning + "\n\n\n", Text(SC + "/contentText"));
            // The wrong pick is "A", or "B" when "A" is the right one.
            string right = Label(word), wrong = right == "A" ? "B" : "A";
            Do($"click {SC}/options/{wrong}");
            Do($"click {SC}/okBtn");
            Assert.True(Until(() => Text(SC + "/answerText") == "正确答案：" + right));
            Assert.True(Shown(SC));
            // While the correct answer is shown, neither the ok button nor the give-up button may
            // be active.
            Assert.False(Active(SC + "/okBtn") || Active(SC + "/_CloseBtn"));
            // Waits just over three seconds before closing the screen.
            Wait(3.1f);
            Do($"click {SC}/closeBtn");
            Assert.False(Shown(SC) || Shown(Quiz) || Shown(Result));
            // A miss writes exactly one log entry, with score 0 and not right.
            Assert.Equal((word, 0, false), (Logged(me).Single().Word, Logged(me).Single().Score, Logged(me).Single().Right));
            Assert.Equal(200, Tile(14).showData.PresentHP);
        }

        [Fact]
        public void ListenAndWriteTheWord()
        {
            string me = EnterHomeland(p => { Pep3Words(p, "4"); Learned(p, "pencil", "eraser"); });
            SelectionLoaded(words: true);
            AttackTile(14);
            Assert.True(Until(() => Shown(LW)));
            Do($"click {LW}/tipBtn");
            Assert.Equal("n. 尺子", Text(LW + "/tipText"));
            Assert.True(Until(() => Comp<AudioSource>("AudioController").clip?.name == "ruler"));   // the word's audio plays
            Do($"type {LW}/inputField ruler");
            Do($"click {LW}/okBtn");
            Assert.True(Until(() => Active(Result + "/closeButton")));
            Assert.True(Active(Result + "/victoryObj"));
            Assert.Equal(("ruler", 100), (Logged(me).Last().Word, Logged(me).Last().Score));
        }

        [Fact]
        public void ArrangeTheLettersOfTheWord()
        {
            string me = EnterHomeland(p => { Pep3Words(p, "3"); Learned(p, "pencil", "eraser"); });
            SelectionLoaded(words: true);
            AttackTile(14);
            Assert.True(Until(() => Shown(LS)));
            const string letters = LS + "/contentRect/letters";
            Do($"click {letters}/r/letter");
            Do($"click {LS}/contentRect/slots/r/letter");   // a placed letter goes back
            Assert.True(Active($"{letters}/r/letter"));
            foreach (string c in new[] { "r", "u", "l", "e", "r#2" }) Do($"click {letters}/{c}/letter");   // the second "r" by its index
            // The first child of slots is skipped. Each remaining slot's second child carries the
            // placed letter, and the letters read in order must spell ruler.
            Assert.Equal("ruler", string.Concat(Obj(LS + "/contentRect/slots").transform.Cast<Transform>().Skip(1).Select(t => t.GetChild(1).GetComponentInChildren<UnityEngine.UI.Text>().text)));
            Do($"click {LS}/okBtn");
            Assert.True(Until(() => Active(Result + "/closeButton")));
            Assert.True(Active(Result + "/victoryObj"));
            Assert.Equal(("ruler", 100, true), (Logged(me).Last().Word, Logged(me).Last().Score, Logged(me).Last().Right));
        }

        [Fact]
        public void GivingUpADrillSubmitsAZeroWithoutTheAnswer()
        {
            string me = EnterHomeland(p => Pep3Words(p, "1"));
            SelectionLoaded(words: true);
            AttackTile(14);
            Assert.True(Until(() => Shown(SC)));
            // _CloseBtn gives up: the drill closes at once and the result shows defeat.
            Do($"click {SC}/_CloseBtn");
            Assert.False(Shown(SC));
            Assert.True(Active(Result + "/defeatObj"));
            Assert.True(Until(() => Active(Result + "/closeButton")));
            // Giving up leaves the answer text empty, unlike a wrong choice.
            Assert.Equal("", Text(SC + "/answerText"));
            Assert.Equal((0, false), (Logged(me).Single().Score, Logged(me).Single().Right));
        }

        [Fact]
        public void AWordWithAnApostropheIsFoundInTheWordTable()
        {
            // The connection must open before the lookup can run.
            Assert.True(Singleton<MySqlAcces>.Instance.OpenSql());
            // The apostrophe must survive the query, and c1 holds the meaning.
            Assert.Equal(("don't", "abbr. 不要"), (Data.FindMasterWordByMySQL("don't").word, Data.FindMasterWordByMySQL("don't").c1));
        }
    }
}
