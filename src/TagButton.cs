/*
 * A Button that toggles a selection marker; Reset, called by the editor, assigns the first child
 * as that marker.
 */
using UnityEngine;
using UnityEngine.UI;
public class TagButton : Button
{
    [SerializeField]
    private bool isSelect = false;
    public GameObject select;
    public MyBase panel;

    protected void Reset()
    {
        select = transform.GetChild(0).gameObject;
    }

    public void SelectTag()
    {
        select.SetActive(true);

    }
    public void  CancleSelectTag()
    {
        select.SetActive(false);
    }


}
