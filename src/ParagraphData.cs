/*
 * Paragraph list shape with an id lookup; Paragraph returns null for an unknown id and throws when
 * an id repeats.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ParagraphData 
{
	[System.Serializable]
    public class ParagraphObj
    {
        public string id;
        public List<string> sentences;
		public List<string> chinese;
    }
	
	public List<ParagraphObj> paragraphlist;
	
	public ParagraphObj Paragraph(string pId)
    {
        return paragraphlist.Where(obj => obj.id == pId).SingleOrDefault();
    }
}
