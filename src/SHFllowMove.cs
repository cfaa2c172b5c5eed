/*
 * Shows an image with the sprite passed to SetData and moves it to the mouse position on every
 * FixedUpdate.
 */
using UnityEngine;

public class SHFllowMove : MonoBehaviour
{
    public void SetData(Sprite sprite)
    {
        GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        Show();
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        transform.position = Input.mousePosition;
    }
}
