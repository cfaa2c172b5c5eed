/*
 * Applies a typed number as the Android move speed when OK is clicked; text that float.Parse
 * rejects leaves the speed unchanged.
 */
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AndroidTest : MonoBehaviour
{
    public TMP_InputField inputField;

    public void onOkButtonClicked()
    {
        if (inputField)
        {
            try
            {
                SHPlayerManager.Get.MoveSpeed_Android = float.Parse(inputField.text);
            }
            catch (System.Exception)
            {

            }
        }
    }
}
