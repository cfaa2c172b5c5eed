/*
 * A holder for shared delegate signatures, one per argument kind plus a generic one, with no other
 * members.
 */
using UnityEngine;

public class DelegateManager : MonoBehaviour
{
    public delegate void SimpleDelegateInt(int value);
    public delegate void SimpleDelegateFloat(float value);
    public delegate void SimpleDelegateString(string value);
    public delegate void SimpleDelegateBool(bool value);
    public delegate void SimpleDelegate();
    public delegate void SimpleDelegateObject<T>(T t);
}
