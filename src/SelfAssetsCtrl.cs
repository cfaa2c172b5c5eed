/*
 * Shows the player's energy as an animated fill bar with "current/total" text and the gem count as
 * a filled or empty icon with a number. UpdateEnergy stores the total and hands fill ratio, start
 * and target to DoAniEnergy, which tweens bar and text together. UseEnergy asks the server to
 * spend energy, refreshes the display on success, and for two failure codes either shows a tip or
 * reports back.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自己主页的基础资产
/// </summary>
public class SelfAssetsCtrl : MonoBehaviour 
{
    //能量值的Text
    public Text energyText;

    //能量值的Image
    public Image energyImage;

    //宝石的Iamge
    public Image gemImage;

    //宝石的Text
    public Text gemText;

    //总共的能量值
    private int allEnergy = 0;

    //当前显示的能量值
    private int presentEnergy = 0;

    //宝石值
    private int gemCount = 0;

    void Awake()
    {
        energyImage.fillAmount = 1;
        gemImage.fillAmount = 0;
    }

    /// <summary>
    /// 更新能量
    /// </summary>
    public void UpdateEnergy(int all,int energy)
    {
        allEnergy = all;
        // With all = 100 and energy = 40 the bar heads to 0.4 and the text counts from the last
        // shown value up or down to 40, reading "n/100".
        DoAniEnergy((float)energy/(float)allEnergy,presentEnergy,energy);
    }

    /// <summary>
    /// 更新能量
    /// </summary>
    /// <param name="energy"></param>
    public void UpdateEnergy(int energy)
    {
        // Reuses the stored total, so the two-argument overload must have run first.
        DoAniEnergy((float)energy/(float)allEnergy,presentEnergy,energy);
    }

    private void DoAniEnergy(float value,int _pressent,int tar)
    {
        Sequence s = DOTween.Sequence();
        // Tweening the fill to its own value acts as a two-second pause before the visible change.
        s.Append(energyImage.DOFillAmount(energyImage.fillAmount,2));
        s.Append(energyImage.DOFillAmount(value,0.6f));
        s.Join(DOTween.To(() => _pressent, _value =>
        {
            energyText.text = _value + "/" + allEnergy;
        }, tar, 0.5f));
        s.AppendCallback(() => 
        {
            // Set only when the sequence ends, so a call made mid-animation starts counting from
            // the previous target.
            presentEnergy = tar;
        });
    }

    /// <summary>
    /// 使用能量
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="userSuccess"></param>
    public void UseEnergy(int bid , Action<bool, int, bool> userSuccess)
    {
        // A failure code other than -2 or -31 gets no callback, and -2 only shows the tip without
        // invoking userSuccess.
        StartCoroutine(WebTools.UseEnergy(bid,(result,info,code,_all,_present,isNovice)=>
        {
            Debug.Log(info);
            if (result)
            {
                UpdateEnergy(_all, _present);
                userSuccess?.Invoke(true,1,isNovice);
            }
            else
            {
                //能量不足
                if(code == -2)
                {
                    UnityUISingleton<SHTipManager>.Instance.Show();
                    UnityUISingleton<SHTipManager>.Instance.SetTipContent("提示", "能量值已经耗尽，休息一下，明天再来答题吧");
                    UnityUISingleton<SHTipManager>.Instance.SetTipButtons(false, null, true, () =>
                    {
                        UnityUISingleton<SHTipManager>.Instance.Close();
                    });
                }
                //今日开启答题次数用完
                else if (code == -31)
                {
                    userSuccess?.Invoke(false, code, false);
                }
            }
        }));
    }

    /// <summary>
    /// 设置宝石数量
    /// </summary>
    public void SetGemCount(int value)
    {
        gemCount = value;
        // Any positive count shows a full icon and zero an empty one.
        gemImage.fillAmount = Mathf.Min(gemCount, 1);
        gemText.text = gemCount.ToString();
    }

    /// <summary>
    /// 获取宝石数量
    /// </summary>
    public int GetGemCount()
    {
        return gemCount;
    }
}
