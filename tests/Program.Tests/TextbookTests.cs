using System.Linq;
using System.Text.Json.Nodes;
using ProgramServer;
using TMPro;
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

        static Shelf ShelfOf(string account) => Books(st => st.ShelfOf(account));
        static bool Shown(string path) => Active(path) && Obj(path).GetComponent<CanvasGroup>().alpha == 1;

        [Fact]
        public void ChooserSavesUnitsAndExerciseTypesAndShowsThemAgain()
        {
            var account = Student("ENGLISH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3));
            EnterPKMain(account);
            Assert.True(Until(() => Shows(Chooser + "/Subjects/3")));
            Do("click Canvas/UIContent/taskBtn");
            Assert.True(Shown(Chooser));
            Assert.Equal("人教版PEP\n三年级", Text(Card + "/bookNameText"));
            Do($"click {Card}");
            string units = Chooser + "/otherContent/Units/";
            Assert.True(Until(() => Shows(units + "1033")));
            Assert.Equal("单元：3", Text(units + "unitCountText"));
            Do($"click {units}1031");
            Do($"click {units}1033");
            Assert.Equal("已选择课本：1", Text(Chooser + "/selectBookCountText"));
            Do($"click {Chooser}/questionTypeObj/type3"); // ListenSpell off
            Do($"call {Chooser} OptionalBookManager.OnOkBtnEvent");
            Assert.True(Until(() => !Shown(Chooser)));
            Assert.Equal("1_2_4_5", ShelfOf(account).LearnMode);
            Assert.Equal("[1031,1033]", ShelfOf(account).Units[(3, 1, 1)][0]["unit"].ToJsonString());

            EnterPKMain(account); // again: a new chooser reads what was saved
            Assert.True(Until(() => Text(Chooser + "/selectBookCountText") == "已选择课本：1"));
            Do("click Canvas/UIContent/taskBtn");
            Do($"click {Card}");
            Assert.True(Until(() => Shows(units + "1033")));
            Assert.Equal(new[] { true, false, true }, new[] { "1031", "1032", "1033" }.Select(u => Active(units + u + "/check")));
            Assert.False(Active(Chooser + "/questionTypeObj/type3/bg/check"));
            Assert.True(Active(Chooser + "/questionTypeObj/type4/bg/check"));
        }

        [Fact]
        public void SelectedBooksShowTheirUnitsAndADeleteIsSavedAsAnEmptyBook()
        {
            var account = Student("ENGLISH");
            Books(st => st.OpenBook(account, 3, 1, 1, 3));
            Books(st => st.ShelfOf(account).Units[(3, 1, 1)] = JsonNode.Parse("[{\"gradeId\":3,\"bookid\":\"pep3\",\"unit\":[1032],\"aiwordUnit\":[2]}]").AsArray());
            EnterPKMain(account);
            Assert.True(Until(() => Text(Chooser + "/selectBookCountText") == "已选择课本：1"));
            Do("click Canvas/UIContent/taskBtn");
            Do($"call {Chooser} OptionalBookManager.ShowSelectBookDetial");
            string card = Chooser + "/SelectBookDetails/selectBookPrefab(Clone)";
            Assert.True(Until(() => Shows(card + "/unitPrefab(Clone)")));
            Assert.Equal("【英语】人教版PEP三年级", Text(card + "/bookNameText"));
            Assert.Equal("Unit 2 Colours", Text(card + "/unitPrefab(Clone)"));

            Do($"call {card} SelectBookItem.OnDeleteEvent");
            Assert.Equal("已选择课本：0", Text(Chooser + "/selectBookCountText"));
            Do($"call {Chooser} OptionalBookManager.OnOkBtnEvent");
            Assert.True(Until(() => !Shown(Chooser)));
            Assert.Empty(ShelfOf(account).Units);
        }

        [Fact]
        public void FirstUnlockOpensTheBookAndShowsTheServersRefusal()
        {
            var account = Student("ENGLISH", "MATH");
            EnterPKMain(account);
            Assert.True(Until(() => Shows(First + "/Rows/MATH")));
            Assert.Equal(new[] { "SubjectRow", "ENGLISH", "MATH" }, Obj(First + "/Rows").transform.Cast<Transform>().Select(t => t.name));
            string en = First + "/Rows/ENGLISH";
            Assert.Equal("三年级", Text(en + "/gradeDp/Label"));
            Do($"select {en}/gradeDp 1"); // 四年级 is above the user's own grade: locked
            Assert.Equal("三年级", Text(en + "/gradeDp/Label"));

            Server.GrantCard(account, "MATH", InDays(-1)); // the Math card ran out after the login
            Do($"call {First} FirstOpenBook.OnOkBtnClicked");
            string result = "Canvas/OpenBook/OpenBookResult";
            Assert.True(Until(() => Active(result + "/okbtnObj")));
            Assert.Contains("【英语】开通成功：【三年级】", Text(result + "/tipText"));
            Assert.Contains("【数学】开通失败：课程卡过期", Text(result + "/tipText"));
            Assert.Equal(3, ShelfOf(account).Opened[3].Grade);
            Assert.False(ShelfOf(account).Opened.ContainsKey(2));

            Do($"call {result} OpenBookResult.OnOkBtnClicked");
            Assert.True(Shown(Chooser));
            Assert.Equal("人教版PEP\n三年级", Text(Card + "/bookNameText"));
        }
    }
}
