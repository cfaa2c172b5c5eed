using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The PK choice that outlives the scenes: which game is picked and which books and content
/// kinds its questions come from.
/// </summary>
public class PKManager : Singleton<PKManager>
{
    /// <summary>"PK Car", "Trade War", "Missile Defense" or "BeldeMex".</summary>
    public string currentGameType = "";
    /// <summary>Chosen books, each named "courseId_version_grade" as in the books bundle.</summary>
    public List<string> books = new List<string>();
    public bool IsHave_Word = true;
    public bool IsHave_Paragraph;
    public bool IsHave_Dialogue;

    /// <summary>The chosen books' word data, read from the books bundle.</summary>
    public List<BookWordData> GetBookWordDatas()
    {
        return books.Select(name =>
        {
            // Version and grade are the last two parts; the course id keeps any other '_'.
            string[] parts = name.Split('_');
            int n = parts.Length;
            return Data.PK_LoadBookData(string.Join("_", parts, 0, n - 2), parts[n - 2], int.Parse(parts[n - 1]));
        }).ToList();
    }

    /// <summary>The chosen books' names joined by '|' (a room property).</summary>
    public string GetBookNames() => string.Join("|", books);
}
