/*
 * Fills the profile panel once, in Start, from the logged-in user: the avatar through HeadRoot,
 * the username and the account. The English name and date fields get fixed placeholders. A later
 * rename shows up here only if this label is also in NameChangeBar.names.
 */
using TMPro;
using UnityEngine;

public class PKSelfDataBar : MonoBehaviour
{
    public HeadRoot _head;

    public TextMeshProUGUI data_Name_CN;
    public TextMeshProUGUI data_Name_EN;
    public TextMeshProUGUI data_ID;
    public TextMeshProUGUI data_Bron;

    public GameObject HeadChangeBar;

    void Start()
    {
        DataInit();
    }
    void DataInit()
    {
        _head.SetHead(WebTools.UserPortrait, Data.loginData.data.username);
            
        data_Name_CN.text = Data.loginData.data.username;
        data_Name_EN.text = "---";
        data_ID.text = Data.loginData.data.account;
        data_Bron.text = "----/--/--";
    }
}
