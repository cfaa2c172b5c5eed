/*
 * Fills the chunk detail panel: owner name and avatar, description and picture, an HP bar, and
 * buff icons with live countdown tooltips. SetData is the entry point; it rebuilds the buffs and
 * then runs the owner and chunk sections from the stored chunkData. The owner section may start a
 * web lookup coroutine, and each buff starts a once-per-second timer coroutine. Close and
 * StopAllCorou stop all of these. ChangeChunkInfo refreshes only the HP figures from the same
 * ChunkData object, so changes made to it elsewhere show up.
 */
using Coffee.UIExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class ChunkDialogueInfo : MonoBehaviour
    {
        //头像
        public RawImage ownerImage;
        //账号
        public Text ownerText;
        //土地描述
        public Text desicText;
        public Image desicImage;
        //血量
        public Text bloodText;
        //血条
        public Image hpImage;
        //buff
        public GameObject buffArea;
        /// <summary>
        /// Hidden template. Each buff icon is a clone placed under the template's parent.
        /// </summary>
        public Transform buffPrefab;
        /// <summary>
        /// Created lazily by CreateBuff. It holds the icons still on screen so that Clear and
        /// BuffTimer can remove them.
        /// </summary>
        private List<GameObject> buffObjs;

        /// <summary>
        /// Kept as a reference, so ChangeChunkInfo reads whatever HP values the shared object holds
        /// at that moment.
        /// </summary>
        public ChunkData chunkData;
        void Start()
        {
            buffPrefab.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetData(ChunkData data)
        {
            chunkData = data;
            // The buff area is hidden for a null or empty list. For a non-empty list the old icons
            // are replaced.
            if(data.Buffs != null && data.Buffs.Count > 0)
            {
                buffArea.gameObject.SetActive(true);
                CreateBuffs();
            }
            else
            {
                buffArea.gameObject.SetActive(false);
            }
            SetOwnerInfo(data.UserID);
            SetChunkInfo();
        }

        private void SetChunkInfo()
        {
            if (chunkData.IsBase)
            {
                // Base chunks show base text and art and hide the HP bar by disabling its
                // grandparent object.
                desicText.text = BeldeMexManager.Get.GetBaseExplain(chunkData.ID);
                desicImage.sprite = BeldeMexManager.Get.GetBaseShow(chunkData.ID);
                hpImage.transform.parent.parent.gameObject.SetActive(false);
            }
            else
            {
                hpImage.transform.parent.parent.gameObject.SetActive(true);
                desicText.text = BeldeMexManager.Get.GetAreaExplain(chunkData.ID);
                desicImage.sprite = BeldeMexManager.Get.GetAreaShow(chunkData.ID);
                // Shows PresentHP/HP; for example 30 and 120 give "30/120" and a fill of 0.25.
                bloodText.text = $"{chunkData.PresentHP}/{chunkData.HP}";
                // When HP is zero or less, the fill is left at its previous value, which avoids
                // dividing by zero.
                if (chunkData.HP > 0)
                {
                    hpImage.fillAmount = (float)chunkData.PresentHP / (float)chunkData.HP;
                }
            }
        }

        void SetOwnerInfo(string account)
        {
            // Starts from the ownerless defaults: the text "无主之地" and a hidden avatar. Every later
            // branch overrides only what it needs.
            ownerText.resizeTextForBestFit = true;
            ownerText.text = "无主之地";
            ownerImage.transform.parent.gameObject.SetActive(false);
            if (chunkData.IsBase)
            {
                ownerText.text = "系统用地";
                return;
            }

            if (string.IsNullOrEmpty(account))
            {
                return;
            }
            // For the logged-in account, the login data and the cached portrait are used, with no
            // lookup.
            if (account == Data.loginData.data.account)
            {
                ownerImage.transform.parent.gameObject.SetActive(true);
                ownerText.text = Data.loginData.data.username;
                ownerImage.texture = WebTools.UserPortrait;
                return;
            }
            //本地缓存
            LoginData.ClassmateObj player = Singleton<OtherInfoManager>.Instance.GetPlayerWithAccount(account);
            // When the account is not cached, a placeholder is built and filled from the web. On
            // failure the defaults stay. Because the coroutine runs on this component,
            // StopAllCoroutines cancels a pending lookup when the panel changes chunk.
            if (player == null)
            {
                player = new LoginData.ClassmateObj();
                player.account = account;
                StartCoroutine(WebTools.GetUserInfo(account, (bool result, string info) => {
                    if (result)
                    {
                        info.Split('\n');
                        LoginData loginData = JsonUtility.FromJson<LoginData>(info);
                        string username = loginData.data.username;
                        string avatar = loginData.data.avatar;
                        player.username = username;
                        player.avatar = avatar;
                        if (!string.IsNullOrEmpty(avatar))
                        {
                            player.avatarTexture = WebTools.GetHeadTexture(avatar);
                        }
                        // The lookup result is stored in OtherInfoManager, so the next visit to
                        // this owner takes the cached branch.
                        Singleton<OtherInfoManager>.Instance.AddPlayerInfo(player);
                        ownerText.text = player.username;
                        ownerImage.transform.parent.gameObject.SetActive(true);
                        ownerImage.texture = player.avatarTexture;
                    }
                }));
            }
            else
            {
                //如果是空的，也需要从网络加载头像
                if (player.avatarTexture == null&&!string.IsNullOrEmpty(player.avatar))
                {
                    player.avatarTexture = WebTools.GetHeadTexture(player.avatar);
                }
                ownerImage.transform.parent.gameObject.SetActive(true);
                ownerText.text = player.username;
                ownerImage.texture = player.avatarTexture;
            }
        }

        public void ChangeChunkInfo()
        {
            // Same guard as SetChunkInfo: a zero HP leaves the bar's fill unchanged.
            if (chunkData.HP > 0)
            {
                hpImage.fillAmount = (float)chunkData.PresentHP / (float)chunkData.HP;
            }
            bloodText.text = $"{chunkData.PresentHP}/{chunkData.HP}";
        }

        public void Close()
        {
            // Clearing chunkData means ChangeChunkInfo and SetChunkInfo need a new SetData before
            // they can run again.
            chunkData = null;
            StopAllCoroutines();
        }

        public void StopAllCorou()
        {
            StopAllCoroutines();

        }

        void CreateBuffs()
        {
            // Old icons are destroyed first. Only buffs with more than one second left get an
            // icon, so a buff at exactly 1 is skipped.
            Clear();
            foreach (SHBuff buff in chunkData.Buffs)
            {
                if (buff.OverTime > 1)
                {
                    CreateBuff(buff);
                }
            }
        }

        void CreateBuff(SHBuff buff)
        {
            if (buffObjs == null)
            {
                buffObjs = new List<GameObject>();
            }
            Transform buffTransform = Instantiate(buffPrefab, buffPrefab.parent);
            buffTransform.gameObject.SetActive(true);
            var buffImage = buffTransform.GetComponent<Image>();
            buffImage.sprite = buff.GetBuffIcon;
            buffImage.SetNativeSize();
            float width = buffImage.GetComponent<RectTransform>().sizeDelta.x;
            float height = buffImage.GetComponent<RectTransform>().sizeDelta.y;
            // Scales icons taller than 30 down to height 30 and keeps the aspect ratio; for
            // example 40×60 becomes 20×30. Shorter icons keep their native size.
            if (height > 30)
            {
                width = (30 / height) * width;
                height = 30;
            }
            buffImage.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            buffTransform.GetComponent<DevionGames.UIWidgets.TooltipTrigger>().SetID(buff.ID);
            buffObjs.Add(buffTransform.gameObject);

            StartCoroutine(BuffTimer(buff, buffTransform));
        }

        IEnumerator BuffTimer(SHBuff buff, Transform buffTf)
        {
            // buff.OverTime is read fresh on every pass, so the loop ends once that value reaches
            // zero or below. The countdown itself is not decreased here.
            while (buff.OverTime > 0)
            {
                // Splits the seconds into hours, minutes and seconds; for example 3725 gives 1, 2
                // and 5, shown as "01 : 02 : 05".
                int hour = buff.OverTime / 3600;
                int minute = (buff.OverTime - 3600 * hour) / 60;
                int second = buff.OverTime - 3600 * hour - minute * 60;
                string time = $"\n<size=18>剩余时间：{hour.ToString("00")} : {minute.ToString("00")} : {second.ToString("00")}</size>";
                buffTf.GetComponent<DevionGames.UIWidgets.TooltipTrigger>().SetContent(buff.Name, buff.Explain + time, buff.ID);
                yield return new WaitForSeconds(1);
            }
            // The expired icon is removed and destroyed, and the buff area hides once no icons
            // remain.
            buffObjs.Remove(buffTf.gameObject);
            Destroy(buffTf.gameObject);
            if (buffObjs.Count <= 0)
            {
                buffArea.gameObject.SetActive(false);
            }
        }

        void Clear()
        {
            // Does nothing when no icon list exists yet or it is already empty.
            if (buffObjs != null && buffObjs.Count > 0)
            {
                for (int i = 0; i < buffObjs.Count; i++)
                {
                    Destroy(buffObjs[i]);
                }
                buffObjs.Clear();
            }
        }
    }
}
