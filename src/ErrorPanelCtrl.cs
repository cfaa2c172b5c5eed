/*
 * Reveals the panel and appends each error on a new line without clearing earlier ones; the button
 * only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPanelCtrl : MonoBehaviour
{
    public Text errorText;

    public void ShowError(string pErrorMessage)
    {
        gameObject.SetActive(true);
        errorText.text += "\n" + pErrorMessage;
        Debug.Log(pErrorMessage);
    }

    public void onErrorButtonClicked()
    {
        gameObject.SetActive(false);
    }
}
