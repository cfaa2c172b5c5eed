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
