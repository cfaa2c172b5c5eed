using System;
using System.Collections.Generic;

namespace BeldeMex
{ 
    /// <summary>
    /// 课本选择配置
    /// </summary>
    [Serializable]
    public class OptionalConfig 
    {
        public List<OptionalBook> books;
        /// <summary>
        /// Training mode value sent with the configuration.
        /// </summary>
        public int mold;//判断训练模式
        public string q_type;///判断题库类型
    }
    [Serializable]
    public class OptionalBookList
    {
        public List<OptionalBook> list;
    }

    /// <summary>
    /// 每个学部选择课本
    /// </summary>
    [Serializable]
    public class OptionalBook
    {
        /// <summary>
        /// Holds the literal bookid when a book id is used, otherwise the sub-subject name; only
        /// one of version and bookid is filled.
        /// </summary>
        public string version;//版本：如果是bookid 填写：bookid；如果是子科目：biaozhun
        public string bookid;// 两者选其一
        public int grade;//年级
        public int volume;
        public List<string> unit;//单元
        /// <summary>
        /// Study types for the book; for postgraduate vocabulary the retained types are written as
        /// XX_XX.
        /// </summary>
        public List<int> qtype;//课本学习类型,如果考研词汇 baoliu :XX_XX;
    }
}
