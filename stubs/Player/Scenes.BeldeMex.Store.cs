// The store and bag of BeldeMex beyond BeldeMexBagAndStore: the bar buttons that open the store's and
// the bag's lists (SHBarManager: one bar at a time, a left click elsewhere closes it; SHBars keeps it
// open while the pointer is over it), the bag's tip text and cancel button, the overlays' close
// buttons, and where props fly: bought ones to the bag button, used ones to the avatar.
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void BeldeMexStore(GameObject canvas)
        {
            var bars = Child(canvas, "SHBarManager", typeof(SHBarManager)).GetComponent<SHBarManager>();
            foreach (var (part, name) in new[] { ("SHStore", "storeBtn"), ("SHBag", "bagBtn") })
            {
                var list = Find(canvas, part + "/list");
                list.AddComponent<SHBars>();
                list.SetActive(false);
                Child(bars.gameObject, name, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => bars.BarShow(list));
            }

            var store = Find(canvas, "SHStore").GetComponent<SHStoreManager>();
            Set(store, "BagPos", Find(bars.gameObject, "bagBtn").transform);
            var storeStop = Find(canvas, "SHStore/Stop");
            Child(Find(storeStop, "fail"), "closeBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => storeStop.SetActive(false));

            var bag = Find(canvas, "SHBag").GetComponent<SHBagManager>();
            Set(bag, "UserPos", Find(canvas, "SelfData/headImage").transform);
            var tip = Find(bag.gameObject, "Stop/tip");
            Set(bag, "Tiptext", Child(tip, "Tiptext", typeof(Text)).GetComponent<Text>());
            Child(tip, "okBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => bag.StopInit(false));
            Find(bag.gameObject, "CancelBtn").GetComponent<Button>().onClick.AddListener(bag.OnCancelUse);
        }
    }
}
