using DevelopEngine;
using UnityEngine;

public class SQLTest : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // Logs the sentences column of every row this query returns from MasterParagraphList, once
        // at startup.
        var tRead = MonoSingleton<OperatingDB>.Instance.db.SelectContain("MasterParagraphList","sentences","window");
        while (tRead.Read())
        {
            Debug.Log(tRead.GetString(tRead.GetOrdinal("sentences")));
        }
        tRead.Close();


    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
