/*
 * Collects incoming player messages into a scrolling list and decides whether to pop the panel up.
 * Each message plays a sound and adds a timestamped row copied from the hidden template. The panel
 * opens unless the question panel or the system-message panel is showing; in that case a pending
 * flag is set instead. Close clears that flag, and AttackResultCtrl checks it. IsCDTime is a
 * shared cooldown flag that PointToPlayerDia sets and clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDiaMessageManager : UnityUISingleton<PlayerDiaMessageManager>
{
    public GameObject noContentObj;
    public Transform messagePrefab;

    public AudioClip clip;

    public ScrollRect scrollRect;

    /// <summary>
    /// Cooldown length in seconds, used as the duration of PointToPlayerDia's fill animation.
    /// </summary>
    public float cdTime=60;

    [SerializeField]
    bool isHasNewMessage;

    bool isInCDTime;
    public bool IsCDTime
    {
        get
        {
            return isInCDTime;
        }

        set
        {
            isInCDTime = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        messagePrefab.gameObject.SetActive(false);
    }

    public void ReceivedMessage(string account, string message)
    {
        AudioController.Instance.PlayByClip(clip);
        Debug.Log(message + "     " + System.DateTime.Now.ToShortTimeString());

        Transform obj = Instantiate(messagePrefab, messagePrefab.parent);
        obj.gameObject.SetActive(true);
        // Child 1 of each row holds the message text and child 2 the time, so the template must
        // keep this child order.
        obj.GetChild(1).GetComponentInChildren<Text>().text = message;
        obj.GetChild(2).GetComponentInChildren<Text>().text = System.DateTime.Now.ToShortTimeString();

        transform.GetChild(0).gameObject.SetActive(true);

        // If the panel is already shown, only the new row is added; the pending flag is set only
        // when the panel is hidden and another panel blocks it.
        if (!IsShow)
        {
            if (!QuestionManager.Instance.IsShow && !BeldeMex.SHSystemMessage.Instance.IsShow)
            {
                Show();
            }
            else
            {
                isHasNewMessage = true;
            }
        }
        scrollRect.verticalScrollbar.value = 0;
        // The no-content placeholder is hidden once any message has arrived.
        noContentObj.SetActive(false);
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Close()
    {
        base.Close();

        isHasNewMessage = false;
    }

    public bool IsHasNewMessage()
    {
        return isHasNewMessage;
    }
}
