// PKMain's PK menu: the game list and the chosen game's card and history (PKHallManager), the
// ranking board (RankBar, with the homeland board SHRank inside), my PK records (PKSelfGradeBar)
// and the button that goes to the PK hall (PKHint.OnPKButtonCliekd).
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void PKMainPK(GameObject canvas)
        {
            var menu = Child(canvas, "PKMenu", typeof(PKHallManager));
            var games = Child(menu, "Games", typeof(ToggleGroup));
            var pre = Child(games, "Pre_Game", typeof(Toggle), typeof(PKSelectBtn));
            pre.GetComponent<Toggle>().group = games.GetComponent<ToggleGroup>();
            Child(pre, "Icon", typeof(Image));
            Child(pre, "Name", typeof(Text));
            Child(menu, "Icon_Game", typeof(Image));
            Child(menu, "Name_Game", typeof(Text));
            Child(menu, "Time_Game", typeof(Text));
            var rankButton = Child(menu, "Btn_Rank", typeof(Button)).GetComponent<Button>();
            var beginButton = Child(menu, "Btn_Begin", typeof(Button)).GetComponent<Button>();
            rankButton.interactable = beginButton.interactable = false;
            // A history row: 0/0/0 the game's icon, 0/1/0 the button to its ranking.
            var info = Child(Child(menu, "HisBar"), "Row");
            Child(Child(Child(info, "Info"), "IconBox"), "Icon", typeof(Image));
            Child(Child(Find(info, "Info"), "RankBox"), "Btn_Rank", typeof(Button));
            var recordsButton = Child(menu, "Btn_Records", typeof(Button)).GetComponent<Button>();

            // Children: 0 the loading cover (SHRank hides its parent's child 0), 1 personal, 2 team, 3 homeland.
            var rankBar = Child(canvas, "RankBar", typeof(RankBar));
            Child(rankBar, "loadObj");
            var self = Child(rankBar, "Rank_Self");
            var team = Child(rankBar, "Rank_Team");
            foreach (var board in new[] { self, team })
            {
                var content = Child(Child(Child(board, "List", typeof(ScrollRect)), "Viewport"), "Content");
                for (int i = 0; i < 10; i++)
                {
                    var row = Child(content, "Row" + (i + 1));
                    Child(Child(row, "No"), "Text", typeof(TextMeshProUGUI));
                    if (board == self) PKHead(row, "Head"); else PKHead(Child(row, "Members"), "Member");
                }
                Child(board, "MyIx", typeof(TextMeshProUGUI));
                if (board == self) PKHead(board, "MyHead"); else PKHead(Child(board, "MyMembers"), "Member");
                board.SetActive(false);
            }
            SHRankBoard(rankBar, menu);
            Child(rankBar, "Btn_Close", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => rankBar.SetActive(false));
            rankBar.SetActive(false);

            // The record rows are copies of Obj_self / Obj_Team (columns 0-3, heads in 4), kept apart from Obj_Par.
            var grades = Child(canvas, "PKSelfGradeBar", typeof(PKSelfGradeBar));
            Child(grades, "Obj_Par");
            var templates = Child(grades, "Templates");
            foreach (var name in new[] { "Obj_self", "Obj_Team" })
            {
                var row = Child(templates, name);
                foreach (var column in new[] { "No", "Game", "Score", "Ranking" }) Child(row, column, typeof(Text));
                if (name == "Obj_self") PKHead(row, "Head"); else PKHead(Child(row, "Heads"), "Member");
            }
            templates.SetActive(false);
            Child(grades, "Btn_Close", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => grades.SetActive(false));
            grades.SetActive(false);
            recordsButton.onClick.AddListener(() => grades.SetActive(true));

            // PKMainManager (the header, Rank_Bar) and PKHint are the profile part's; added here only when it has not built them.
            PKShared<PKMainManager>(canvas);
            beginButton.onClick.AddListener(PKShared<PKHint>(canvas).OnPKButtonCliekd);
        }

        /// <summary>A HeadRoot: child 0 the face (RawImage), child 1 the name.</summary>
        static void PKHead(GameObject parent, string name)
        {
            var head = Child(parent, name, typeof(HeadRoot));
            Child(head, "Icon", typeof(RawImage));
            Child(head, "Name", typeof(TextMeshProUGUI));
        }

        /// <summary>The scene's T if another part built it, else a new one on a child of the canvas.</summary>
        static T PKShared<T>(GameObject canvas) where T : Component
            => EngineHost.RootObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).FirstOrDefault()
               ?? Child(canvas, typeof(T).Name, typeof(T)).GetComponent<T>();
    }
}
