/*
 * A game-list toggle entry that shows its name in the second child's Text and colours it. Hovering
 * turns the name yellow and leaving turns it white, but only while the toggle is off, so a
 * selected entry stays yellow. SetData stores the name and adds a value-changed listener that
 * colours the label and, on selection, calls the supplied action with the name and game id.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PKSelectBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    string name_str;
    Text name_obj;
    Toggle _Toggle;

    /// <summary>
    /// Components are looked up on first use here, in OnPointerExit and in SetData, so whichever
    /// runs first caches them.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (name_obj == null)
        {
            name_obj = transform.GetChild(1).GetComponent<Text>();
        }
        if (_Toggle == null)
        {
            _Toggle = GetComponent<Toggle>();
        }
        if (!_Toggle.isOn)
        {
            name_obj.color = Color.yellow;
        }
        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (name_obj == null)
        {
            name_obj = transform.GetChild(1).GetComponent<Text>();
        }
        if (_Toggle == null)
        {
            _Toggle = GetComponent<Toggle>();
        }
        if (!_Toggle.isOn)
        {
            name_obj.color = Color.white;
        }
    }

    public void SetData(string name, string gameID, Action<string,string> action = null)
    {
        if (_Toggle == null)
        {
            _Toggle = GetComponent<Toggle>();
        }

        if (name_obj == null)
        {
            name_obj = transform.GetChild(1).GetComponent<Text>();
        }

        // A null name is shown and reported as an empty string.
        if (name == null) name = "";
        name_str = name;
        name_obj.text = name;

        // The listener reads the name_str field when it fires, while gameID is captured from this
        // call; AddListener appends, so listeners added by earlier calls on this toggle stay
        // registered.
        _Toggle.onValueChanged.AddListener((bool _ison) =>
        {
            if (_ison)
            {
                name_obj.color = Color.yellow;
                action?.Invoke(name_str, gameID);
            }
            else
            {
                name_obj.color = Color.white;
            }
        });
        
    }
}
