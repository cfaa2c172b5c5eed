using UnityEngine;

/// <summary>
/// This holds a single flag saying whether a main task exists.
/// </summary>
public class MainTaskManager : UnitySingle<MainTaskManager>
{
    bool isHas;
    public bool IsHas
    {
        get
        {
            return isHas;
        }

        set
        {
            isHas = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
