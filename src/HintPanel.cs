/*
 * Toggles the shared CoreEngine.isClose flag on click, swapping the sprite and tweening hintObj to
 * local Y 540 when closed or 612 when open over half a second. OnEnable applies the current state
 * almost instantly, in 0.02 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class HintPanel : MonoBehaviour
{
    public Text timeText;
    public Image image;
    public Sprite sprite;
    public Sprite onSprite;
    public Transform hintObj;
    public void onButtonClicked()
    {
        CoreEngine.isClose = !CoreEngine.isClose;
        Init(0.5f);
    }

    void OnEnable()
    {
        Init(0.02f);
    }

    public void Init(float pTime)
    {
        if (CoreEngine.isClose)
        {
            image.sprite = sprite;
            hintObj.DOLocalMoveY(540.0f, pTime);
        }
        else
        {
            image.sprite = onSprite;
            hintObj.DOLocalMoveY(612.0f, pTime);
        }
    }
}
