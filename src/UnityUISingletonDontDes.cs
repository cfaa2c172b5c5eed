/*
 * Base for singletons that persist across scenes. Instance looks for an existing T in the scene,
 * and if none is found it instantiates the prefab named after T from Resources/SingletonPrefabs
 * under the object named "Canvas" and adds T to it. Awake keeps the object across scene loads,
 * keeps the first instance and destroys later duplicates.
 */
using UnityEngine;
public class UnityUISingletonDontDes<T> : MonoBehaviour where T : Component{
    protected static T _instance;
    public static T Instance {
        get {
            //查看场景中是否存在所属的类的对象实例，不存在则创建一个
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    Debug.Log("获取： " + typeof(T).Name);

                    Transform canvas = GameObject.Find("Canvas").transform;
                    GameObject obj = Instantiate(Resources.Load<GameObject>("SingletonPrefabs/" + typeof(T).Name),canvas);



                    _instance = obj.AddComponent<T>();
                    obj.name = typeof(T).Name;
                }
            }

            return _instance;
        }
    }
    public virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (_instance == null)
        {
            _instance = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void InitData() { }
}
