/*
 * Fills the tip panel's title and body and sets up its close and ok buttons. Callers call Show,
 * then SetTipContent, then SetTipButtons, as SHPhotonGameManager does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 空间家园提示面板
/// </summary>
public class SHTipManager : UnityUISingleton<SHTipManager>
{
    public Text titleText;
    public Text contentText;

    public GameObject okBtnObj;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// 设置提示面板的标题和内容
    /// </summary>
    /// <param name="title"></param>
    /// <param name="content"></param>
    public void SetTipContent(string title, string content)
    {
        titleText.text = title;
        contentText.text = content;
    }

    /// <summary>
    /// 设置按键的开启和关闭状态
    /// </summary>
    /// <param name="isClose"></param>
    /// <param name="closeAct"></param>
    /// <param name="isOk"></param>
    /// <param name="okAct"></param>
    public void SetTipButtons(bool isClose, Action closeAct, bool isOk = false, Action okAct = null)
    {
        //设置关闭按钮的状态和内容
        closeButton.gameObject.SetActive(isClose);
        // Old listeners are removed first so actions from an earlier tip cannot fire. The close
        // button always runs closeAct and then Close().
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            closeAct?.Invoke();
            Close();
        });

        //设置确认按钮的状态和内容
        okBtnObj.SetActive(isOk);
        okBtnObj.GetComponent<Button>().onClick.RemoveAllListeners();
        // The ok button runs only okAct and does not close the panel, so callers pass a closing
        // action when one is needed.
        okBtnObj.GetComponent<Button>().onClick.AddListener(() => { okAct?.Invoke(); });
    }
}
