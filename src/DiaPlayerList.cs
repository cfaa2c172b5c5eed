/*
 * Searches the room's players by name and shows one reusable button for each matching remote
 * player. Select rebuilds the set of matching accounts from the current room players and creates a
 * button from the hidden template only the first time an account is seen. RefreshList then shows
 * only the buttons whose label contains the key and whose account is in that set. Buttons are
 * cached by account and never destroyed, so rows for players who are no longer listed stay hidden.
 * Clicking a button passes its account and display name to the callback set by
 * RegistClickItemEvent.
 */
using System.Collections.Generic;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DiaPlayerList : MonoBehaviour
{
    public Transform playerPrefab;
    /// <summary>
    /// Keyed by account. Each cached button's GameObject is also named after its account, and
    /// RefreshList relies on that name.
    /// </summary>
    Dictionary<string, GameObject> userList=new Dictionary<string, GameObject>();

    /// <summary>
    /// Accounts that matched the latest search key; cleared at the start of every Select.
    /// </summary>
    List<string> inRoomPlayers=new List<string>();

    System.Action<string,string> selectEvent;
    private void Awake()
    {
        // The template stays inactive so it never shows as a row itself; copies are instantiated
        // under its parent.
        playerPrefab.gameObject.SetActive(false);
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Select(string key)
    {
        Debug.Log("关键字：" + key);
        List<Player> players = SHPhotonGameManager.Instance.AllPlayers();
        inRoomPlayers.Clear();
        foreach (var item in players)
        {
            string name = item.CustomProperties[Constants.PLAYER_USERNAME].ToString();
            Debug.Log("玩家："+name);
            if (name.Contains(key))
            {
                // The local player is skipped, so a player cannot select themselves.
                if (!item.IsLocal)
                {
                    string account = item.CustomProperties[Constants.PLAYER_ACCOUNT].ToString();
                    inRoomPlayers.Add(account);
                    if (!userList.ContainsKey(account))
                    {
                        Transform obj = Instantiate(playerPrefab, playerPrefab.parent);
                        obj.name = account;
                        obj.GetComponentInChildren<TextMeshProUGUI>().text = name;

                        // The lambda captures this row's account and name and reads selectEvent
                        // only at click time, so a callback registered after the row was created
                        // still fires.
                        obj.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            if (selectEvent != null)
                            {
                                selectEvent(account, name);
                            }
                        });

                        userList.Add(account, obj.gameObject);
                    }
                }
            }
        }

        RefreshList(key);
    }

    void RefreshList(string key)
    {
        foreach (var item in userList)
        {
            // Matching uses the label set when the button was created, not the live name, and
            // Contains is case-sensitive: key "Li" shows a row labelled "Lily", but key "li" does
            // not.
            if (item.Value.transform.GetComponentInChildren<TextMeshProUGUI>().text.Contains(key)
                && inRoomPlayers.Contains(item.Value.transform.name))
            {
                item.Value.gameObject.SetActive(true);
            }
            else
            {
                item.Value.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True when at least one cached row was left visible by the last RefreshList.
    /// </summary>
    public bool IsExitsUser()
    {
        foreach (var item in userList)
        {
            if (item.Value.activeSelf)
            {
                return true;
            }
        }

        return false;
    }

    public void RegistClickItemEvent(System.Action<string,string> _event)
    {
        selectEvent = _event;
    }
}
