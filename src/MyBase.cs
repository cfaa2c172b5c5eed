/*
 * Base panel: Show activates the object and calls GetData while IsGetData is set. ClearData sets
 * IsGetData again unless IsLoopGetData is on. Only subclasses ever turn IsGetData off.
 */
using UnityEngine;

public class MyBase : MonoBehaviour, IMyBase
{
    [SerializeField]
    private bool IsLoopGetData;

    /// <summary>
    /// Starts true, so the first Show always fetches.
    /// </summary>
    protected bool IsGetData = true;

    public UIEvent.SimpleEvent noDataEvent;
    public UIEvent.SimpleEvent hasDataEvent;

    protected virtual void GetData() { }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        if (IsGetData)
        {
            Debug.Log("Show " + transform.name);
            GetData();
        }
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    public virtual void ClearData()
    {
        if (IsLoopGetData)
        {
            return;
        }

        IsGetData = true;
    }

    public virtual void RefreshData<T>(params T[] values) { }
}
