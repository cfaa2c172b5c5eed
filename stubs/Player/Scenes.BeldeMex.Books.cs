// The homeland's textbook panels (BeldeMex scene): the task button (UIContentManager's taskBtnTf)
// that opens the chooser (OptionalBookManager: subject tabs, book cards, units, English exercise
// types, the selected-books details), the unlock and change screens (OpenBookManager with
// FirstOpenBook, UpdateOpenBook and their result panels), the "my textbooks" tab of MyInfo (built
// with MyInfo) and the card-expiry notice (CourseCardExpire). The tips are the scene's SHTipManager.
using System.Collections.Generic;
using BeldeMex;
using DevionGames.UIWidgets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void BeldeMexBooks(GameObject canvas) => TextbookPanels(canvas);

        internal static void TextbookPanels(GameObject canvas)
        {
            // The task button: a click opens the chooser; its child 0 marks it as open.
            var content = canvas.transform.Find("UIContentManager").GetComponent<UIContentManager>();
            var task = content.transform.Find("taskBtnTf").gameObject;
            task.AddComponent<Button>().onClick.AddListener(content.OpenTask);

            // The English chooser hands its config to the word drills' manager, kept with the question bank.
            if (Object.FindObjectsOfType<WordQuestionManager>(true).Length == 0)
                Object.FindObjectOfType<OtherQuestionBankManager>(true).gameObject.AddComponent<WordQuestionManager>();
            Chooser(canvas);
            OpenBookScreens(canvas);

            var expire = Child(canvas, "CardExpire", typeof(CourseCardExpire), typeof(CanvasGroup));
            Hide(expire.GetComponent<CanvasGroup>());
        }

        /// <summary>A TMP drop-down as TMP builds it: child 0 the caption, child 1 the arrow.</summary>
        static GameObject Drop(GameObject parent, string name, System.Type type)
        {
            var dp = Child(parent, name, type);
            Child(dp, "Label", type == typeof(Dropdown) ? typeof(Text) : typeof(TextMeshProUGUI));
            Child(dp, "Arrow", typeof(Image));
            return dp;
        }

        static void Chooser(GameObject canvas)
        {
            var books = Child(canvas, "OptionalBook", typeof(OptionalBookManager));
            Hide(books.GetComponent<CanvasGroup>());
            Child(books, "closeButton", typeof(Button));
            var tabs = Child(books, "Subjects");
            Child(Child(tabs, "subjectButton", typeof(Button)), "Text", typeof(Text));

            var other = Child(books, "otherContent");
            var cards = Child(other, "Books", typeof(BookOtherCtrl));
            var card = Child(cards, "bookPrefab", typeof(BookOtherItem), typeof(Button));
            card.SetActive(false);
            Child(card, "bookImage", typeof(Image));
            Child(card, "bookNameText", typeof(TextMeshProUGUI));
            Child(card, "selectObj").SetActive(false);
            Child(card, "lockObj", typeof(Button)).SetActive(false);

            var units = Child(other, "Units", typeof(UnitCtrl));
            units.SetActive(false);
            var unit = Child(units, "unitPrefab", typeof(Button));
            unit.SetActive(false);
            Child(unit, "name", typeof(Text));
            Child(Child(unit, "check"), "Text", typeof(Text));

            // English exercise types: button i is QuestionType i + 1; child 0/0 is its check mark.
            var types = Child(books, "questionTypeObj");
            var buttons = new List<Button>();
            for (int i = 1; i <= 5; i++)
            {
                var b = Child(types, "type" + i, typeof(Button));
                Child(Child(b, "bg"), "check");
                buttons.Add(b.GetComponent<Button>());
            }
            Set(books.GetComponent<OptionalBookManager>(), "typeBtns", buttons);

            // The selected-books details: a UI widget, hidden until shown.
            var details = Child(books, "SelectBookDetails", typeof(CanvasGroup), typeof(UIWidget), typeof(SelectBookDetails));
            Hide(details.GetComponent<CanvasGroup>());
            var item = Child(details, "selectBookPrefab", typeof(SelectBookItem));
            item.SetActive(false);
            Child(item, "bookImage", typeof(Image));
            Child(item, "bookNameText", typeof(Text));
            Child(Child(item, "unitPrefab"), "Text", typeof(Text)).transform.parent.gameObject.SetActive(false);
        }

        static void OpenBookScreens(GameObject canvas)
        {
            var open = Child(canvas, "OpenBook", typeof(OpenBookManager));
            Hide(open.GetComponent<CanvasGroup>());

            var first = Child(open, "FirstOpenBook", typeof(FirstOpenBook));
            first.SetActive(false);
            Drop(first, "levelDp", typeof(Dropdown));
            var row = Child(Child(first, "Rows"), "SubjectRow", typeof(OpenBookSubject));
            Child(row, "subjectText", typeof(Text));
            var subject = row.GetComponent<OpenBookSubject>();
            Set(subject, "versionDp", Drop(row, "versionDp", typeof(DR_TMP_DropDown)).GetComponent<DR_TMP_DropDown>());
            Set(subject, "gradeDp", Drop(row, "gradeDp", typeof(DR_TMP_DropDown)).GetComponent<DR_TMP_DropDown>());
            Child(row, "sureObj").SetActive(false);
            Set(first.GetComponent<FirstOpenBook>(), "prefabs", new List<Transform> { row.transform });
            Child(open, "OpenBookResult", typeof(OpenBookResult)).SetActive(false);

            var update = Child(open, "UpdateOpenBook", typeof(UpdateOpenBook));
            update.SetActive(false);
            Drop(update, "levelDp", typeof(Dropdown));
            row = Child(Child(update, "Rows"), "SubjectRow", typeof(UpdateBookSubject));
            Child(row, "subjectText", typeof(Text));
            var change = row.GetComponent<UpdateBookSubject>();
            Set(change, "versionDp", Drop(row, "versionDp", typeof(DR_TMP_DropDown)).GetComponent<DR_TMP_DropDown>());
            Set(change, "gradeDp", Drop(row, "gradeDp", typeof(DR_TMP_DropDown)).GetComponent<DR_TMP_DropDown>());
            Child(row, "isChangeToggle", typeof(Toggle));
            Set(update.GetComponent<UpdateOpenBook>(), "prefabs", new List<Transform> { row.transform });
            Child(open, "UpdateBookResult", typeof(UpdateBookResult)).SetActive(false);
        }

        /// <summary>The "my textbooks" tab of MyInfo (MyOpenBook): the tab's button shows the list.</summary>
        static void MyTextbooks(GameObject info)
        {
            var tag = Child(info, "openBookTag", typeof(TagButton));
            Child(tag, "select").SetActive(false);
            var list = Child(info, "MyOpenBook", typeof(MyOpenBook));
            list.SetActive(false);
            var tagButton = tag.GetComponent<TagButton>();
            Set(tagButton, "panel", list.GetComponent<MyOpenBook>());
            tagButton.onClick.AddListener(() => info.GetComponent<MyInfo>().OnTagButtonClicked(tagButton));

            var row = Child(list, "prefab", typeof(MyOpenBookItem));
            foreach (var name in new[] { "bookText", "startdateTimeText", "enddateTimeText" }) Child(row, name, typeof(TextMeshProUGUI));
            Child(row, "changeBtn", typeof(Button));
            Child(Child(Child(row, "Grades"), "gradePrefab"), "Text", typeof(TextMeshProUGUI));
        }
    }
}
