/*
 * An empty MonoBehaviour whose only member is an explicit parameterless constructor.
 */
using UnityEngine;

namespace BeldeMex
{
    public class LevelCtrl : MonoBehaviour
    {
        public LevelCtrl()
        {
        }
    }
}
