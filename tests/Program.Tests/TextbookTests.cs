/*
 * Exercises textbook choice end to end against the in-process server: the first-unlock screen, the
 * book and unit chooser, the change screen reached from the profile, and the course-card expiry
 * notice. Each test creates a student for given subjects, seeds the server's shelf through Books,
 * enters the homeland, then drives the screens with clicks, dropdown selections and direct calls
 * to their handlers. Results are checked both in the UI text and in the saved shelf; several tests
 * poll with Until or enter twice, because the screens fill in only after the server replies.
 */
using System.Linq;
using System.Text.Json.Nodes;
using ProgramServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Issue 10's jobs: the textbook chooser, first unlock, change, "my textbooks" and the card-expiry notice.</summary>
    public class TextbookTests : GameTest
    {
        const string Chooser = "Canvas/OptionalBook", Card = Chooser + "/otherContent/Books/bookPrefab(Clone)";
        const string First = "Canvas/OpenBook/FirstOpenBook", Change = "Canvas/OpenBook/UpdateOpenBook";

        /// <summary>
        /// Reads the account's saved shelf through Books, so assertions see what the server stored,
        /// not what the screen shows.
        /// </summary>
        static Shelf ShelfOf(string account) => Books(st => st.ShelfOf(account));
        /// <summary>
        /// Being active is not enough: the screen's CanvasGroup must also be fully opaque, and a
        /// path without a CanvasGroup fails here.
        /// </summary>
        static bool Shown(string path) => Active(path) && Obj(path).GetComponent<CanvasGroup>().alpha == 1;

        [Fact]
        public void ChooserSavesUnitsAndExerciseTypesAndShowsThemAgain()
        {
            var account = Student("ENGLISH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3)); // unlocked earlier: the server's rule, with the granted card
            EnterHomeland(account: account);
            // Waits for the chooser's subject 3 entry before opening the task button, so the
            // chooser has its data.
            Assert.True(Until(() => Shows(Chooser + "/Subjects/3")));
            Do("click Canvas/UIContentManager/taskBtnTf");
            Assert.True(Shown(Chooser));
            Assert.Equal("人教版PEP\n三年级", Text(Card + "/bookNameText"));
            Do($"click {Card}");
            string units = Chooser + "/otherContent/Units/";
            Assert.True(Until(() => Shows(units + "1033")));
            Assert.Equal("单元：3", Text(units + "unitCountText"));
            // Units 1031 and 1033 are both ticked, yet the count stays 1 because it counts books,
            // not units.
            Do($"click {units}1031");
            Do($"click {units}1033");
            Assert.Equal("已选择课本：1", Text(Chooser + "/selectBookCountText"));
            Do($"click {Chooser}/questionTypeObj/type3"); // ListenSpell off
            Do($"call {Chooser} OptionalBookManager.OnOkBtnEvent");
            Assert.True(Until(() => !Shown(Chooser)));
            // With type 3 off, the saved mode is the remaining types joined by '_', and the units
            // are saved under the book's key (3, 1, 1).
            Assert.Equal("1_2_4_5", ShelfOf(account).LearnMode);
            Assert.Equal("[1031,1033]", ShelfOf(account).Units[(3, 1, 1)][0]["unit"].ToJsonString());

            EnterHomeland(account: account); // again: a new chooser reads what was saved
            Assert.True(Until(() => Text(Chooser + "/selectBookCountText") == "已选择课本：1"));
            Do("click Canvas/UIContentManager/taskBtnTf");
            Do($"click {Card}");
            Assert.True(Until(() => Shows(units + "1033")));
            // The second chooser restores the ticks from the saved data: 1031 and 1033 on, 1032
            // off, type 3 off and type 4 on.
            Assert.Equal(new[] { true, false, true }, new[] { "1031", "1032", "1033" }.Select(u => Active(units + u + "/check")));
            Assert.False(Active(Chooser + "/questionTypeObj/type3/bg/check"));
            Assert.True(Active(Chooser + "/questionTypeObj/type4/bg/check"));
        }

        [Fact]
        public void SelectedBooksShowTheirUnitsAndADeleteIsSavedAsAnEmptyBook()
        {
            var account = Student("ENGLISH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3));
            // Seeds a saved unit list for the book holding only unit 1032.
            Books(st => st.ShelfOf(account).Units[(3, 1, 1)] = JsonNode.Parse("[{\"gradeId\":3,\"bookid\":\"pep3\",\"unit\":[1032],\"aiwordUnit\":[2]}]").AsArray());
            EnterHomeland(account: account);
            Assert.True(Until(() => Text(Chooser + "/selectBookCountText") == "已选择课本：1"));
            Do("click Canvas/UIContentManager/taskBtnTf");
            // Opens the selected-books detail by its handler; it shows a card for the saved book
            // with one row per unit.
            Do($"call {Chooser} OptionalBookManager.ShowSelectBookDetial");
            string card = Chooser + "/SelectBookDetails/selectBookPrefab(Clone)";
            Assert.True(Until(() => Shows(card + "/unitPrefab(Clone)")));
            Assert.Equal("【英语】人教版PEP三年级", Text(card + "/bookNameText"));
            // Unit 1032 is shown by its title, Unit 2 Colours.
            Assert.Equal("Unit 2 Colours", Text(card + "/unitPrefab(Clone)"));

            // Deleting the card drops the count to 0 at once; confirming then saves a shelf with
            // no unit entries.
            Do($"call {card} SelectBookItem.OnDeleteEvent");
            Assert.Equal("已选择课本：0", Text(Chooser + "/selectBookCountText"));
            Do($"call {Chooser} OptionalBookManager.OnOkBtnEvent");
            Assert.True(Until(() => !Shown(Chooser)));
            Assert.Empty(ShelfOf(account).Units);
        }

        [Fact]
        public void FirstUnlockOpensTheBookAndShowsTheServersRefusal()
        {
            // One row per subject appears below a header row, English before Math.
            var account = Student("ENGLISH", "MATH");
            EnterHomeland(account: account);
            Assert.True(Until(() => Shows(First + "/Rows/MATH")));
            Assert.Equal(new[] { "SubjectRow", "ENGLISH", "MATH" }, Obj(First + "/Rows").transform.Cast<Transform>().Select(t => t.name));
            string en = First + "/Rows/ENGLISH";
            Assert.Equal("三年级", Text(en + "/gradeDp/Label"));
            Do($"select {en}/gradeDp 1"); // 四年级 is above the user's own grade: locked
            // The locked grade is refused, so the label stays on the user's own grade.
            Assert.Equal("三年级", Text(en + "/gradeDp/Label"));

            Server.GrantCard(account, "MATH", InDays(-1)); // the Math card ran out after the login
            // Both subjects go in one request; the result reports English unlocked and Math
            // refused for its expired card, and only English is saved on the shelf, at key 3, with
            // nothing at key 2.
            Do($"call {First} FirstOpenBook.OnOkBtnClicked");
            string result = "Canvas/OpenBook/OpenBookResult";
            Assert.True(Until(() => Active(result + "/okbtnObj")));
            Assert.Contains("【英语】开通成功：【三年级】", Text(result + "/tipText"));
            Assert.Contains("【数学】开通失败：课程卡过期", Text(result + "/tipText"));
            Assert.Equal(3, ShelfOf(account).Opened[3].Grade);
            Assert.False(ShelfOf(account).Opened.ContainsKey(2));

            // Closing the result opens the chooser, already showing the newly unlocked book.
            Do($"call {result} OpenBookResult.OnOkBtnClicked");
            Assert.True(Shown(Chooser));
            Assert.Equal("人教版PEP\n三年级", Text(Card + "/bookNameText"));
        }

        /// <summary>From "my textbooks" (MyInfo's tab) to the change screen with the subject's row switched on.</summary>
        void OpenChangeScreen(string bookText)
        {
            // Waits for the chooser's subject entry so the shelf has loaded before the profile's
            // textbook tab is opened.
            Assert.True(Until(() => Shows(Chooser + "/Subjects/3")));
            Do("click Canvas/MyInfoButton");
            Do("click Canvas/MyInfo/openBookTag");
            string row = "Canvas/MyInfo/MyOpenBook/prefab(Clone)";
            Assert.True(Until(() => Shows(row)));
            Assert.Equal(bookText, Text(row + "/bookText"));
            Assert.Equal("三年级", Text(row + "/Grades/gradePrefab(Clone)"));
            // The change button closes the profile and opens the change screen with English's
            // change toggle already on.
            Do($"click {row}/changeBtn");
            Assert.False(Shown("Canvas/MyInfo"));
            Assert.True(Obj(Change + "/Rows/ENGLISH/isChangeToggle").GetComponent<Toggle>().isOn);
        }

        /// <summary>
        /// Confirms the change screen, waits for the result's OK button and returns the result text
        /// for the caller to match.
        /// </summary>
        string ChangeResult()
        {
            Do($"call {Change} UpdateOpenBook.OnOkBtnClicked");
            Assert.True(Until(() => Active("Canvas/OpenBook/UpdateBookResult/okbtnObj")));
            return Text("Canvas/OpenBook/UpdateBookResult/tipText");
        }

        [Fact]
        public void MyTextbooksListsTheUnlockAndItsChangeButtonChangesTheBook()
        {
            var account = Student("ENGLISH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3));
            EnterHomeland(account: account);
            OpenChangeScreen("【科目·版本】英语·人教版PEP");
            // Option 1 of the version dropdown is 外研版; after the change the saved edition is 2.
            Do($"select {Change}/Rows/ENGLISH/versionDp 1");
            Assert.Equal("外研版", Text(Change + "/Rows/ENGLISH/versionDp/Label"));
            Assert.Contains("【英语】修改成功：【三年级】", ChangeResult());
            Assert.Equal(2, ShelfOf(account).Opened[3].Edition);

            // Closing the result opens the chooser after a short wait, now showing the new
            // version's card.
            Do("call Canvas/OpenBook/UpdateBookResult UpdateBookResult.OnOkBtnClicked");
            Wait(0.1f);
            Assert.True(Shown(Chooser));
            Assert.Equal("外研版\n三年级", Text(Card + "/bookNameText"));
        }

        [Fact]
        public void CardsNearTheirEndAreListedWithTheVersionRecordsOffers()
        {
            var (account, _) = Register();
            // English ends in 10.05 days, shown as 10; Math at 100 days and HIGHVIP at 30 are not
            // listed, so one expiring card and one offer appear.
            Server.GrantCard(account, "ENGLISH", InDays(10.05));
            Server.GrantCard(account, "MATH", InDays(100));
            Server.GrantCard(account, "HIGHVIP", InDays(30));
            EnterHomeland(account: account);
            Wait(0.1f);
            Assert.True(Shown("Canvas/CardExpire"));
            var cards = Obj("Canvas/CardExpire").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            Assert.Equal(new[] { "expireObj(Clone)", "recommendObj(Clone)" }, cards.Select(t => t.name));
            Assert.Equal("ENGLISH", cards[0].GetChild(1).GetComponent<Text>().text);
            Assert.Equal("<size=32>10</size>天", cards[0].GetChild(4).GetComponent<Text>().text);
            Assert.Equal("英语课程卡·一年", cards[1].GetChild(0).GetComponent<Text>().text);

            // Closing hides the notice and destroys its cloned cards, so none are left under it.
            Do("call Canvas/CardExpire CourseCardExpire.Close");
            Wait(0.1f);
            Assert.False(Shown("Canvas/CardExpire"));
            Assert.Empty(Obj("Canvas/CardExpire").transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")));
        }

        [Fact]
        public void WithoutARegisteredGradeEveryGradeMayBeUnlocked()
        {
            var account = Student("ENGLISH");
            // An empty registered grade leaves the grade tip blank and locks no grade, so option
            // 2, 五年级, can be chosen.
            lock (Server.State) Server.State.Users[account].Grade = "";
            EnterHomeland(account: account);
            string en = First + "/Rows/ENGLISH";
            Assert.True(Until(() => Shows(en)));
            Assert.Equal("", Text(First + "/gradeTipText"));
            Do($"select {en}/gradeDp 2");
            Assert.Equal("五年级", Text(en + "/gradeDp/Label"));
        }

        [Fact]
        public void TheChangeScreenHidesSubjectsWithoutTheStageAndKeepsTheChangeLimit()
        {
            var account = Student("ENGLISH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3));
            // The English book has already used all State.BookChangeLimit changes.
            Books(st => st.ShelfOf(account).Opened[3].Changes = State.BookChangeLimit);
            EnterHomeland(account: account);
            OpenChangeScreen("【科目·版本】英语·人教版PEP");
            Do($"select {Change}/levelDp 2"); // 高中: no subject has it
            Assert.False(Active(Change + "/Rows/ENGLISH"));
            Do($"select {Change}/levelDp 0");
            Assert.True(Active(Change + "/Rows/ENGLISH"));

            // The change is refused: the saved edition stays 1, the error mark shows, and closing
            // the result returns to the change screen.
            Do($"select {Change}/Rows/ENGLISH/versionDp 1");
            Assert.Contains("【英语】修改失败：修改次数用完", ChangeResult());
            Assert.Equal(1, ShelfOf(account).Opened[3].Edition);
            Assert.True(Active("Canvas/OpenBook/UpdateBookResult/errorObj"));
            Do("call Canvas/OpenBook/UpdateBookResult UpdateBookResult.OnOkBtnClicked");
            Assert.True(Shown(Change)); // a refused change leaves the change screen open
        }

        [Fact]
        public void TheFirstUnlockScreenShowsTheBooksAlreadyOpen()
        {
            var account = Student("ENGLISH", "MATH", "CHINESE");
            // A seventh-grade user whose English is open at 七年级 and Math at 三年级; the rows show
            // these open books, not the user's own grade.
            lock (Server.State) Server.State.Users[account].Grade = "七年级";
            Books(st => st.OpenBook(account, 3, 2, 3, 7)); // 初中 人教版 七年级, while the stage list starts at 小学
            Books(st => st.OpenBook(account, 2, 1, 4, 3));
            EnterHomeland(account: account);
            Assert.True(Until(() => Shows(First + "/Rows/CHINESE")));
            Assert.Equal(("人教版", "七年级"), (Text(First + "/Rows/ENGLISH/versionDp/Label"), Text(First + "/Rows/ENGLISH/gradeDp/Label")));
            Assert.Equal("三年级", Text(First + "/Rows/MATH/gradeDp/Label"));
        }

        [Fact]
        public void TheUnitsShownAreThoseOfTheLastBookPicked()
        {
            var account = Student("ENGLISH");
            // A fifth-grade user with the fourth-grade book open gets two cards: #1 with unit 1033
            // and #2 with unit 1042.
            lock (Server.State) Server.State.Users[account].Grade = "五年级";
            Books(st => st.OpenBook(account, 3, 1, 1, 4));
            EnterHomeland(account: account);
            Assert.True(Until(() => Shows(Chooser + "/Subjects/3")));
            Do("click Canvas/UIContentManager/taskBtnTf");
            string units = Chooser + "/otherContent/Units/";
            // Round 1 clicks card #2 before card #1's units arrive, round 2 after; either way,
            // half a second later the panel shows the second book, two units and none of the first
            // book's.
            foreach (int round in new[] { 1, 2 })
            {
                Do($"click {Card}#1");
                if (round == 2) Assert.True(Until(() => Shows(units + "1033")));
                Do($"click {Card}#2"); // first round: while the first book's units are still on their way
                Assert.True(Until(() => Shows(units + "1042")));
                Wait(0.5f);
                Assert.Equal(("人教版PEP四年级", "单元：2", false), (Text(units + "bookNameText"), Text(units + "unitCountText"), Shows(units + "1031")));
            }
        }

        [Fact]
        public void TheFirstUnlockScreenKeepsTheUnitsOfABookAlreadyOpen()
        {
            var account = Student("ENGLISH", "MATH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3));
            Books(st => st.ShelfOf(account).Units[(3, 1, 1)] = JsonNode.Parse("[{\"gradeId\":3,\"bookid\":\"pep3\",\"unit\":[1032],\"aiwordUnit\":[2]}]").AsArray());
            EnterHomeland(account: account);
            Assert.True(Until(() => Shows(First + "/Rows/MATH")));
            Assert.True(Active(First + "/Rows/ENGLISH/sureObj")); // English is open: its row is locked
            // The seeded unit list is counted by the chooser while the first-unlock screen is
            // still open.
            Assert.Equal("已选择课本：1", Text(Chooser + "/selectBookCountText"));
        }
    }
}
