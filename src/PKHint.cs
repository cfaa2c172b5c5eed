/*
 * A singleton confirm dialog. Awake registers the instance and hides it, and OnEnable moves it to
 * the front of its siblings each time it appears. SetHint finds the text and the two buttons by
 * child position, rebinds each button to hide the dialog and then run its callback, hides the
 * button whose callback is null, and shows the dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PKHint : MonoBehaviour
{
    private PKHint()
    {

    }
    private static PKHint _instance;
    /// <summary>
    /// Null until Awake has run on a PKHint in the scene. If several exist, the last one to wake is
    /// returned.
    /// </summary>
    public static PKHint Get
    {
        get
        {
            return _instance;
        }
    }

    private TextMeshProUGUI _hint = null;

    private Button btn_ok = null;
    private Button btn_cancel = null;

    private void Awake()
    {
        _instance = this;
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
         transform.SetAsLastSibling();
    }

    /// <summary>
    /// 设置提示文案
    /// </summary>
    /// <param name="hint">提示文案</param>
    /// <param name="ac_ok">按下按钮1的回调函数，为null则值显示按钮2</param>
    /// <param name="ac_cancel">按下按钮2的回调函数，为null则值显示按钮1</param>
    /// <param name="ac_nul">显示之后执行的回调函数</param>
    public void SetHint(string hint,System.Action Ac_ok,System.Action Ac_cancel , System.Action Ac_nul,float time = 0)
    {
        // Lookups depend on the hierarchy: text at child 0/0, ok button at 1/0, cancel button at
        // 1/1. Results are cached after the first call.
        if (_hint == null) 
        {
            _hint = transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
        }
        if (btn_ok == null)
        {
            btn_ok = transform.GetChild(1).GetChild(0).GetComponent<Button>();
        }
        if (btn_cancel == null)
        {
            btn_cancel = transform.GetChild(1).GetChild(1).GetComponent<Button>();
        }
        
        _hint.text = hint;

        if (Ac_ok != null) {
            // Old listeners are removed so that repeated calls replace the callback instead of
            // stacking several.
            btn_ok.onClick.RemoveAllListeners();
            btn_ok.onClick.AddListener(() =>
            {
                // The dialog is hidden before the callback runs, so a callback that calls SetHint
                // again leaves the dialog shown.
                gameObject.SetActive(false);
                Ac_ok();
            });
            btn_ok.gameObject.SetActive(true);
        }
        else {  btn_ok.gameObject.SetActive(false); }

        if (Ac_cancel != null)
        {
            btn_cancel.onClick.RemoveAllListeners();
            btn_cancel.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                Ac_cancel();
            });
            btn_cancel.gameObject.SetActive(true);
        }
        else {  btn_cancel.gameObject.SetActive(false); }

        gameObject.SetActive(true);

        // Runs after the dialog has been activated, and so after OnEnable has moved it to the
        // front.
        if (Ac_nul != null) { Ac_nul(); }
    }

    public void CloseBar()
    {
        gameObject.SetActive(false);
    }

    public void OnPKButtonCliekd() {
        UnityEngine.SceneManagement.SceneManager.LoadScene("PKHall");
    }
}
