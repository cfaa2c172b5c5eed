/*
 * Exposes InputField's protected UpdateLabel for other code to call.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanHideInputField : InputField
{
    public void MyUpdateLabel()
    {
        this.UpdateLabel();
    }
}
