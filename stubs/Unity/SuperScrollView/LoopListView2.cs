// Stand-in for SuperScrollView: the game only calls LoopListView2.RefreshAllShownItem on a list that
// nothing in the game initialises, so no items are ever shown and refreshing has nothing to do.
using UnityEngine;

namespace SuperScrollView
{
    public class LoopListView2 : MonoBehaviour
    {
        public void RefreshAllShownItem() { }
    }
}
