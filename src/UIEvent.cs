/*
 * A parameterless UnityEvent subclass, serializable so Unity can show and save it in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIEvent
{
    [System.Serializable]
    public class SimpleEvent : UnityEvent { }
}
