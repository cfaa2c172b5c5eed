using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SHSystemMsgItem : MonoBehaviour
{
    public TextMeshProUGUI contentText;
    public Text timeText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Both texts are assigned directly, so the caller supplies the time already formatted.
    /// </summary>
    public void SetContent(string _content,string _time)
    {
        contentText.text = _content;
        timeText.text = _time;
    }
}
