/*
 * Declares an empty MonoBehaviour component with no members.
 */
using TMPro;
using UnityEngine;

namespace BeldeMex
{
    public class VersionOtherCtrl : MonoBehaviour
    {
    }
}
