/*
 * Shows a panel of cards from the login data that end soon, each followed by recommendation
 * entries. Start calls JudgeCards, which tests the "HIGHVIP" card against a 7-day window and every
 * card whose id is among Constants.SubjectDic's values against a 40-day window. Each card that
 * qualifies gets a clone of the expireObj template, then recommendObj clones. The first clone
 * makes Show reveal the CanvasGroup taken from this GameObject in Awake, hide both templates and
 * start the Objs list; Close hides the group and destroys every clone in Objs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CourseCardExpire : MonoBehaviour
{
    CanvasGroup canvasGroup;
    /// <summary>
    /// True from Show until Close; CreateExpireCard checks it so that Show, which replaces Objs,
    /// runs once per opening.
    /// </summary>
    bool isShow;
    /// <summary>
    /// Cloned under its own parent for each expiring card; its children 1, 4 and 7 need Text
    /// components.
    /// </summary>
    public GameObject expireObj;
    /// <summary>
    /// Cloned for each recommendation; its children 0 and 1 need Text components.
    /// </summary>
    public GameObject recommendObj;

    /// <summary>
    /// Holds the clones made since the last Show and is created only there, so it is null before
    /// the first card is added.
    /// </summary>
    List<GameObject> Objs;
    void Awake()
    {
        isShow = false;
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        JudgeCards();
    }

    void Update() {

    }

    void JudgeCards() {
        if (Data.loginData != null)
        {
            LoginData.DataObj.CardObj cardObj = Data.loginData.data.Card("HIGHVIP");
            if (cardObj != null)
            {
                // The HIGHVIP card needs a positive timeleft and an end time in the future but at
                // most 7 days away; an end 5 days out qualifies, one 10 days out does not.
                if (cardObj.timeleft > 0)
                {
                    if (Tools.GetDateTime(cardObj.endtime) > DateTime.Now)
                    {
                        if (Tools.GetDateTime(cardObj.endtime).AddDays(-7) <= DateTime.Now)
                        {
                            CreateExpireCard(cardObj);
                            CreateRecommendCard(cardObj.id);
                        }
                    }
                }
            }

            // Subject cards skip the timeleft test and use a 40-day window instead.
            foreach (LoginData.DataObj.CardObj card in Data.loginData.data.card)
            {
                List<string> subjectCards = new List<string>(Constants.SubjectDic.Values);
                if (subjectCards.Contains(card.id))
                {
                    Debug.Log(card.id + "  endtime: " + Tools.GetDateTime(card.endtime));

                    Debug.Log(card.id + "  endtime-40: " + Tools.GetDateTime(card.endtime).AddDays(-40));

                    if (Tools.GetDateTime(card.endtime) > DateTime.Now)
                    {
                        if (Tools.GetDateTime(card.endtime).AddDays(-40) <= DateTime.Now)
                        {
                            CreateExpireCard(card);
                            CreateRecommendCard(card.id);
                        }
                    }
                }
            }
        }
    }

    void CreateExpireCard(LoginData.DataObj.CardObj cardObj)
    {
        if (!isShow)
        {
            Show();
        }
        Transform expireCard = Instantiate(expireObj, expireObj.transform.parent).transform;
        expireCard.gameObject.SetActive(true);
        expireCard.GetChild(1).GetComponent<Text>().text = cardObj.id;
        // TimeSpan.Days truncates, so an end 3 days 20 hours away shows 3.
        expireCard.GetChild(4).GetComponent<Text>().text = "<size=32>" + (Tools.GetDateTime(cardObj.endtime) - DateTime.Now).Days + "</size>天";

        expireCard.GetChild(7).GetComponent<Text>().text = Tools.GetDateTime(cardObj.endtime).ToShortDateString();
        // Recorded so Close can destroy it.
        Objs.Add(expireCard.gameObject);
    }

    /// <summary>
    /// Clones recommendObj for each entry of Data.serverVersionData.courseCards whose id equals
    /// cardID, showing its name and description; with no match, or a null list, one clone shows
    /// just the id.
    /// </summary>
    void CreateRecommendCard(string cardID) {
        Transform recomendCard = null;
        List<CourseCard> listCard = null;

        if (Data.serverVersionData.courseCards != null)
        {
            listCard = Data.serverVersionData.courseCards.FindAll(delegate (CourseCard card) {
                return cardID == card.id;
            });
        }
        
        if (listCard != null)
        {
            foreach (CourseCard card in listCard) {
                recomendCard = Instantiate(recommendObj, recommendObj.transform.parent).transform;
                recomendCard.gameObject.SetActive(true);

                recomendCard.GetChild(0).GetComponent<Text>().text = card.name;
                recomendCard.GetChild(1).GetComponent<Text>().text = card.description;

                Objs.Add(recomendCard.gameObject);
            }
        }

        // Still null only when no matching entry was cloned.
        if (recomendCard == null)
        {
            recomendCard = Instantiate(recommendObj, recommendObj.transform.parent).transform;
            recomendCard.gameObject.SetActive(true);

            recomendCard.GetChild(0).GetComponent<Text>().text = cardID;

            Objs.Add(recomendCard.gameObject);
        }
    }

    void Show() {
        isShow = true;
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        expireObj.SetActive(false);
        recommendObj.SetActive(false);

        Objs = new List<GameObject>(); 
    }

    public void Close() {
        isShow = false;
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        foreach (GameObject obj in Objs)
        {
            Destroy(obj);
        }
        Objs.Clear();
    }

    public void GotoShop() {
        Debug.Log("打开商店页面");
    }
}
