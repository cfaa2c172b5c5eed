using TMPro;
using UnityEngine;

namespace BeldeMex
{
    /// <summary>
    /// Has no behaviour yet; the empty Unity callbacks do nothing.
    /// </summary>
    public class QuestionTypeCtrl : MonoBehaviour
    {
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
