/*
 * Shows a book-opening panel with either a first-time or an update child view, both found lazily
 * among possibly inactive children and filled from OptionalBookManager's course data. Start reads
 * the grade limit for the logged-in user into maxGradeID. Close hides both views, then refreshes
 * subject data and reopens the task view, while _Close only hides them.
 */
using BeldeMex;
using UnityEngine;
using UnityEngine.UI;


public class OpenBookManager : UnityUISingleton<OpenBookManager>
{
	private FirstOpenBook firstOpen;
	private FirstOpenBook FirstOpen
	{
		get 
		{
			if (firstOpen == null)
			{
				// Passing true includes inactive children, needed because Close leaves these views
				// inactive.
				firstOpen = GetComponentInChildren<FirstOpenBook>(true);
            } 
			return firstOpen;
        }
	}

	private UpdateOpenBook updateOpen;
	private UpdateOpenBook UpdateOpen
	{
		get
		{
			if (updateOpen == null)
			{
				updateOpen = GetComponentInChildren<UpdateOpenBook>(true);
			}
			return updateOpen;
		}
	}
    public GameObject loadingObj;
    //可开通功能最大年级
    public int maxGradeID;

    private void Start()
    {
        // maxGradeID is written through the out parameter, replacing any Inspector value.
        Data.IsLimitOpenBookGrade(Data.loginData.data.grade,out maxGradeID);
    }
    private void Update()
    {
    }

    public void OpenCourse()
    {
        StartCoroutine(WebTools.OpenCourse(Data.loginData.data.account, 3, 1, 45, 162, "0", (result, info) =>
        {
            if (result)
            {
                Debug.Log("开通失败：" + info);
            }
            else
            {
                Debug.Log("开通成功：" + info);
            }
        }));
    }

	public void FirstOpenBook()
	{
		Show();
		FirstOpen.gameObject.SetActive(true);
		if (OptionalBookManager.Instance.AllCourseData != null)
		{
            // The field is used directly here; the FirstOpen property access just above has
            // already filled it.
            firstOpen.Init(OptionalBookManager.Instance.AllCourseData.data);
        }
	}


	public void UpdateOpenBook(int subjectID)
	{
		Show();
		UpdateOpen.gameObject.SetActive(true);
		if(OptionalBookManager.Instance.AllCourseData != null)
		{
			updateOpen.Init(OptionalBookManager.Instance.AllCourseData.data);
			updateOpen.SetChangeSubject(subjectID);
		}
	}


    public override void Close()
    {
        base.Close();
        FirstOpen.gameObject.SetActive(false);
        UpdateOpen.gameObject.SetActive(false);
        OptionalBookManager.Instance.InitSubjectData();
        UIContentManager.Instance.OpenTask();
    }

    public void _Close()
    {
        base.Close();
        FirstOpen.gameObject.SetActive(false);
        UpdateOpen.gameObject.SetActive(false);
    }
}
