/*
 * Drives a row of answer buttons A to E (E optional) as a single choice. Clicking one highlights
 * its Select child, clears the previous one and enables okButton. SetOptionCount shows the first
 * count buttons and renames them, and GetSelfAnswer returns the chosen button's name as the
 * answer. StopDo and StartDo switch clicks off and on.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestionOptions : MonoBehaviour
{
    #region 字段

    /// <summary>
    /// Found once in Awake by the names A to E; option_E stays null when there is no E child, hence
    /// the null checks.
    /// </summary>
    Button option_A, option_B, option_C, option_D, option_E;

    Transform selectOption;//存储选中的属性对象
    public Button okButton;

    private bool isAbleDo;
    #endregion

    void Awake()
    {
        InitOptions();
        SetOptionEvent();
    }

    void Start()
    {

    }

    void Update()
    {
    }
    /// <summary>
    /// 设置选项
    /// </summary>
    /// <param name="count">选项个数</param>
    /// <param name="isNum">是数字还是ABCDE</param>
    public void SetOptionCount(int count, bool isNum = true)
    {
        // A count of 0 hides every button, and anything above 5 shows all of them.
        option_E?.gameObject.SetActive(count >= 5);
        option_D.gameObject.SetActive(count >= 4);
        option_C.gameObject.SetActive(count >= 3);
        option_B.gameObject.SetActive(count >= 2);
        option_A.gameObject.SetActive(count >= 1);
        // Renaming happens after InitOptions has already found the buttons by their original
        // names. The new name, "1" or "A" and so on, is what GetSelfAnswer returns.
        option_A.transform.name = isNum ? "1" : "A";
        option_B.transform.name = isNum ? "2" : "B";
        option_C.transform.name = isNum ? "3" : "C";
        option_D.transform.name = isNum ? "4" : "D";
        if (option_E)
            option_E.transform.name = isNum ? "5" : "E";
        // Clears any earlier selection and enables clicks again.
        Init();
    }

    void InitOptions()
    {
        option_A = transform.Find("A").GetComponent<Button>();
        option_B = transform.Find("B").GetComponent<Button>();
        option_C = transform.Find("C").GetComponent<Button>();
        option_D = transform.Find("D").GetComponent<Button>();
        option_E = transform.Find("E")?.GetComponent<Button>();
    }
    /// <summary>
    /// 选项绑定事件
    /// </summary>
    void SetOptionEvent()
    {
        option_A.onClick.AddListener(() =>
        {
            Select(option_A);
        });
        option_B.onClick.AddListener(() =>
        {
            Select(option_B);
        });
        option_C.onClick.AddListener(() =>
        {
            Select(option_C);
        });
        option_D.onClick.AddListener(() =>
        {
            Select(option_D);
        });
        option_E?.onClick.AddListener(() =>
        {
            Select(option_E);
        });
    }

    /// <summary>
    /// 选择
    /// </summary>
    /// <param name="option"></param>
    private void Select(Button option)
    {
        if (!isAbleDo)
            return;
        InitOption(selectOption);

        selectOption = option.transform;

        selectOption.Find("Select").gameObject.SetActive(true);

        okButton.interactable = true;
    }

    /// <summary>
    /// Accepts null, which is the state before any choice has been made.
    /// </summary>
    void InitOption(Transform option)
    {
        if (option != null)
            option.Find("Select").gameObject.SetActive(false);
    }

    public void Init()
    {
        InitOption(selectOption);

        selectOption = null;
        okButton.interactable = false;
        isAbleDo = true;
    }

    /// <summary>
    /// Returns null until a visible option has been picked since the last Init.
    /// </summary>
    public string GetSelfAnswer()
    {
        if (selectOption != null)
            return selectOption.name;
        else
            return null;
    }

    public void StopDo()
    {
        isAbleDo = false;
    }

    public void StartDo()
    {
        isAbleDo = true;
    }
}
