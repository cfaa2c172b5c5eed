/*
 * Static global state for the app: session flags, the current game and question settings, and
 * audio lookups, read and written from anywhere without an instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Director
{
    public static bool isUpdate = false;
    public static bool isExtend = false;
    public static bool isLogin = false;
    public static bool isTask = false;
    public static string gameName = "";
    public static GameType gameType;

    public static bool inMe;
    private static int gameindex;
    public static int gold;
    public static bool inGame, inExam, inPK, inGrammar;

    public static ElementData element;

    #region 课本短文展示题库
    public static GameType paragraphGameType;
    public static List<GameType> gameTypeList;
    private static readonly int questionWordTime = 3;
    private static readonly int questionParagraphTime = 60;
    private static readonly int questionDialogueTime = 30;
    private static int questionIdx;
    private static int questionsTotal;
    /// <summary>
    /// Read-only outside the class, so only Director itself can change questionsTotal.
    /// </summary>
    public static int QuestionsTotal { get => questionsTotal;  }
    #endregion

    public static List<AudioClip> parAudioList;
    public static Dictionary<string, AudioClip> wordAudioDic;
    public static Dictionary<string, List<AudioClip>> parAndDiaAudioDic;
    public static int paragraphIdx;
    public static float limitTime;

    //退出游戏初始化
    public static void QuitGame()
    {
        // timeScale is global and survives scene loads, so restoring 1 keeps a paused game from
        // leaving AppMain frozen.
        Time.timeScale = 1f;
        SceneManager.LoadScene("AppMain");
    }
}
