/*
 * Per-element pointer handler: each pointer event first calls an optional external callback set
 * through SetEvent, then a built-in DOTween animation. A click moves or scales the element to its
 * target. A later click or a pointer exit returns it to the defaults saved in Awake, and press and
 * release give a scale pulse. isShow records that the shown state was reached, and isReset blocks
 * showing while a reset tween runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class MyUIEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    DelegateManager.SimpleDelegate clickEvent;
    DelegateManager.SimpleDelegate downEvent;
    DelegateManager.SimpleDelegate upEvent;
    DelegateManager.SimpleDelegate enterEvent;
    DelegateManager.SimpleDelegate exitEvent;

    [SerializeField] GameObject maskImage;//遮罩
    [SerializeField] bool isDownEvent;
    [SerializeField] bool isResetWhenClick;
    [SerializeField] bool moveX;//横向移动
    [SerializeField] bool moveY;//纵向移动
    [SerializeField] Vector2 targetPosition;
    [SerializeField] bool changeScale;//是否改变大小
    [SerializeField] bool isResetWhenExit = true;
    [SerializeField] Vector2 targetScale;//目标大小

    Vector2 defaultPosition;//默认位置
    Vector2 defaultScale;//默认大小
    bool isShow;
    bool isReset;

    private void Awake()
    {
        //保存初始配置数据
        defaultPosition = GetComponent<RectTransform>().anchoredPosition;
        defaultScale = GetComponent<RectTransform>().localScale;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        clickEvent?.Invoke();
        ClickEvent();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        downEvent?.Invoke();
        DownEvent();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        enterEvent?.Invoke();
        EnterEvent();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        exitEvent?.Invoke();
        ExitEvent();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        upEvent?.Invoke();
        UpEvent();
    }

    public void SetEvent(UIEventType _type, DelegateManager.SimpleDelegate _event)
    {
        // Replaces any earlier callback of that type rather than adding to it; null clears it, and
        // unlisted types are ignored.
        switch (_type)
        {
            case UIEventType.PointerEnter: enterEvent = _event; break;
            case UIEventType.PointerClick: clickEvent = _event; break;
            case UIEventType.PointerUp: upEvent = _event; break;
            case UIEventType.PointerExit: exitEvent = _event; break;
            case UIEventType.PointerDown: downEvent = _event; break;
        }
    }

    void ClickEvent()
    {
        // The first click shows the element; a click while shown resets it only when
        // isResetWhenClick is set and otherwise does nothing.
        if (isShow)
        {
            if (isResetWhenClick) ResetUI();
        }
        else
        {
            ShowUI();
        }
    }

    void EnterEvent()
    {

    }

    void ShowUI()
    {
        // isReset stays true for the 0.2s of the reset tween, so a click in that window is
        // dropped.
        if (isReset) return;
        //横向移动
        if (moveX)
        {

            DG.Tweening.Sequence animator = DG.Tweening.DOTween.Sequence();
            // Moves only x, so a y move running at the same time keeps its own axis.
            animator.Append(GetComponent<RectTransform>().DOAnchorPosX(targetPosition.x, 0.2f));
            // Only this callback sets isShow and the mask, so with moveX off every click calls
            // ShowUI again.
            animator.AppendCallback(() =>
            {
                isShow = true;
                if (maskImage != null) maskImage.SetActive(true);
            });
        }
        //纵向移动
        if (moveY)
        {
            DG.Tweening.Sequence animator = DG.Tweening.DOTween.Sequence();
            animator.Append(GetComponent<RectTransform>().DOAnchorPosY(targetPosition.y, 0.2f));
        }
        //修改大小
        if (changeScale)
        {
            DG.Tweening.Sequence animator = DG.Tweening.DOTween.Sequence();
            animator.Append(GetComponent<RectTransform>().DOScale(targetScale, 0.2f));
        }
    }

    void ExitEvent()
    {
        if (!isResetWhenExit) return;
        ResetUI();
    }

    public void ResetUI()
    {
        // Set before the tweens start so ShowUI refuses to start a show until the callback below
        // clears it.
        isReset = true;
        DG.Tweening.Sequence animator = DG.Tweening.DOTween.Sequence();
        // DOAnchorPos moves both axes back, undoing an x or y move in one tween.
        animator.Append(GetComponent<RectTransform>().DOAnchorPos(defaultPosition, 0.2f));
        animator.AppendCallback(() =>
        {
            isShow = false; isReset = false;
            if (maskImage != null) maskImage.SetActive(false);
        });
        if (changeScale)
        {
            DG.Tweening.Sequence scaleAnimator = DG.Tweening.DOTween.Sequence();
            scaleAnimator.Append(GetComponent<RectTransform>().DOScale(defaultScale, 0.2f));
        }
    }

    void DownEvent()
    {
        if (!isDownEvent) return;
        DG.Tweening.Sequence animator = DG.Tweening.DOTween.Sequence();
        // A press enlarges the element to 1.1 times unit scale regardless of defaultScale; release
        // returns it to defaultScale.
        animator.Append(GetComponent<RectTransform>().DOScale(1.1f * Vector2.one, 0.2f));
    }

    void UpEvent()
    {
        if (!isDownEvent) return;
        DG.Tweening.Sequence animator = DG.Tweening.DOTween.Sequence();
        animator.Append(GetComponent<RectTransform>().DOScale(defaultScale, 0.2f));
    }
}
