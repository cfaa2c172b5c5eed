/*
 * Drives the PK main screen: Awake shows the GlobalSet singleton, OnEnable copies Data.loginData
 * into data and sets the head display from WebTools.UserPortrait and the username, and every frame
 * calls PKUpdate.IsStick. Get caches the instance FindObjectOfType finds, searching again while
 * the cache is null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PKMainManager : MonoBehaviour
{
    public RankBar Rank_Bar;
    public HeadRoot Head_Main;
    public Text Glod_text;

    public LoginData data;
    private static PKMainManager _instance;
    public static PKMainManager Get
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PKMainManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        UnityUISingletonDontDes<GlobalSet>.Instance.Show();
    }

    void OnEnable()
    {
        Debug.Log(Application.streamingAssetsPath);
        data = Data.loginData;
        HeadUpdate();
    }

    void Update()
    {
        PKUpdate.IsStick();
    }

    public void HeadUpdate()
    {
        Head_Main.SetHead(WebTools.UserPortrait, Data.loginData.data.username);
    }

    public void GlodUpdate()
    {
        Glod_text.text = Data.mastery.gold.ToString();
    }
}
