using UnityEngine;

/// <summary>
/// Makes the CanvasGroup on this object pulse, raising alpha to 1, lowering it below 0.05, then
/// rising again.
/// </summary>
public class SpriteFlash : MonoBehaviour
{
    private CanvasGroup moonCanvasGroup;
    public float flashSpeed = 0.8f;

    private bool isOn = true; // 是否增加
    private float maxAlpha = 1; //最大透明度
    private float minAlpha = 0.05f; // 最小透明度
    // Use this for initialization
    void Start()
    {
        moonCanvasGroup = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (moonCanvasGroup.alpha < maxAlpha && isOn)
        {
            // At 0.8 per second, one swing of about 0.95 alpha takes roughly 1.2 seconds.
            moonCanvasGroup.alpha += flashSpeed * Time.deltaTime;
        }
        else
        {
            isOn = false;
            moonCanvasGroup.alpha -= flashSpeed * Time.deltaTime;
            if (moonCanvasGroup.alpha < minAlpha)
                isOn = true;
        }
    }
}
