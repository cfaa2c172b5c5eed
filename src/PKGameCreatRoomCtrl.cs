using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Create-room panel of the PK hall: room name and player count. Its create button calls
/// PKGameHallCtrl.CreateRoom, which reads both from here.
/// </summary>
public class PKGameCreatRoomCtrl : MonoBehaviour
{
    public InputField roomNameInput;
    /// <summary>Options are player counts ("2", "4", ...).</summary>
    public Dropdown playerNumDropdown;

    /// <summary>The typed name, or the user's name when the field is blank.</summary>
    public string GetRoomName()
    {
        string name = roomNameInput.text.Trim();
        return name.Length > 0 ? name : Data.loginData.data.username;
    }

    /// <summary>The chosen player count; 2 when no valid count is chosen.</summary>
    public int GetPlayerNum()
    {
        int value = playerNumDropdown.value, num;
        bool chosen = value >= 0 && value < playerNumDropdown.options.Count;
        return chosen && int.TryParse(playerNumDropdown.options[value].text, out num) && num >= 2 ? num : 2;
    }
}
