/*
 * Shapes for the login response: account details, membership cards with their end times and
 * remaining counts, classmates, and an error block. Card and Classmate each find one entry, by id
 * or by account.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class LoginData
{
	public DataObj data;
	public ErrorInfoStruct errorinfo;

    [System.Serializable]
	 public class DataObj
	 {
		 public string account;
		 public string username;
		 public string type;
		 public string avatar;
		 public string school;
		 public string serialnumber;
		 public string grade;
         public List<CardObj> card;
         public List<ClassmateObj> classmate;

        [System.Serializable]
         public class CardObj
		 {
			 public string id;
			 public string endtime;
			 public int timeleft;
			 public int countremain;
		 }

        /// <summary>
        /// 根据id找卡片
        /// </summary>
        /// <param name="pCourseId"></param>
        /// <returns></returns>
		 public CardObj Card(string pCourseId)
		 {
			 // Returns null when no card has this id and throws if two do; Data.LoadLoginData
			 // relies on this for AI_DEMO and HIGHVIP.
			 return card.Where(obj => obj.id == pCourseId).SingleOrDefault();
		 }
		 
		 public ClassmateObj Classmate(string uId)
		 {
		 	// Same rule as Card, matched by account among classmates.
		 	return classmate.Where(obj => obj.account == uId).SingleOrDefault();
		 }
    }
	 
	 [System.Serializable]
	 public class ClassmateObj
	 {
		 public string account;
		 public string username;
		 public string avatar;
        /// <summary>
        /// 头像的图片
        /// </summary>
		 public Texture2D avatarTexture;
	 }

	 [System.Serializable]
	 public struct ErrorInfoStruct
	 {
		 public int errorid;
		 public string error;
	 }
}
