/*
 * Plain serializable data classes shaped for JSON: a question bank list, per-student course
 * progress, version names with course cards, a per-word learning record with per-symbol scores,
 * and a word list with symbol descriptions. Beyond lookups that pick one entry of a list by key,
 * they hold no logic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//题库
[System.Serializable]
public class SHQuestionBankData
{
    public List<QB_Ver> data;
}

[System.Serializable]
public class QB_Ver
{
    public string ver;
    public string volume;
    public string grade;
    public string bookid;
    public string unit;
} 

[System.Serializable]
public class StudentData
{
    public string account;//暂不启用
    public List<CourseObj> courses;
    public List<IpaScoreObj> ipaScores;

    [System.Serializable]
    public class IpaScoreObj
    {
        public string code;
        public int score;
    }

    [System.Serializable]
    public class CourseObj
    {
        public string courseid;//对应科目的ID及对应卡片的ID
        public string chosenversion;//选择的版本
        public List<VersionObj> versions;//该科目下的所有定义

        /// <summary>
        /// Filters versions by exact id; SingleOrDefault returns null when none match and throws if
        /// two share the id, so ids must be unique within a course.
        /// </summary>
        public VersionObj Versions(string pVersionId)
        {
            return versions.Where(obj => obj.versionid == pVersionId).SingleOrDefault();
        }

        [System.Serializable]
        public class VersionObj
        {
            public string versionid;//对应版本的ID
            public int chosengrade;//选择的年级
            public List<GradeObj> grades;

            /// <summary>
            /// Same rule by grade number: null when the grade is absent, an exception when a grade
            /// appears twice.
            /// </summary>
            public GradeObj Grades(int pGrade)
            {
                return grades.Where(obj => obj.grade == pGrade).SingleOrDefault();
            }

            [System.Serializable]
            public class GradeObj
            {
                public int grade;
                public List<ClassObj> classes;

                [System.Serializable]
                public class ClassObj
                {
                    public bool unlocked;//课时是否解锁
                    public int score;//课时分数，小于0为未完成
                }
            }
        }
    }
}

[System.Serializable]
public class VersionData//版本数据
{
    public List<VersionDataObj> versions;
    public List<CourseCard> courseCards;

    /// <summary>
    /// Matches on name, not on the version field; it returns null when no entry has that name and
    /// throws on duplicates.
    /// </summary>
    public VersionDataObj Findversion(string pName)
    {
        return versions.Where(obj => obj.name == pName).SingleOrDefault();
    }
}
[System.Serializable]
public class VersionDataObj
{
    public string name;
    public string version;
}

[System.Serializable]
public class CourseCard//课程卡片
{
    public string id;
    public string name;
    public string description;
}

[System.Serializable]
public class WordBankData
{
    public string account;//暂不启用
    public List<WordBankObj> wordbank;

    [System.Serializable]
    public class WordBankObj
    {
        public string word;
        public int score;
        public int saidtimes;
        public bool isLearned;
        public List<CharaObj> ipaList;
        [System.Serializable]
        public class CharaObj
        {
            public string chara;
            public int score;
            public CharaObj() { }
            /// <summary>
            /// Lets a symbol score be built in one call, while the empty constructor keeps default
            /// construction available.
            /// </summary>
            public CharaObj(string chara, int score)
            {
                this.chara = chara;
                this.score = score;
            }
        }
    }

}

[System.Serializable]
public class WordData
{
    public List<WordObj> wordlist;
    public List<IPAStruct> ipalist;

    [System.Serializable]
    public class WordObj
    {
        public string word;
        public string IPA;
        public string c1;
        public string c2;
        public string c3;
        public string s1;
    }

    /// <summary>
    /// A struct, so reading an element of ipalist gives a copy, and edits to that copy do not
    /// change the list.
    /// </summary>
    [System.Serializable]
    public struct IPAStruct
    {
        public string ipacode;
        public string description;
    }
}
