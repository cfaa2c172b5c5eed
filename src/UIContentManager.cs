/*
 * Handles the main content UI: showing and hiding the task panel, quitting through
 * SHPhotonGameManager.LeftGameRoom, the unread-message red dot and the message cooldown.
 * SHPhotonGameManager sets the red dot when a message arrives and starts the cooldown after a
 * preset line is sent.
 */
using Newtonsoft.Json;

using BeldeMex;
using UnityEngine;
using UnityEngine.UI;

public class UIContentManager : UnityUISingleton<UIContentManager>
{
    /// <summary>
    /// 任务按钮轨迹
    /// </summary>
    public Transform taskBtnTf;

    /// <summary>
    /// 消息是否有新未查看的
    /// </summary>
    public GameObject msgRedPointObj;

    /// <summary>
    /// 留言板
    /// </summary>
    public PointToPlayerDia sendToPlayerDia;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// 点击任务按钮
    /// </summary>
    public void OpenTask()
    {
        // Child 0 of taskBtnTf is shown while the task book is open, and CloseTask hides it again.
        taskBtnTf.GetChild(0).gameObject.SetActive(true);

        UnityUISingleton<OptionalBookManager>.Instance.Show();
    }

    public void CloseTask()
    {
        taskBtnTf.GetChild(0).gameObject.SetActive(false);
    }

    //==================================================================

    public void QuitGame()
    {
        SHPhotonGameManager.Instance.LeftGameRoom();
    }

    /// <summary>
    /// 设置留言状态
    /// </summary>
    /// <param name="isShow"></param>
    public void SetMsgRedPointState(bool isShow)
    {
        msgRedPointObj.SetActive(isShow);
    }

    /// <summary>
    /// 开启对玩家留言cd
    /// </summary>
    public void StartSendMsgCD()
    {
        Debug.Log("开始cd时长：" + msgRedPointObj.transform.parent);
        // Does nothing when no PointToPlayerDia is assigned.
        sendToPlayerDia?.StartCDTime();
    }
}
