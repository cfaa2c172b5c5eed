/*
 * Serializable shapes for uploading word results. A list of books holds units, and each unit holds
 * words with a score. WordScore extends the base word-and-score pair with time spent, the book and
 * unit it belongs to, a time-based id and the question type used, so one record describes a single
 * answered word.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BeldeMex;

namespace BeldeMex
{
    /// <summary>
    /// 单词编辑界面上传数据结构
    /// </summary>
    [System.Serializable]
    public class WordLearnedList
    {
        public List<WordLearnedInBook> data;
    }

    [System.Serializable]
    public class WordLearnedInBook
    {
        public string bookid;
        public List<WordLearnedInUnit> units;
    }

    [System.Serializable]
    public class WordLearnedInUnit
    {
        public string unit;
        public List<WordScoreBase> words;//详细内容
    }
    
    /// <summary>
    /// 单词详细内容数据结构
    /// </summary>
    [Serializable]
    public class WordScore : WordScoreBase
    {
        public int spend_time;
        public string bookid;
        public string unit;
        public string sid;//时间唯一标识，这里指做这个单词的时间戳
        public int qType;//此次做题的题型    
    }
    
    /// <summary>
    /// 基础单词数据结构，Essay的页面的上传数据
    /// </summary>
    [Serializable]
    public class WordScoreBase
    {
        public string word;
        public float score;
    }
}
