/*
 * Data holders for a territory-map game and for course, weak-item, learning-board and calendar
 * records; most are plain public fields, many marked [Serializable] for JSON-style mapping.
 * ChunkData is the main parser: it splits an underscore-delimited server string into cell key,
 * display IDs, owner, hit points and buffs. It also pulls coordinates and base membership from
 * BeldeMexManager.Get and builds SHBuff entries, which take their text and icon from the manager's
 * buff table. The course classes form a subject, phase, edition, grade tree, with helpers that
 * pick one child by ID at each level. BeldeMexManager.Get must already hold map, base and buff
 * data before any ChunkData or SHBuff is constructed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace BeldeMex
{
    public class BeldeMexData
    {

    }

    /// <summary>
    /// Coordinates of one map cell; ChunkData turns X and Y into its "X_Y" key and into a world
    /// position divided by 100.
    /// </summary>
    [Serializable]
    public class MapData
    {
        public int ID;

        public int X;

        public int Y;
    }

    [Serializable]
    public class MapRoot
    {
        /// <summary>
        /// Top-level wrapper so a JSON object holding a "datas" array can be mapped onto a list of
        /// cells.
        /// </summary>
        public List<MapData> datas;
    }

    //地块数据接受
    [Serializable]
    public class ChunkData
    {
        //地块ID
        public string SID;

        //地块ID
        public string ID;

        //用户ID
        public string UserID;

        //已经领地时地块的ID
        public int CloseID;

        //可领地时地块的ID
        public int OpenID;

        //选中状态时的ID
        public int SelectID;

        //用户旗帜时的ID
        public int FlagMID;

        //场景元素ID列表
        public List<int> ComponentID;

        //旗子的ID
        public int FlagID;

        //位置
        public Vector3 Pos;

        //中立 其他人占领
        public bool IsNeutral;

        //用户基地
        public bool IsBase;

        //位
        private float H;

        //纬
        private float S;

        //血量
        public int HP;

        //当前血量
        public int PresentHP;

        //是否处于攻击状态状态
        public bool IsAttack;
        //Bufflist
        public List<SHBuff> Buffs;

        /// <summary>
        /// Expects at least four underscore-separated segments: cell SID, a '|' list of display
        /// IDs, the owner ID, and "HP|currentHP". An optional fifth segment holds '|' separated
        /// buffs, each "ID&amp;OverTime". For example "12_1|2|3|4|7|8_u1_100|37.9_5&amp;30" gives
        /// four fixed IDs, components [7, 8], owner "u1", HP 100, PresentHP 37 and one buff. Fewer
        /// segments or non-numeric fields throw from indexing or int.Parse.
        /// </summary>
        public ChunkData(string data)
        {
            string[] cData = data.Split('_');
            SID = cData[0];
            // The cell key and position come from the map table, not from the string, so SID must
            // exist there or m is used unchecked.
            MapData m = BeldeMexManager.Get.GetMapData(SID);
            ID = m.X + "_" + m.Y;
            H = m.X;
            S = m.Y;
            // With X = 250 and Y = 170 the cell sits at (2.5, 0, 1.7).
            Pos = new Vector3(H / 100, 0, S / 100);
            // The first four entries are fixed slots; anything from index 4 on is treated as scene
            // component IDs.
            string[] table = cData[1].Split('|');
            CloseID = int.Parse(table[0]);
            OpenID = int.Parse(table[1]);
            SelectID = int.Parse(table[2]);
            FlagMID = int.Parse(table[3]);
            // FlagID starts equal to FlagMID but SetFlag and SetUser change only FlagID, so
            // FlagMID keeps the parsed value.
            FlagID = int.Parse(table[3]);
            // With exactly four entries ComponentID stays null, which is why AreaInit clears it
            // with a null-conditional call.
            if(table.Length > 4)
            {
                ComponentID = new List<int>();
                for (int i = 4; i < table.Length; i++)
                {
                    ComponentID.Add(int.Parse(table[i]));
                }
            }
            UserID = cData[2];
            // An empty owner segment marks the cell as neutral.
            if (string.IsNullOrEmpty(UserID))
                IsNeutral = true;
            else
                IsNeutral = false;
            // For the player's own base the owner is replaced by the logged-in account after
            // IsNeutral has been set, so IsNeutral still reflects the server's owner field.
            if (BeldeMexManager.Get.baseList.Contains(SID))
            {
                IsBase = true;
                if (SID.Equals(BeldeMexManager.base_id.ToString()))
                    UserID = Data.loginData.data.account;
            }
            else
                IsBase = false;
            // The second HP part must be present; a segment without '|' throws on hpParts[1].
            string[] hpParts = cData[3].Split('|');
            HP = int.Parse(hpParts[0]);
            // Current HP may arrive as a decimal (with a point, whatever the device's locale) and
            // is truncated toward zero, so "37.9" becomes 37.
            PresentHP = (int)float.Parse(hpParts[1], CultureInfo.InvariantCulture);
            IsAttack = false;
            // Buffs stays null when the fifth segment is absent or empty, so readers must check
            // it.
            if (cData.Length>4 && !string.IsNullOrEmpty(cData[4]))
            {
                string[] buffs = cData[4].Split('|');
                if (buffs.Length >= 0)
                {
                    Buffs = new List<SHBuff>();
                    for(int i = 0; i < buffs.Length; i++)
                    {
                        Buffs.Add(new SHBuff(buffs[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cell to an unowned state but leaves HP, buffs, flags and base status
        /// untouched.
        /// </summary>
        public void AreaInit()
        {
            UserID = "";
            IsNeutral = true;
            ComponentID?.Clear();
        }

        /// <summary>
        /// 领地的情况
        /// </summary>
        /// <returns></returns>
        public string AroundID(int index)
        {
            // Produces the six neighbour keys in the same "X_Y" form as ID, using offsets of 100
            // sideways and (50, 85) diagonally, which suits a hexagonal layout. With H = 250 and S
            // = 170, index 2 gives "300_255" and index 5 gives "200_85". Any index outside 0 to 5
            // returns an empty string. Since H and S are floats, the keys match ID only when the
            // sums are whole numbers.
            switch (index)
            {
                case 0:
                    return (H + 100) + "_" + S;
                case 1:
                    return (H - 100) + "_" + S;
                case 2:
                    return (H + 50) + "_" + (S + 85);
                case 3:
                    return (H + 50) + "_" + (S - 85);
                case 4:
                    return (H - 50) + "_" + (S + 85);
                case 5:
                    return (H - 50) + "_" + (S - 85);
                default:
                    return "";
            }
        }

        public void SetFlag(int num)
        {
            FlagID = num;
        }

        /// <summary>
        /// Claims the cell for a user; unlike AreaInit it does not touch ComponentID.
        /// </summary>
        public void SetUser(string userID, int flagID)
        {
            UserID = userID;
            FlagID = flagID;
            IsNeutral = false;
        }
    }

    //添加Buff
    [Serializable]
    public class SHBuff
    {
        //buffID
        public string ID;
        //buff名字
        public string Name;
        //持续时间
        public int OverTime;
        //buff解释
        public string Explain;
        //buff作用的状态,1;出击时生效；2：展示时生效
        public int BuffState;
        //buff的icon
        private string BuffIcon;

        public string CID;

        /// <summary>
        /// Looks the sprite up through the manager on every read rather than caching it.
        /// </summary>
        public Sprite GetBuffIcon
        {
            get
            {
                return BeldeMexManager.Get.GetPropImage(BuffIcon);
            }
        }

        /// <summary>
        /// Parses "ID&amp;OverTime" and copies name, explanation, state, icon and CID from the
        /// manager's buff table entry for that ID. An empty string returns early, leaving every
        /// field at its default. An unknown ID leaves buff unchecked before its fields are read.
        /// </summary>
        public SHBuff(string str)
        {
            if (string.IsNullOrEmpty(str))
                return;
            string[] s = str.Split('&');
            ID = s[0];
            OverTime = int.Parse(s[1]);
            PropData buff = BeldeMexManager.Get.GetBuffData(ID);
            Explain = buff.BuffExplain;
            Name = buff.BuffName;
            BuffState = buff.BuffState;
            BuffIcon = buff.BuffIcon;
            CID = buff.BuffCID;
        }

        /// <summary>
        /// Field-by-field copy, including the private icon name, so the copy resolves the same
        /// sprite.
        /// </summary>
        public SHBuff(SHBuff buff)
        {
            ID = buff.ID;
            OverTime = buff.OverTime;
            Name = buff.Name;
            Explain = buff.Explain;
            BuffState = buff.BuffState;
            BuffIcon = buff.BuffIcon;
            CID = buff.CID;
        }
    }
    //资源的版本的信息
    [Serializable]
    public class ModuleVerData
    {
        /// <summary>
        /// 目录的版本号
        /// </summary>
        public string catalog;
        /// <summary>
        /// 模型的版本号
        /// </summary>
        public string module;
        /// <summary>
        /// 道具的版本号
        /// </summary>
        public string prop;
        /// <summary>
        /// 目录资源的下载的地址
        /// </summary>
        public string uri_catalog;
        /// <summary>
        /// 模型资源的下载的地址
        /// </summary>
        public string uri_module;
        /// <summary>
        /// 道具资源的下载的地址
        /// </summary>
        public string uri_prop;
    }

    /// <summary>
    /// One catalog entry linking a table ID and type to its asset bundle name.
    /// </summary>
    [Serializable]
    public class CatalogData
    {
        /// <summary>
        /// 0:城堡   1：装饰  2：进攻  3：防守
        /// </summary>
        public int Type;

        /// <summary>
        /// 表格上的ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 对应AB包的名字
        /// </summary>
        public string AbName;

        /// <summary>
        /// 文字的解释
        /// </summary>
        public string Explain;
    }

    [Serializable]
    public class CatalogJson
    {
        public List<CatalogData> data;
    }

    /// <summary>
    /// Map settings wrapper: areas is the blank-area list; focus, block and tip are read elsewhere.
    /// </summary>
    [Serializable]
    public class MapDataRoot
    {
        //留白列表
        public List<string> areas;
        public List<int> focus;
        public int block;
        public bool tip;
    }

    //排行榜的数据
    [Serializable]
    public class SHRankData
    {
        public int code;
        public SHRankDataRoot data;
    }

    [Serializable]
    public class SHRankDataRoot
    {
        public int personal;
        public List<SHRankRoot> rank;
    }

    [Serializable]
    public class SHRankRoot
    {
        public string uid;
        public string avatar;
        public string nickname;
        public int num;
        public int blocks;
        public float rate;
    }

    /// <summary>
    /// One prop or buff table row; SHBuff reads only the Buff* fields, matched by ID through the
    /// manager.
    /// </summary>
    [Serializable]
    public class PropData
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int Type;
        /// <summary>
        /// 表格上的ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 对应AB包的名字
        /// </summary>
        public string AbName;
        /// <summary>
        /// 名字
        /// </summary>
        public string ShowName;
        /// <summary> 
        /// 使用的说明
        /// </summary>
        public string UseExplain;
        /// <summary>
        /// 作用的说明
        /// </summary>
        public string EffectExplain;
        /// <summary>
        /// 所添加buff的名字
        /// </summary>
        public string BuffName;
        /// <summary>
        /// 所添加buff的说明
        /// </summary>
        public string BuffExplain;
        /// <summary>
        /// buff作用的阶段  1：出击时生效  2：展示时生效
        /// </summary>
        public int BuffState;
        /// <summary>
        /// buff的图片资源
        /// </summary>
        public string BuffIcon;
        /// <summary>
        /// buff的cid
        /// </summary>
        public string BuffCID;
        /// <summary>
        /// 售价  宝石数量  -1为不可米币购买  0为免费
        /// </summary>
        public int Cost;
        /// <summary>
        /// 是否为商店商品  1是 0否
        /// </summary>
        public int Shop;
        /// <summary>
        /// 是否需要选择领地
        /// </summary>
        public int AreaTarget;
    }

    [Serializable]
    public class PropCatalogJson
    {
        public List<PropData> data;
    }

    /// <summary>
    /// Server response listing prop type, ID and amount entries.
    /// </summary>
    [Serializable]
    public class ShopData
    {
        public int code;
        public List<SeverPropData> prop;
    }

    [Serializable]
    public class SeverPropData
    {
        public int type;
        public int id;
        public int amount;
    }

    [Serializable]
    public class NowReward
    {
        public List<RewardData> reward;
        public int now_day;
    }

    [Serializable]
    public class RewardData
    {
        public int day;
        public int type;
        public int id;
        public int amount;
        public int status;
    }

    /// <summary>
    /// Reward response: data holds the reward schedule with the current day, and prop the granted
    /// items.
    /// </summary>
    public class SeverRewardData
    {
        public int code;
        public NowReward data;
        public List<SeverPropData> prop;
    }
    #region 课程
    /// <summary>
    /// 小课微课
    /// </summary>
    [Serializable]
    public class AllCourseData
    {
        public int code;
        public List<SubjectData> data;
        /// <summary>
        /// Returns null when no subject has this ID; SingleOrDefault throws if two entries share
        /// it. The same rule holds for the lookups on PharseData and EditionData.
        /// </summary>
        public SubjectData SubjectData(int subjectId)
        {
            return data.Where(obj => obj.subjectId == subjectId).SingleOrDefault();
        }
    }

    [Serializable]
    public class SubjectData
    {
        public int subjectId;
        public string subjectName;
        public List<PharseData> list;
        public PharseData PharseData(int pharseId)
        {
            return list.Where(obj => obj.pharseId == pharseId).SingleOrDefault();
        }
        /// <summary>
        /// Walks phases, then editions, and stops at the first edition containing at least one
        /// grade with open == 1, returning every open grade of that edition. Open grades in later
        /// editions are not collected. On false, gradelist is null but pharse and edition hold the
        /// last items visited, not null, unless the lists were empty. Null lists throw.
        /// </summary>
        public bool TryGetOpenGrades(out List<GradeData> gradelist, out EditionData edition, out PharseData pharse)
        {
            bool _isopen = false;
            gradelist = null;
            edition = null;
            pharse = null;
            foreach (var phaseitem in list)
            {
                pharse = phaseitem;
                foreach (var edititem in phaseitem.list)
                {
                    edition = edititem;
                    foreach (var gradeitem in edititem.list)
                    {
                        if (gradeitem.open == 1)
                        {
                            _isopen = true;
                            gradelist ??= new List<GradeData>();
                            gradelist.Add(gradeitem);
                        }
                    }
                    if (_isopen)
                        return true;
                }
            }
            return _isopen;
        }
    }
    [Serializable]
    public class PharseData
    {
        public int pharseId;
        public string pharseName;
        public List<EditionData> list;
        public EditionData EditionData(int editionId)
        {
            return list.Where(obj => obj.editionId == editionId).SingleOrDefault();
        }
    }
    [Serializable]
    public class EditionData
    {
        public int editionId;
        public string name;
        public List<GradeData> list;
        public GradeData GradeData(int gradeId)
        {
            return list.Where(obj => obj.gradeId == gradeId).SingleOrDefault();
        }
    }
    [Serializable]
    public class GradeData
    {
        public int gradeId;
        public string gradeName;
        public string coverPicture;
        public int open;
    } 
    #endregion
    #region 动物乐园其他课程
    /// <summary>
    /// 动物乐园之外的课程
    /// </summary>
    [Serializable]
    public class SaveOtherSelectBookData
    {
        public List<OtherSelectBookData> data;
    }
    /// <summary>
    /// 其他课程选中的数据
    /// </summary>
    [Serializable]
    public class OtherSelectBookData
    {
        //id 为年级id
        public int gradeId;
        public string bookid;
        public List<int> unit;
        public List<int> aiwordUnit;
        /// <summary>
        /// This overload leaves bookid and aiwordUnit null; the four-argument one sets all fields.
        /// </summary>
        public OtherSelectBookData(int gradeId, List<int> unit)
        {
            this.gradeId = gradeId;
            this.unit = unit;
        }

        public OtherSelectBookData(int gradeId, List<int> unit, List<int> aiwordunit,string bookid)
        {
            this.gradeId = gradeId;
            this.unit = unit;
            this.aiwordUnit = aiwordunit;
            this.bookid = bookid;
        }
    }
    #endregion
    #region 其他小课内容实体类
    /// <summary>
    /// 教材列表
    /// </summary>
    public class OtherBook
    {
        public int subjectId;
        public int pharseId;
        public int editionId;
        public int gradeId;
        public string bookId;
        public List<OtherBookUnitData> units;
    }
    /// <summary>
    /// 教材目录单元结构
    /// </summary>
    [Serializable]
    public class OtherBookStruct
    {
        public string bookid;
        public List<OtherBookUnitData> units;
        /// <summary>
        /// 根据Pid返回名字
        /// </summary>
        /// <param name="pId"></param>
        /// <returns></returns>
        public string Name(int pId)
        {
            string _name = "";

            // Throws if two units share the id; returns an empty string when none matches.
            var _otherbook = units.Where(obj => obj.id == pId).SingleOrDefault();
            if (_otherbook != null)
                _name = _otherbook.name;

            return _name;
        }

        //排序
        public void SortUnits()
        {
            if (units != null)
            {
                // Replaces the list with a new one ordered by unit number; units with equal
                // numbers keep their relative order.
                units = units.OrderBy(a => a.unit).ToList();
            }
        }
    }

    [Serializable]
    public class OtherBookUnitData
    {
        public int id;
        public string name;
        public int unit;
    }

    //其他课程自选配置
    [Serializable]
    public class OtherOptionalConfig
    {
        public List<OtherOptionalConfigStruct> other;
    }
    //自选配置存储
    [Serializable]
    public class OtherOptionalConfigStruct
    {
        public List<OtherSelectBookData> list;
        public int subjectId;
        public int pharseId;
        public int editionId;
        public string learnMode;
        public OtherOptionalConfigStruct() { }
        /// <summary>
        /// The nested list and learnMode are left null here and must be set separately.
        /// </summary>
        public OtherOptionalConfigStruct(int subjectId, int pharseId, int editionId)
        {
            this.subjectId = subjectId;
            this.pharseId = pharseId;
            this.editionId = editionId; 
        }
    }
    #endregion
    #region 薄弱项
    //分科目
    [Serializable]
    public class WrongSubjectData
    {
        /// <summary>
        /// An id of 0 stands for all subjects, per the field note; the same convention holds for
        /// phases.
        /// </summary>
        public int id;//id 0代表全部
        public string value;
    }

    //分学段 年级
    [Serializable]
    public class WrongPharseData
    {
        public int id;//0代表全部
        public string name;
        public List<WrongGradeData> grade;
    }
    //年级下的单元和知识点
    [Serializable]
    public class WrongGradeData
    {
        public int id;//年级id
        public string name;
        public List<WrongUnitsData> units;
    }
    [Serializable]
    public class WrongUnitsData
    {
        public int id;//id
        public string name;
        public List<WrongKnowledgeData> knowledge;
    }
    [Serializable]
    public class WrongKnowledgeData
    {
        public int id;//id
        public string name;
    }

    //分课程
    [Serializable]
    public class WrongCouresData
    {
        public int edition_id;
        public string course_name;
        public List<WrongCouresGradeData> grade;
    }
    [Serializable]
    public class WrongCouresGradeData
    {
        public int grade_id;
        public string grade_name;
        public List<WrongCouresUnitsData> unit;
    }
    [Serializable]
    public class WrongCouresUnitsData
    {
        public int unit_id;
        public string unit_name;
    }
    //练单词
    [Serializable]
    public class WrongWordData
    {
        public List<string> master;//掌握单词
        public List<string> not_master;//未掌握单词
    }
    #endregion

    #region 学习看板

    [Serializable]
    public class LearnProgressData
    {
        public string date;
        public int total;
        public int master;
        public int notMaster;
        public int usetime;
    }

    [Serializable]
    public class TopicCountData
    {
        public string date;
        public int total;
        public int rate;
    }

    [Serializable]
    public class WeakKnowledgeData
    {
        public string name;
        public int total;
        public int rate;
    }

    [Serializable]
    public class CourseOpeningRecordData
    {
        /// <summary>
        /// 开课账户
        /// </summary>
        public string account;

        /// <summary>
        /// 开课列表
        /// </summary>
        public List<CourseOpeningBook> list;

         /// <summary>
         /// Nested so each opening record carries its own list of subjects, grades and date range.
         /// </summary>
         [Serializable]
        public class CourseOpeningBook
        {
            /// <summary>
            /// 开课科目
            /// </summary>
            public string subject;

            /// <summary>
            /// 开课年级,json array
            /// </summary>
            public List<string> grade;

            /// <summary>
            /// 开课时间
            /// </summary>
            public int openDate;
            /// <summary>
            /// 科目id
            /// </summary>
            public int subjectId;
            /// <summary>
            /// 截至时间
            /// </summary>
            public int endDate;
            /// <summary>
            /// 授课教师
            /// </summary>
            public string teacher;
        }
    }

    /// <summary>
    /// Generic wrapper for responses whose payload is a single "data" array.
    /// </summary>
    [Serializable]
    public class ListData<T>
    {
        public List<T> data;
    }

    [Serializable]
    public class OpenBookResultData
    {
        public int code;
        public List<OpenBookAccount> data;
    }

    [Serializable]
    public class OpenBookAccount
    {
        /// <summary>
        /// 开课账户
        /// </summary>
        public string account;

        /// <summary>
        /// 当前处于开课状态的时长,如果 > 0,则表示开课中,则当前时间处于开课到开课持续时长之间,否则
        /// &lt;=0,表示未开课
        /// </summary>
        public int open;

        /// <summary>
        /// 当前开课年级列表
        /// </summary>
        public List<string> openGrade;
    }

    /// <summary>
    /// A coordinate set: count is the number of points, data the flat list of values.
    /// </summary>
    [Serializable]
    public class CoordinateData
    {
        //坐标点的总数
        public int count;

        //坐标组
        public List<int> data;
    }

    [Serializable]
    public class WordListData
    {
        public WordListStruct latest_login;
        public List<WordListStruct> list;
    }

    [Serializable]
    public class WordListStruct
    {
        public int id;
        public string name;
        public int allow;
        public string host;
    }

    #endregion

    #region 学习日历
    [Serializable]
    public class MonthlyRecordsData
    {
        public int day;
        public int topic;
        public int word;
    }
    [Serializable]
    public class StudyCalendarData
    {
        public int ts;
        public int total;
        public int correct_num;
        public int accuracy;
        public string date;
    }

    [Serializable]
    public class TodayTopicsData
    {
        public int total;
        public int correct_num;
        public float accuracy;
        public List<TodayTopicsStruct> list;
    }
    [Serializable]
    public class TodayTopicsStruct
    {
        public int diff;
        public int total;
        public int correct_num;
        public  float accuracy;     
    } 
    #endregion
}
