using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Readies the SingSound engine before PKMain: GetKey puts the app key and secret into SSoundEngine
/// (the code names no server that hands them out, so they are kept here as placeholders, the way
/// Aiengine1 keeps the Chivox keys and Constants the signing secrets); GetWarrantId then asks the
/// vendor for a warrant with them (WebTools.GetWarrantId → Chivox.warrantId). Both always call
/// done, so a failure does not stop the loading.
/// </summary>
public class SingsoundEngineManager : Singleton<SingsoundEngineManager>
{
    const string AppKey = "YOUR_SSOUND_APP_KEY";
    const string SecretKey = "YOUR_SSOUND_SECRET_KEY";

    public IEnumerator GetKey(Action done)
    {
        SSoundEngine.appKey = AppKey;
        SSoundEngine.secretKey = SecretKey;
        done?.Invoke();
        yield break;
    }

    public IEnumerator GetWarrantId(Action done)
    {
        yield return WebTools.GetWarrantId();
        done?.Invoke();
    }
}
