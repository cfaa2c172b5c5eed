/*
 * Sets SHBarManager.InUI while the pointer is over this UI bar and clears it when the pointer
 * leaves. It also hides the optional mask object each time the bar is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SHBars : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject maskObj;
        private void OnEnable()
        {
            if (maskObj)
            {
                maskObj.SetActive(false);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SHBarManager.InUI = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SHBarManager.InUI = false;
        }
    }
}
