/*
 * Shows the end-of-attack result panel. Show picks the victory or defeat view and plays the
 * matching clip. SetReward then reveals the reward block with the gold and gem counts, and
 * SetCloseBtnState controls whether the close button is available. Enter or keypad Enter closes
 * the panel, but only while it is shown and its close button is active. Closing hands over to
 * PlayerDiaMessageManager, which opens if it reports a pending new message.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackResultCtrl : UnityUISingleton<AttackResultCtrl>
{
    public AudioClip victoryClip;
    public AudioClip defeatClip;

    public GameObject victoryObj;
    public GameObject noRewardVictoryObj;
    public GameObject withRewardVictoryObj;

    public GameObject defeatObj;
    public Text goldText;
    public Text gemText;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            // Checking that the close button is active keeps the keyboard from closing the panel
            // after SetCloseBtnState has disabled closing.
            if (IsShow&&closeButton.gameObject.activeSelf)
            {
                Debug.Log("关闭结果页");
                Close();
            }
        }
    }

    public void Show(bool isVictory)
    {
        base.Show();
        AudioController.Instance.PlayByClip(isVictory ? victoryClip : defeatClip);
        victoryObj.SetActive(isVictory);
        defeatObj.SetActive(!isVictory);
        // The reward block starts hidden on every show and appears only if SetReward is called
        // afterwards, so Show must come before SetReward.
        withRewardVictoryObj.SetActive(false);
    }

    public void SetReward(int goldCount, int gemCount)
    {
        withRewardVictoryObj.SetActive(true);

        // Counts get a multiplication-sign prefix, so 25 gold shows as ×25.
        goldText.text = "×" + goldCount.ToString();
        gemText.text = "×" + gemCount.ToString();
    }

    public void SetCloseBtnState(bool isOpen)
    {
        Debug.Log("关闭按钮|" + (isOpen ? "打开" : "不打开"));
        closeButton.gameObject.SetActive(isOpen);
    }

    public void PlayFaile()
    {
        AudioController.Instance.PlayByClip(defeatClip);
    }

    public override void Close()
    {
        base.Close();

        if (PlayerDiaMessageManager.Instance.IsHasNewMessage())
        {
            PlayerDiaMessageManager.Instance.Show();
        }
    }
}
