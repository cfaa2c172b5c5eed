/*
 * An empty Unity component; it declares no fields, methods or behaviour.
 */
using Coffee.UIExtensions;
using static DelegateManager;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class BookItem : MonoBehaviour
    {
    }
}
