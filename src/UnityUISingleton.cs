/*
 * Base for UI panels with a static Instance set in Awake. A panel is shown and hidden by setting
 * the alpha, interactable and blocksRaycasts of its required CanvasGroup, while its GameObject
 * stays active. Init binds closeButton to Close, and Show and Close raise showEvent and closeEvent
 * after they update IsShow.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class UnityUISingleton<T> : MonoBehaviour {
    static T instance;
    public static T Instance {
        get {
            return instance;
        }
    }
    public UIEvent.SimpleEvent showEvent;
    public UIEvent.SimpleEvent closeEvent;

    bool isShow = false;
    public bool IsShow {
        get {
            return isShow;
        }
        set {
            isShow = value;
        }
    }

    protected CanvasGroup canvasGroup;
    public Button closeButton;
    protected virtual void Awake(){
        instance = GetComponent<T>();
        Init();
    }

    protected virtual void Init(){
        canvasGroup = GetComponent<CanvasGroup>();

        if (closeButton != null)
        {
            // Clearing the listeners first keeps Close bound only once even if Init runs again.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(Close);
        }
    }



    public virtual void Show(){
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        isShow = true;
        if (showEvent != null)
        {
            showEvent.Invoke();
        }
        
    }

    public virtual void Close(){
        IsShow = false;
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        if (closeEvent != null)
        {
            closeEvent.Invoke();
        }
        
    }
}
