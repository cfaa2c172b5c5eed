using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Create-room panel of the PK hall: room name, player count and the book the questions come
/// from. Its create button calls PKGameHallCtrl.CreateRoom, which reads the name and count here
/// and the book through PKManager.
/// </summary>
public class PKGameCreatRoomCtrl : MonoBehaviour
{
    public InputField roomNameInput;
    /// <summary>Options are player counts ("2", "4", ...).</summary>
    public Dropdown playerNumDropdown;
    /// <summary>Options are the books of the book bundle's catalogue, "courseId_version_grade".</summary>
    public Dropdown bookDropdown;

    private void OnEnable()
    {
        if (bookDropdown.options.Count == 0)
        {
            List<string> books = new List<string>();
            CourseData catalogue = JsonUtility.FromJson<CourseData>(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("CourseData.json").ToString());
            foreach (var course in catalogue.courses)
                foreach (var book in course.books)
                    foreach (int grade in book.grades)
                        books.Add(course.courseid + "_" + book.version + "_" + grade);
            bookDropdown.AddOptions(books);
            bookDropdown.onValueChanged.AddListener(OnBookChanged);
        }
        if (bookDropdown.options.Count > 0)
            OnBookChanged(bookDropdown.value);
    }

    void OnBookChanged(int index)
    {
        PKManager.Instance.books = new List<string> { bookDropdown.options[index].text };
    }

    /// <summary>The typed name, or the user's name when the field is blank.</summary>
    public string GetRoomName()
    {
        string name = roomNameInput.text.Trim();
        return name.Length > 0 ? name : Data.loginData.data.username;
    }

    public int GetPlayerNum()
    {
        return int.Parse(playerNumDropdown.options[playerNumDropdown.value].text);
    }
}
