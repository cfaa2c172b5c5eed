/*
 * An empty Unity component with no fields or methods of its own.
 */
using UnityEngine;

namespace BeldeMex
{
    public class BookCtrl : MonoBehaviour
    {
    }
}
