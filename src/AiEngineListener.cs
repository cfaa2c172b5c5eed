/*
 * Receives every evaluation callback the engine raises through IEvalResultListener and sends each
 * one, whatever its kind, through PrintResult. PrintResult first passes the result text to the
 * static Aiengine1._CallBack, then logs the token IDs, text and recording path. The callback runs
 * before the try block, so an exception thrown by a subscriber is not caught here and the logging
 * is skipped.
 */
using System;
using ChivoxAIEngine;
using UnityEngine;

public class AiEngineListener : IEvalResultListener
{
    private static void PrintResult(string tokenID, EvalResult result)
    {
        Aiengine1._CallBack?.Invoke(result.Text);
        try
        {
            Debug.Log("On Result");
            Debug.Log("tokenID: " + tokenID);
            // Logs result.TokenID under the same "tokenID" label as the argument on the line
            // above.
            Debug.Log("tokenID: " + result.TokenID);
            Debug.Log("result: " + result.Text);
            Debug.Log("path: " + result.RecFilePath);
        }
        catch (Exception _e)
        {
            Debug.LogWarning("PrintResult caught an exception");
            Debug.LogWarning(_e.Message);
            Debug.LogWarning(_e.StackTrace);
        }
    }

    public void OnBinResult(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }

    public void OnError(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }

    public void OnEvalResult(string tokenID, EvalResult result)
    {
        //此处是最后评测后返回的结果
        Debug.Log("驰声回调;Time：" + DateTime.Now);
        PrintResult(tokenID, result);
    }

    public void OnOther(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }

    public void OnSoundIntensity(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }

    public void OnVad(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }
}
