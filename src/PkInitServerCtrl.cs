/*
 * Lists the selectable worlds from a WordListData, tracks which one the player picks and asks the
 * server to enter it. Init clears old rows through InitList and preselects the latest-login world
 * if there is one. It clones the hidden serverObj template for every entry, with a click handler
 * that updates worldId, worldUrl and the highlight. InitWord comes after Init: it refuses when no
 * world is chosen and warns once when the choice differs from the last login. It then calls
 * WebTools.InitWord and, on an accepted answer, sets Constants.WorldBase_url, runs
 * WebTools.BeldeMexReset and hands over to PKGameHallCtrl.Hall.EnterBeldeMex.
 */
using System;
using System.Collections.Generic;
using DevionGames.UIWidgets;
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PkInitServerCtrl : MonoBehaviour
{
    /// <summary>
    /// Template button, hidden in Awake and cloned once per world.
    /// </summary>
    public Button serverObj;
    public DialogBox dialogBox;
    public TextMeshProUGUI lastEnterTip;
    public TextMeshProUGUI selectEnterTip;
    /// <summary>
    /// Currently highlighted row; its child 1 is the selection marker toggled by clicks.
    /// </summary>
    private Transform selectTf;
    private WordListData worldListData;
    /// <summary>
    /// -1 means no world is chosen. It is set by Init and by row clicks.
    /// </summary>
    private int worldId;
    private string worldUrl;
    /// <summary>
    /// True until the world-change warning has been shown. Init does not reset it, so the warning
    /// appears at most once per component.
    /// </summary>
    private bool isHint = true;
    private List<Button> serverObjList;
    private void Awake()
    {
        this.serverObj.gameObject.SetActive(false);
    }

    public void Init(WordListData pWorldListData)
    {
        // Resets to the no-choice state before the latest login may preselect a world.
        this.worldId = -1;
        this.worldUrl = "";
        this.worldListData = pWorldListData;
        this.InitList();
        this.lastEnterTip.text = "";
        this.selectEnterTip.text = "";
        if(worldListData.latest_login != null)
        {
              this.lastEnterTip.text = "最近登录：" + worldListData.latest_login.name + "(" + worldListData.latest_login.id + ")";
              this.selectEnterTip.text = "默认选择世界：" + worldListData.latest_login.name + "(" + worldListData.latest_login.id + ")";
              this.worldId = worldListData.latest_login.id;
              this.worldUrl = worldListData.latest_login.host;
        }
        foreach (WordListStruct item in worldListData.list)
        {
            Button pButton = Instantiate(this.serverObj, this.serverObj.transform.parent);
            pButton.GetComponentInChildren<TextMeshProUGUI>().text = item.name;
            // allow selects a child counting from index 2: allow 0 activates the third child and
            // allow 1 the fourth.
            pButton.transform.GetChild(item.allow + 2).gameObject.SetActive(true);
            if (worldListData.latest_login != null && worldListData.latest_login.id == item.id)
            {
                this.selectTf = pButton.transform;
                
                this.selectTf.GetChild(1).gameObject.SetActive(true);
                // The latest-login row also turns on its last child, which row clicks never
                // toggle.
                this.selectTf.GetChild(pButton.transform.childCount -1).gameObject.SetActive(true);
            }
            serverObjList.Add(pButton);
            // Each row is shown; the template stays hidden.
            pButton.gameObject.SetActive(true);
            // item and pButton are captured per iteration, so each row reports its own world.
            pButton.onClick.AddListener(() =>
            {
                this.worldId = item.id;
                this.worldUrl = item.host;
                UnityEngine.Debug.Log("更改Id:" + this.worldId);
                this.selectEnterTip.text = "选择世界：" + item.name + "(" + item.id + ")";
                // Turns off the previous marker before moving the selection. selectTf is null when
                // nothing was preselected.
                if (this.selectTf != null)
                {
                    this.selectTf.GetChild(1).gameObject.SetActive(false);
                }
                this.selectTf = pButton.transform;
                this.selectTf.GetChild(1).gameObject.SetActive(true);
            });
        }
    }

    public void InitWord()
    {
        // worldId is still -1 when there was no latest login and no row has been clicked.
        if(worldId == -1)
        {
            this.dialogBox.Show("提示", "请先选择世界", (int i) => { dialogBox.Close(); }, "确定");
            return;
        }
        // Only warns when the chosen world differs from the last one entered, and only once: the
        // next press goes on to the server, which decides.
        if (this.isHint && this.worldListData.latest_login != null && this.worldListData.latest_login.id != -1 && this.worldListData.latest_login.id != this.worldId)
        {
             UnityEngine.Debug.Log("最后一次登录：" + this.worldListData.latest_login.id);
             this.dialogBox.Show("提示", "与上一次进入的世界不同", (int i) => { dialogBox.Close(); }, "确定");
            this.isHint = false;
            return;
        }
        // b reports whether the request succeeded, and Idx is the server's answer. -1 and 0 show a
        // message and stop; 1 and 2 both switch the world URL and continue; any other value shows
        // a generic failure.
        StartCoroutine(WebTools.InitWord(this.worldId, (bool b , int Idx) =>
        {
            if (b)
            {
                switch (Idx)
                {
                    case -1:
                        this.dialogBox.Show("提示", "当前世界人数已满请切换其他世界", (int i) => { dialogBox.Close(); }, "确定");
                        break;
                    case 0:
                        this.dialogBox.Show("提示", "用户之前已经选择世界，且此次选择的世界与其不符", (int i) => { dialogBox.Close(); }, "确定");
                        break;
                    case 1:
                        UnityEngine.Debug.Log("替换数据接口：" + worldUrl);
                        // The global base URL is switched to the chosen world before the reset
                        // coroutine starts. EnterBeldeMex runs only if that reset reports success.
                        Constants.WorldBase_url = this.worldUrl;
                        StartCoroutine(WebTools.BeldeMexReset((bool b1, int num) =>
                        {
                            if (b1)
                            {
                                PKGameHallCtrl.Hall.EnterBeldeMex(this.worldId, this.worldUrl);
                            }
                            else
                            {
                                this.dialogBox.Show("提示", "进入世界失败:"+ num, (int i) => { dialogBox.Close(); }, "确定");
                            }
                        }));
                        break;
                    case 2:
                        UnityEngine.Debug.Log("替换数据接口：" + worldUrl);
                        Constants.WorldBase_url = this.worldUrl;
                        StartCoroutine(WebTools.BeldeMexReset((bool b1, int num) =>
                        {
                            if (b1)
                            {
                                PKGameHallCtrl.Hall.EnterBeldeMex(this.worldId, this.worldUrl);
                            }
                            else
                            {
                                this.dialogBox.Show("提示", "进入世界失败:" + num, (int i) => { dialogBox.Close(); }, "确定");
                            }
                        }));
                        break;
                    default:
                        this.dialogBox.Show("提示", "进入世界失败", (int i) => { dialogBox.Close(); }, "确定");
                        break;
                }
            }
            else
            {
                this.dialogBox.Show("提示", "进入世界失败", (int i) => { dialogBox.Close(); }, "确定");
            }
        }));
    }

    private void InitList()
    {
        if(serverObjList == null)
        {
            this.serverObjList = new List<Button>();
        }
        // Destroys the rows from the previous Init and forgets the highlighted row, so selectTf
        // never refers to a destroyed row.
        for (int i =0; i < serverObjList.Count; i++)
        {
            Destroy(this.serverObjList[i].gameObject);
        }
        this.serverObjList.Clear();
        this.selectTf = null;
    }
}
