/*
 * Shows the local player's portrait, energy, gems and buffs, forwarding asset calls to a
 * SelfAssetsCtrl and buff calls to a SelfBuffsCtrl taken from the same GameObject in Awake.
 * GetEnergy fetches the player's energy record from the server, pushes the totals and two buff
 * timers into those controllers, and works out novice status. Setting IsNovice has side effects:
 * false asks the game manager to remove the novice buff, and true opens a prompt offering the
 * guidance video. The forwarding methods need Awake to have run, since both controllers are null
 * before it.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class SelfDataManager : UnityUISingleton<SelfDataManager>
    {
        public RawImage headImage;
        SelfAssetsCtrl selfAssetsCtrl;
        SelfBuffsCtrl selfBuffsCtrl;
        public NoviceguidanceVideoCtrl videoCtrl;

        bool isNovice;
        public bool IsNovice
        {
            get { return isNovice; }
            set
            {
                isNovice = value;
                if (!isNovice)
                {
                    Debug.Log("新手保护期已过，你是个老司机了");
                    SHPhotonGameManager.Instance.SendRemoveBuff(Constants.noviceBuffID);
                }
                else
                {
                    SHTipManager.Instance.Show();
                    SHTipManager.Instance.SetTipContent("提示", "是否观看新手视频指导？");
                    // The first button only closes the tip; the second closes it and then
                    // activates the guidance video object.
                    SHTipManager.Instance.SetTipButtons(true, SHTipManager.Instance.Close,
                        true, () =>
                        {
                            SHTipManager.Instance.Close();
                            videoCtrl.gameObject.SetActive(true);
                        });
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            selfAssetsCtrl = GetComponent<SelfAssetsCtrl>();
            selfBuffsCtrl = GetComponent<SelfBuffsCtrl>();
        }

        void Start()
        {
            headImage.texture = WebTools.UserPortrait;
        }

        void Update()
        {
        }

        public void GetEnergy()
        {
            StartCoroutine(WebTools.GetUserEnergy((result, info) =>
            {
                Debug.Log(info);
                if (result)
                {
                    JsonData jsonData = JsonMapper.ToObject(info);
                    // ToJson renders each value as JSON text before parsing, so a number such as
                    // 120 becomes "120" and parses to 120.
                    selfAssetsCtrl.UpdateEnergy(int.Parse(jsonData["total_energy"].ToJson()), int.Parse(jsonData["energy"].ToJson()));
                    // Parsing as float and then casting truncates fractional seconds, so 12.7
                    // becomes 12.
                    selfBuffsCtrl.SetBuff("03", (int)float.Parse(jsonData["props"]["03"].ToJson()));
                    selfBuffsCtrl.SetBuff("04", (int)float.Parse(jsonData["props"]["04"].ToJson()));

                    // This writes the field rather than the property, so neither the buff removal
                    // nor the tip prompt runs here.
                    isNovice = jsonData.ContainsKey("novice");
                    if (isNovice)
                    {
                        // Zero or negative remaining seconds, such as 0, end novice status even
                        // though the key is present.
                        if ((int)float.Parse(jsonData["novice"]["sec"].ToJson()) <= 0)
                        {
                            isNovice = false;
                        }
                        else
                        {
                            videoCtrl.gameObject.SetActive(true);
                        }

                    }

                    Debug.Log(IsNovice ? "<color=green>你还是个菜鸡</color>" : "<color=red>你是个老司机了</color>");
                }
                else
                {
                    Debug.Log("获取能量值失败：" + info);
                }
            }));

        }

        public void SetBuff(string id, int leftTime)
        {
            selfBuffsCtrl.SetBuff(id, leftTime);
        }

        public void UpdateEnergy(int _energy)
        {
            selfAssetsCtrl.UpdateEnergy(_energy);
        }

        public void UseEnergy(int bid, Action<bool, int, bool> userSuccess)
        {
            selfAssetsCtrl.UseEnergy(bid, userSuccess);
        }

        public void SetGemCount(int value)
        {
            selfAssetsCtrl.SetGemCount(value);
        }

        public int GetGemCount()
        {
            return selfAssetsCtrl.GetGemCount();
        }
    }
}
