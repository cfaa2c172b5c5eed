/*
 * Medal panel: Show turns on the loading overlay while a fetch is pending, and GetData turns it
 * off without loading anything here.
 */
using UnityEngine;

public class MyMedal : MyBase
{
    protected override void GetData()
    {
        Debug.Log("获取勋章数据");

        base.GetData();

        UnityUISingleton<MyInfo>.Instance.CloseLoading();
    }

    public override void Show()
    {
        if (IsGetData)
        {
            UnityUISingleton<MyInfo>.Instance.ShowLoading();
        }
        base.Show();
    }

    public override void ClearData()
    {
        base.ClearData();

        Debug.Log("清空勋章数据");
    }
}
