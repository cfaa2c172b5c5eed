/*
 * Plays the fly-out animation for a bought or used prop icon with DOTween. The icon flies to
 * BagPos or UserPos, which must be set beforehand, then shrinks to nothing, and the callback runs
 * at the end.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SHPropMove : MonoBehaviour
    {
        public static Transform BagPos;
        public static Transform UserPos;
       
        public void SetBuyMove(Sprite icon,Action action = null)
        {
            GetComponent<Image>().sprite = icon;
            gameObject.SetActive(true);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOMove(BagPos.position, 1f, false));
            sequence.Append(transform.DOScale(Vector3.zero, 1f));
            sequence.AppendCallback(() => { action?.Invoke(); });
        }

        public void SetUseMove(Sprite icon,Action action = null)
        {
            GetComponent<Image>().sprite = icon;
            gameObject.SetActive(true);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOMove(UserPos.position, 1f, false));
            // The use move adds a one-second shake (90 degrees, 10 vibrations) before a 0.5-second
            // shrink, so its callback runs after about 2.5 seconds, against 2 seconds for a
            // purchase.
            sequence.Append(transform.DOShakeRotation(1f, 90f, 10, 90f));
            sequence.Append(transform.DOScale(Vector3.zero, 0.5f));
            sequence.AppendCallback(() => { action?.Invoke(); });
        }
    }
}
