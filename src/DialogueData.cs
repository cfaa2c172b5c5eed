/*
 * JSON shapes for dialogues: a list of dialogues, each with an id, speaker names and lines tagged
 * with a speaker index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DialogueData 
{
    public List<DialogueObj> dialoguelist;

    public DialogueObj Dialogue(string pID)
    {
        // Returns null when no id matches, and throws if two dialogues share the id.
        return dialoguelist.Where(obj => obj.id == pID).SingleOrDefault();
    }
}

[System.Serializable]
public class DialogueObj
{
    public string id;
    public List<string> speakers;
    public List<Lines> lines;
}

[System.Serializable]
public class Lines
{
    public int s;//对话人的代码：-1为旁白，0为第一个人，以此类推
    public string line;//英文对话
    public string chinese;//汉语翻译
}
