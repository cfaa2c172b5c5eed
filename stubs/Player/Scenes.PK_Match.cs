// The PK match scene, which the hall loads once a room is joined (PhotonNetwork.LoadLevel). The
// match itself has no code in the game beyond the room states the hall reads: the scene is empty.
using UnityEngine;
using UnityEngine.EventSystems;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static void PK_Match()
        {
            Root("EventSystem", typeof(EventSystem));
            Root("Canvas", typeof(Canvas));
        }
    }
}
