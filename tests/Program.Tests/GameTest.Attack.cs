using System;
using System.Linq;
using System.Text.Json.Nodes;
using BeldeMex;
using ProgramServer;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace Program.Tests
{
    /// <summary>Attacking plots in the homeland: the saved textbook selection, the attack click, the question screens.</summary>
    public abstract partial class GameTest
    {
        protected const string Quiz = "Canvas/QuestionManager";
        protected const string OtherMC = Quiz + "/MC-OtherMC";
        protected const string Drills = Quiz + "/WordQuestionCtrl";
        protected const string Result = "Canvas/AttackResultCtrl";

        /// <summary>
        /// The textbook selection earlier sessions saved (course/setUnits, course/saveEnMode): one book of
        /// a subject with its question units and English word units; the subject's textbook opened.
        /// </summary>
        protected static void Selection(HomelandPlayer p, int subject, int pharse, int edition, int grade, string bookid,
            int[] units, int[] wordUnits = null, string learnMode = "")
        {
            var shelf = Server.State.ShelfOf(p.Account);
            shelf.Opened[subject] = new OpenedBook { Pharse = pharse, Edition = edition, Grade = grade, OpenDate = Now };
            shelf.Units[(subject, pharse, edition)] = new JsonArray(new JsonObject
            {
                ["gradeId"] = grade, ["bookid"] = bookid,
                ["unit"] = new JsonArray(units.Select(u => (JsonNode)u).ToArray()),
                ["aiwordUnit"] = new JsonArray((wordUnits ?? new int[0]).Select(u => (JsonNode)u).ToArray()),
            });
            if (learnMode != "") shelf.LearnMode = learnMode;
        }

        /// <summary>Math, grade 1 of 人教版 (edition 4), both units: questions 2001 (4011) and 2002 (4012).</summary>
        protected static void MathGrade1(HomelandPlayer p) => Selection(p, 2, 1, 4, 1, "sx1", new[] { 4011, 4012 });

        /// <summary>English PEP grade 3 (pep3), word unit 1 (ruler, pencil, eraser) with the given exercise types.</summary>
        protected static void Pep3Words(HomelandPlayer p, string learnMode) => Selection(p, 3, 1, 1, 3, "pep3", new[] { 1031 }, new[] { 1 }, learnMode);

        /// <summary>Words of pep3 learned in earlier sessions (answered with 95).</summary>
        protected static void Learned(HomelandPlayer p, params string[] words)
        {
            foreach (var word in words)
            {
                var a = new Answer { Account = p.Account, Time = Now - 86400, Word = word, Given = word, Score = 95, Right = true };
                Server.State.Place(a, Server.State.BookOf((_, g) => (string)g["bookid"] == "pep3"), 1);
                Server.State.Answers.Add(a);
            }
        }

        /// <summary>Waits until the chooser has the saved selection (and the English words, the learned ones and the exercise types).</summary>
        protected static void SelectionLoaded(bool words = false)
        {
            Assert.True(Until(() => OtherQuestionBankManager.Instance.otherConfigData?.other?.Count > 0
                && OptionalBookManager.Instance.questionTypes?.Count > 0
                && (!words || WordQuestionManager.Instance.needBookWordDataDic.Values.Any(b => b.units.Count > 0)
                    && WordQuestionManager.Instance.wordLearnedList?.data != null)));
        }

        /// <summary>The word drill on screen.</summary>
        protected static WordScore Drill => Comp<WordQuestionCtrl>(Drills).wordScore;

        /// <summary>Clicks the tile, then its attack (neutral land) or buy (another's land) button.</summary>
        protected void AttackTile(int sid)
        {
            ClickTile(sid);
            string popup = "Canvas/ChunkClickDialogue/";
            Do("click " + popup + (Active(popup + "attackBtn") ? "attackBtn" : "buyBtn"));
        }

        /// <summary>Forgets the homeland statics a run leaves and puts plots 4, 14 and 16 back as the fixture has them.</summary>
        protected static void LeaveHomeland()
        {
            Photon.Pun.PhotonStandIn.Reset();
            (Data.IsSubject, Data.IsInBeldeMex, Data.BeldeMex_LoginID, Constants.WorldBase_url) = (false, false, -1, null);
            lock (Server.State)
            {
                var plots = Server.State.Homeland.Map.Plots;
                foreach (int sid in new[] { 4, 14 }) (plots[sid].Owner, plots[sid].PresentHP, plots[sid].Buffs) = (sid == 4 ? "900001" : "", 200, new());
                plots[16].Buffs = new() { new PlotBuff { Id = "02", Until = Now + 86400 } };
            }
        }

        protected static bool Shown(string path) => Comp<CanvasGroup>(path).alpha == 1;

        /// <summary>The question on screen: the one whose page the browser shows.</summary>
        protected static Question PageQuestion()
        {
            string url = BeldeMexManager.Get.browserImage.GetComponent<Browser>().Url;
            return Server.State.Questions.Single(q => url.EndsWith("/" + q.TitleId + ".html"));
        }

        /// <summary>The answers logged for the account (under the server's lock).</summary>
        protected static Answer[] Logged(string account)
        {
            lock (Server.State) return Server.State.Answers.Where(a => a.Account == account).ToArray();
        }
    }
}
