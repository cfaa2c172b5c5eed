/*
 * Holds references to the game's top bar widgets; of these, only the title text and the pause
 * menu's visibility are set here.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTopBarCtrl : MonoBehaviour
{
    public Text titleText;
    public Text timerText;
    public Text goldText;
    public Slider progressSlider;
    public Button pauseButton;
    public Button continueButton;
    public Button quitButton;
    public GameObject pauseMenu;
    public GameObject trampleImage;
    public GameObject isTrampleImage;
    public GameObject praiseImage;
    public GameObject isPraiseImage;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetTitle(string pText)
    {
        titleText.text = pText;
    }

    /// <summary>
    /// Only toggles the menu object and does not change Time.timeScale.
    /// </summary>
    public void ShowPauseMenu(bool pShow)
    {
        pauseMenu.SetActive(pShow);
    }
}
