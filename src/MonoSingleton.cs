using UnityEngine;

namespace DevelopEngine
{
    /// <summary>
    /// MonoBehaviour singleton: Instance finds the scene's T, or else makes one on a new object.
    /// The object is kept across scene loads.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}
