using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One game tile of the PK hall grid. Its Button calls OnClick, which picks the game and enters
/// its lobby (the homeland goes through the world list).
/// </summary>
public class PKGameGameTypeItem : MonoBehaviour
{
    /// <summary>PKManager.currentGameType value of this tile ("PK Car", "BeldeMex", ...).</summary>
    public string gameType;

    /// <summary>Called by the hall once Photon is connected: the tile can be clicked from now on.</summary>
    public void OnConnected()
    {
        GetComponent<Button>().interactable = true;
    }

    public void OnClick()
    {
        PKManager.Instance.currentGameType = gameType;
        if (gameType == "BeldeMex")
            PKGameHallCtrl.Hall.OnEnterNewTradeWar();
        else
            PKGameHallCtrl.Hall.OnEnterGameLobby();
    }
}
