using UnityEngine;

public class PKGameRoomCtrl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    //房间的属性字段
    public static string ROOM_HOSTER_ACCOUNT_KEY = "ACCOUNT";
    public static string ROOM_HOSTER_USERNAME_KEY = "USERNAME";
    public static string ROOM_PLAYEIDS = "PLAYEIDS";
    public static string ROOM_STATUS = "ROOM_STATUS";
}
