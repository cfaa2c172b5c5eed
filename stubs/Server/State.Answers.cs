// Stand-in for the records server's answer log: every answer a user gave, in a word drill or to a
// question. The quiz calls append to it; the learning report, the calendar and the wrong-word and
// wrong-question books (Records.cs) are computed from it.
namespace ProgramServer;

/// <summary>One answer: a word of a word drill (Word set) or a question (TitleId set).</summary>
public sealed class Answer
{
    public string Account;
    /// <summary>When it was answered, unix seconds.</summary>
    public long Time;
    /// <summary>Constants.Subject: 1 语文, 2 数学, 3 英语.</summary>
    public int Subject = 3;
    /// <summary>The course tree's ids and names of the book's edition, grade and unit (0: none).</summary>
    public int Edition, Grade, Unit;
    public string EditionName = "", GradeName = "", UnitName = "";
    /// <summary>The word (word drills); null for a question.</summary>
    public string Word;
    /// <summary>The question's id, text and knowledge point (questions); 0/"" for a word.</summary>
    public int TitleId;
    public string Title = "";
    public int Knowledge;
    public string KnowledgeName = "";
    /// <summary>The question's difficulty (the one-day statistics group by it).</summary>
    public int Difficulty;
    /// <summary>What the user answered.</summary>
    public string Given = "";
    public bool Right;
    public int Score;
    /// <summary>Seconds spent on it.</summary>
    public int SpendTime;
}

public sealed partial class State
{
    /// <summary>The answer log, oldest first; append under lock(State).</summary>
    public readonly List<Answer> Answers = new();
}
