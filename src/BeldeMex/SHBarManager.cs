/*
 * Shows one popup object at a time and hides it on the next left click. While the static InUI flag
 * is set, clicks do not close it. Opening a new object closes the current one first.
 */
using UnityEngine;

namespace BeldeMex
{
    public class SHBarManager : MonoBehaviour
    {
        /// <summary>
        /// 场景UI中有暂停界面时，点击打开暂停界面时不可以关闭，设置这个状态量即可
        /// </summary>
        public static bool InUI = false;
        private GameObject Obj;
        public void BarClose()
        {
            // InUI is reset to false only when an object was open.
            if (Obj != null)
            {
                Obj.SetActive(false);
                Obj = null;
                InUI = false;
            }
        }
        public void BarShow(GameObject _obj)
        {
            BarClose();
            Obj = _obj;
            Obj.SetActive(true);
        }

        // Update is called once per frame
        void Update()
        {
            // Closes the popup on the frame the left mouse button goes down, unless InUI is set.
            if (!InUI && Input.GetMouseButtonDown(0))
            {
                BarClose();
            }
        }
    }
}
