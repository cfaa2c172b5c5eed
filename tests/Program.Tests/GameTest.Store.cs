using System.Collections.Generic;
using System.Linq;
using BeldeMex;
using ProgramServer;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The homeland's store and bag: their items, their buttons, and plots a test changes.</summary>
    public abstract partial class GameTest
    {
        /// <summary>The shown item of a prop in the store's or the bag's list ("SHStore", "SHBag"), by its name.</summary>
        protected static SHPropItem PropItem(string part, string name)
            => Obj($"Canvas/{part}/list/{(part == "SHBag" ? "Content/" : "")}Box").transform.Cast<Transform>().Skip(1)
                .Select(t => t.GetComponent<SHPropItem>()).FirstOrDefault(i => i.gameObject.activeSelf && i.ShowName.text == name);

        /// <summary>A click on an item's button (the clones share one name: the path has its "#n").</summary>
        protected static void Press(SHPropItem item) => Do("click " + PathOf(item.UseBtn.gameObject));

        /// <summary>Plots (with no buffs) as they are now, to put back after a test: all tests share the server's map.</summary>
        protected static List<string> SavePlots(params int[] sids)
        {
            lock (Server.State) return sids.Select(s => Server.State.Homeland.Record(Server.State.Homeland.Map.Plots[s], Now)).ToList();
        }

        protected static void RestorePlots(List<string> records)
        {
            lock (Server.State)
                foreach (var r in records) Server.State.Homeland.Map.Plots[int.Parse(r.Split('_')[0])].Apply(r, Now);
        }

        /// <summary>Sets a plot from a tile record ("SID_tiles_owner_HP|PresentHP[_buff&amp;sec|…]"), "me" standing for the account.</summary>
        protected static void SetPlot(HomelandPlayer p, string record)
            => Server.State.Homeland.Map.Plots[int.Parse(record.Split('_')[0])].Apply(record.Replace("_me_", "_" + p.Account + "_"), Now);
    }
}
