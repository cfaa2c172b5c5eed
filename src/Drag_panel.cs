/*
 * Lets a UI panel be dragged inside its parent. The press records the pointer and panel positions
 * in parent space, and each drag sets the panel to its start position plus the pointer's offset,
 * then clamps it to a fixed box. isVertical freezes x and isHorizontal freezes y, in both movement
 * and clamping. Example: pressed at (100,50) with the panel at (0,0), a drag to (900,50) gives x
 * 800, which is clamped to 615.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Drag_panel : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private Vector3 minPosition = new Vector3(-615, -470, 0);
    [SerializeField]
    private Vector3 maxPosition = new Vector3(615, 470, 0);
    private Vector2 defaultPos;

    [SerializeField]
    private bool isHorizontal;//横方向不可移动
    [SerializeField]
    private bool isVertical;//竖方向不可移动

    private Vector2 originalLocalPointerPosition;
    private Vector3 originalPanelLocalPosition;
    private RectTransform panelRectTransform;
    private RectTransform parentRectTransform;
    bool tempBool;
    void Start()
    {
        // Saved as a Vector2, so ResetPos later restores z as 0.
        defaultPos = transform.localPosition;
        panelRectTransform = transform as RectTransform;
        parentRectTransform = panelRectTransform.parent as RectTransform;
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Re-read on every press so the parent is current even if the panel was placed under
        // another parent after Start.
        panelRectTransform = transform as RectTransform;
        parentRectTransform = panelRectTransform.parent as RectTransform;

        originalPanelLocalPosition = panelRectTransform.localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, data.position, data.pressEventCamera, out originalLocalPointerPosition);

        // Moves the panel to the end of its siblings so it draws above them while dragged.
        transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData data)
    {
        Vector2 localPointerPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            parentRectTransform, data.position, data.pressEventCamera, out localPointerPosition))
        {
            // The offset is measured from the press point, not from the last frame, so errors
            // don't accumulate over many drag events.
            Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;
            //判断方向
            //没限制方向
            if (!isVertical && !isHorizontal)
            {
                panelRectTransform.localPosition = originalPanelLocalPosition + offsetToOriginal;
            }
            //有限制方向
            else
            {
                // Starting from the current position lets the frozen axis keep its value.
                float _x = panelRectTransform.localPosition.x;
                float _y = panelRectTransform.localPosition.y;
                float _z = panelRectTransform.localPosition.z;
                if (!isVertical)
                {
                    _x = originalPanelLocalPosition.x + offsetToOriginal.x;
                }
                if (!isHorizontal)
                {
                    _y = originalPanelLocalPosition.y + offsetToOriginal.y;
                }

                panelRectTransform.localPosition = new Vector3(_x, _y, _z);
            }
        }
        // Runs even when the screen point couldn't be converted; in that case it only re-clamps
        // the current position.
        ClampToWindow(); //每当都判断当前的坐标有没有超越容器的坐标,有就更换为最大值
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    private void ClampToWindow()
    {
        Vector3 pos = panelRectTransform.localPosition;
        if (!isVertical)
        {
            pos.x = Mathf.Clamp(panelRectTransform.localPosition.x, minPosition.x, maxPosition.x);
        }
        if (!isHorizontal)
        {
            pos.y = Mathf.Clamp(panelRectTransform.localPosition.y, minPosition.y, maxPosition.y);
        }
        panelRectTransform.localPosition = pos;
    }

    public void ResetPos()
    {
        // Null until Start or a press has run, and until then the call does nothing.
        if (panelRectTransform != null) panelRectTransform.localPosition = defaultPos;
    }
}
