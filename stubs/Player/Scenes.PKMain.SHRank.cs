// PKMain's homeland leaderboard (SHRank inside RankBar, whose child 0 is the loading cover SHRank
// hides) and the PK menu's button that opens it (RankBar.OpenSHRank).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        /// <summary>SHRank's children: 0 the sort buttons (child 1 of each the highlight), 1 the rows (the
        /// template's columns 0-4, column 0 with the hidden medal), 2 my rank (0 the text, 1 head, 2 stats), 3 "not ranked".</summary>
        static void SHRankBoard(GameObject rankBar, GameObject menu)
        {
            var board = Child(rankBar, "Rank_SH", typeof(SHRank));
            var rank = board.GetComponent<SHRank>();
            var sorts = Child(board, "Sorts");
            foreach (var name in new[] { "rateBtn", "numBtn", "blockBtn" })
            {
                var button = Child(sorts, name, typeof(Button));
                Child(button, "label");
                Child(button, "selected").SetActive(false);
            }
            var item = Child(Child(Child(board, "List", typeof(ScrollRect)), "Content"), "itemPrefab");
            foreach (var column in new[] { "No", "Name", "Rate", "Num", "Blocks" })
                Child(item, column, typeof(TextMeshProUGUI));
            Child(Find(item, "No"), "medal", typeof(Image)).SetActive(false);
            rank.itemPrefab = item.transform;
            var self = Child(board, "Self");
            Child(self, "text", typeof(TextMeshProUGUI));
            Child(self, "head");
            var stats = Child(self, "stats");
            for (int i = 0; i < 3; i++) Child(stats, "stat" + i, typeof(TextMeshProUGUI));
            self.SetActive(false);
            Child(board, "NoRank", typeof(TextMeshProUGUI)).SetActive(false);
            board.SetActive(false);
            Child(menu, "Btn_SHRank", typeof(Button)).GetComponent<Button>().onClick.AddListener(rankBar.GetComponent<RankBar>().OpenSHRank);
        }
    }
}
