/*
 * Each time it is enabled, it clicks the first button in BtnList to select it. It then hides every
 * button when Constants.isToB is false; otherwise it hides the name change bar.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PKRadioBtn : MonoBehaviour
{
    public List<Button> BtnList;
    public GameObject nameChangeBar;

    private void OnEnable()
    {
        BtnList[0].onClick.Invoke();

        if (!Constants.isToB)
        {
            foreach (var item in BtnList)
            {
                item.gameObject.SetActive(false);
            }
        }
        else
        {
            nameChangeBar?.SetActive(false);
        }
    }

}
