/*
 * Switches the app between panels by tracking the current and previous AppPage and toggling the
 * matching GameObjects. ChangePage hides the current panel and shows the new one, while OpenPage
 * shows the new one without hiding the old. Each ChangePageInternal case also sets backButton, so
 * the last call decides whether it is visible. Get finds the scene instance lazily.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PageManager : MonoBehaviour
{
    public GameObject loginPanel;//登录页面
    public GameObject mainPanel;//主页面
    public GameObject backButton;//返回按钮
    public GameObject unitPanel;//单元页面
    public GameObject gradeBooksPanel;//年级课本页面
    public GameObject booksPanel;//课本页面
    public GameObject loadingPanel;//加载页面
    public GameObject mePanel;//个人中心页面
    public GameObject coursePanel;//课程页面
    public GameObject witRead;//智能阅读页面
    public GameObject downloadPanel;//下载页面
    public GameObject downloadImage;
    public GameObject loadBookPanel;
    public GameObject settingPanel;
    public Text TitleText;
    public GameObject HeadportraitPanel;
    public GameObject cyclopediaPanel;
    public GameObject taskPanel;
    public GameObject grammarPanel;
    public Constants.AppPage _currentPage;

    private Constants.AppPage previousPage;
    /// <summary>
    /// Plain accessor over _currentPage; assigning it toggles no panel.
    /// </summary>
    public Constants.AppPage CurrentPage{
        get { return _currentPage; }
        set { _currentPage = value; }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public static PageManager Get
    {
        get
        {
            // Cached after the first lookup; if no PageManager exists in the scene,
            // FindObjectOfType returns null and Get stays null.
            if (instance == null)
            {
                instance = FindObjectOfType<PageManager>();
            }
            return PageManager.instance;
        }
    }
    public Constants.AppPage PreviousPage
    {
        get { return previousPage; }
        set { previousPage = value; }
    }

    private static PageManager instance;

    public void onClassButtonClicked()
    {
    }
    public void onBackButtonClicked()
    {
        // Books, GradeBook, Course and Task always return to MainMenu; any other page goes to
        // PreviousPage. Because ChangePage overwrites PreviousPage, pressing back from Me, opened
        // from Unit, goes to Unit, and pressing again goes back to Me.
        var nextPage = PreviousPage;
        switch (_currentPage)
        {
            case Constants.AppPage.Books:
                nextPage = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.GradeBook:
                nextPage = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Course:
                nextPage = Constants.AppPage.MainMenu;
                break;
            case Constants.AppPage.Task:
                nextPage = Constants.AppPage.MainMenu;
                break;
        }
        ChangePage(nextPage);
        // loadBookPanel has no case in ChangePageInternal, so it is closed here directly.
        if (loadBookPanel.active) loadBookPanel.SetActive(false);
    }

    /// <summary>
    /// 以弹窗形式显示一个页面
    /// </summary>
    public void OpenPage(Constants.AppPage appPage)
    {
        // The earlier panel stays active underneath; a later ChangePage hides only the page
        // recorded as current.
        PreviousPage = _currentPage;
        ChangePageInternal(appPage, true);
        _currentPage = appPage;
    }

    public void ChangePage(Constants.AppPage appPage)
    {
        PreviousPage = _currentPage;
        // The old panel is hidden before the new one is shown, so backButton ends up set by the
        // new page's case.
        ChangePageInternal(_currentPage, false);
        ChangePageInternal(appPage, true);
        _currentPage = appPage;
    }

    //切换界面
    public void ChangePageInternal(Constants.AppPage appPage, bool isActive)
    {
        // An AppPage with no case here toggles nothing, backButton included.
        switch (appPage)
        {
            case Constants.AppPage.Login:
                loginPanel.SetActive(isActive);
                // backButton is set regardless of isActive, so hiding a page also sets it; in
                // ChangePage, the call that follows overrides it.
                backButton.SetActive(false);
                break;
            case Constants.AppPage.Loading:
                loadingPanel.SetActive(isActive);
                backButton.SetActive(false);
                break;
            case Constants.AppPage.MainMenu:
                mainPanel.SetActive(isActive);
                backButton.SetActive(false);
                break;
            case Constants.AppPage.Unit:
                unitPanel.SetActive(isActive);
                backButton.SetActive(true);
                break;
            case Constants.AppPage.Books:
                booksPanel.SetActive(isActive);
                backButton.SetActive(true);
                break;
            case Constants.AppPage.GradeBook:
                gradeBooksPanel.SetActive(isActive);
                backButton.SetActive(true);
                break;
            case Constants.AppPage.Me:
                mePanel.SetActive(isActive);
                backButton.SetActive(true);
                break;
            case Constants.AppPage.Course:
                coursePanel.SetActive(isActive);
                backButton.SetActive(true);
                break;
            case Constants.AppPage.WitRead:
                witRead.SetActive(isActive);
                backButton.SetActive(true);
                break;
            case Constants.AppPage.Task:
                taskPanel.SetActive(isActive);
                backButton.SetActive(false);
                break;
        }
    }
}
