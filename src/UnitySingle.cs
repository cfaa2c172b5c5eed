/*
 * Exposes the T component on the last object that ran Awake through a static Instance.
 */
using UnityEngine;

public class UnitySingle<T> :MonoBehaviour
{
    static T instance;
    public static T Instance {
        get {
            return instance;
        }
    }


    protected virtual void Awake(){
        instance = GetComponent<T>();
    }
}
