/*
 * Caches information about other players and other books in memory, with lookups that return null
 * when nothing matches. Both lists are created lazily on the first add, so a lookup before any add
 * also returns null.
 */
using BeldeMex;
using System.Collections.Generic;
using UnityEngine;

public class OtherInfoManager : Singleton<OtherInfoManager>
{
    List<LoginData.ClassmateObj> players;
    List<OtherBook> otherBooks;

    public LoginData.ClassmateObj GetPlayerWithAccount(string account)
    {
        LoginData.ClassmateObj result=null;
        if (players != null)
        {
            // Find returns the first classmate with this account. AddPlayerInfo does not check for
            // duplicates, so a later entry for the same account is never returned here.
            result=players.Find(play => play.account == account);
        }
        return result;
    }

    public void AddPlayerInfo(LoginData.ClassmateObj player)
    {
        if (players == null)
        {
            players = new List<LoginData.ClassmateObj>();
        }

        players.Add(player);
    }

    public OtherBook GetOtherBook(int subID, int pharseID, int editionID, int gradeID)
    {
        OtherBook result = null;

        if (otherBooks != null)
        {
            result = otherBooks.Find(book => book.subjectId == subID && book.pharseId == pharseID && book.editionId == editionID && book.gradeId == gradeID);
        }

        return result;
    }

    public void AddOtherBook(int subID, int pharseID, int editionID, int gradeID, string bookID,List<OtherBookUnitData> unit)
    {
        // A book is identified by subject, stage, edition and grade. A second add with the same
        // four ids is ignored, and the first bookID and units are kept.
        if (GetOtherBook(subID,pharseID,editionID,gradeID) == null)
        {
            if (otherBooks == null)
            {
                otherBooks = new List<OtherBook>();
            }

            otherBooks.Add(new OtherBook() { subjectId = subID, pharseId = pharseID, editionId = editionID, gradeId = gradeID, units = unit, bookId = bookID });
        }
    }
}
