using UnityEngine;

namespace BeldeMex
{
    /// <summary>
    /// 课本的进度管理
    /// </summary>
    public class LevelOtherCtrl : MonoBehaviour
    {
        /// <summary>
        /// Awake, Start and Update are empty, so this component does nothing at runtime.
        /// </summary>
        void Awake()
        {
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
}
