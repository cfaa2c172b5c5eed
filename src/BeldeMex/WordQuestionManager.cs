/*
 * Picks English vocabulary words to test from the books and units chosen in the English subject
 * config, skipping words already on the learned record. GetSourceWords fills needBookWordDataDic,
 * the pool for the current config, taking unit word lists from the bookWordDataDic cache or from
 * OptionalBookManager. GetLearnedWords loads the learned record from the server when the manager
 * wakes. GetWord and IsHaveWord then walk the pool and drop books with nothing left; GetWord also
 * drops spent units. AddWordToLearnedList records answered words locally so later picks skip them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BeldeMex
{
    public class WordQuestionManager : UnitySingle<WordQuestionManager>
    {
        /// <summary>
        /// Cache of unit word lists per book id. It is kept across GetSourceWords calls, so each
        /// unit is requested from OptionalBookManager only until it is found.
        /// </summary>
        public Dictionary<string, BookWordData> bookWordDataDic = new Dictionary<string, BookWordData>();
        /// <summary>
        /// Working pool for the current config. Its units are the same objects as those in the
        /// cache, and SetUnitNoWord and SetBookNoWord shrink only this pool.
        /// </summary>
        public Dictionary<string, BookWordData> needBookWordDataDic = new Dictionary<string, BookWordData>();
        public WordLearnedList wordLearnedList;
        protected override void Awake()
        {
            base.Awake();
            GetLearnedWords();
        }

        public void RefreshSourceWords()
        {
            if (UnitySingle<OtherQuestionBankManager>.Instance.IsHasSubject((int)Constants.Subject.English, out OtherOptionalConfigStruct otherData))
            {
                GetSourceWords(otherData);
            }
        }

        public void GetSourceWords(OtherOptionalConfigStruct config)
        {
            Debug.Log("获取单词源");
            // The pool is rebuilt from scratch on each call, while the cache is kept.
            needBookWordDataDic.Clear();
            if (config != null && config.list != null)
            {
                foreach (OtherSelectBookData bookData in config.list)
                {
                    if (!bookWordDataDic.ContainsKey(bookData.bookid))
                    {
                        bookWordDataDic.Add(bookData.bookid, null);
                    }
                    if (bookWordDataDic[bookData.bookid] == null)
                    {
                        bookWordDataDic[bookData.bookid] = new BookWordData()
                        {
                            units = new List<BookWordData.UnitWordStruct>(),
                        };
                    }
                    // Each bookid may appear only once in config.list, because Dictionary.Add
                    // throws on a repeated key.
                    needBookWordDataDic.Add(bookData.bookid,new BookWordData()
                    {
                        units = new List<BookWordData.UnitWordStruct>(),
                    });
                    foreach (int unitid in bookData.aiwordUnit)
                    {
                        BookWordData.UnitWordStruct _wordsData = bookWordDataDic[bookData.bookid].FindUnit(unitid.ToString());
                        if (_wordsData == null)
                        {
                            // A unit is left out of the pool only when neither the cache nor
                            // OptionalBookManager supplies it.
                            if (UnityUISingleton<OptionalBookManager>.Instance.TrySelectUnitsData(bookData.bookid, unitid.ToString(), out _wordsData))
                            {
                                bookWordDataDic[bookData.bookid].units.Add(_wordsData);
                            }
                        }
                        if (_wordsData!=null)
                        {
                            Debug.Log("---------------添加需要的单词数据：" + bookData.bookid);
                            needBookWordDataDic[bookData.bookid].units.Add(_wordsData);
                        }
                    }
                }

            }
        }

        public void GetLearnedWords()
        {
            Debug.Log("获取单词记录");
            // The request runs as a coroutine, so wordLearnedList stays unset until the reply
            // arrives, and picks made before then exclude no words.
            StartCoroutine(WebTools.GetWordsLearned((result, info) =>
            {
                if (result)
                {
                    Debug.Log("获取单词记录结果：" + info);
                    // A reply that parses as an integer is a status code, and -1 is logged as no
                    // config; any other integer is ignored. Non-numeric text is read as the JSON
                    // record.
                    if (int.TryParse(info,out int code))
                    {
                        if (code == -1)
                        {
                            Debug.Log("没有相关配置或未开启单词课本测试");
                        }
                    }
                    else
                    {
                        wordLearnedList = Tools.JsonToClass<WordLearnedList>(info);
                    }
                }
                else
                {
                    Debug.Log("获取单词记录失败：" + info);
                }
            }));
        }

        public void SetUnitNoWord(string bookid, string unitid)
        {
            if (needBookWordDataDic.ContainsKey(bookid))
            {
                BookWordData.UnitWordStruct _wordsData = needBookWordDataDic[bookid].FindUnit(unitid);
                if (_wordsData!=null)
                {
                    needBookWordDataDic[bookid].units.Remove(_wordsData);
                }
            }
        }

        public void SetBookNoWord(string bookid)
        {
            if (needBookWordDataDic.ContainsKey(bookid))
            {
                needBookWordDataDic.Remove(bookid);
            }
        }

        public WordScore GetWord()
        {
            WordScore wordScoreReturn = null;
            List<string> del = new List<string>();
            foreach (KeyValuePair<string, BookWordData> book in needBookWordDataDic)
            {
                // Iterates a copy of the units, because SetUnitNoWord may remove from
                // book.Value.units inside this loop, and a foreach over the list itself would then
                // throw.
                List<BookWordData.UnitWordStruct> unitWords = new List<BookWordData.UnitWordStruct>();
                unitWords.AddRange(book.Value.units);
                foreach (BookWordData.UnitWordStruct unitWordStruct in unitWords)
                {
                    if (unitWordStruct!=null)
                    {
                        WordLearnedInBook _useBook = wordLearnedList?.data?.Find(b => b.bookid == book.Key);
                        List<string> nowUnitWords;
                        if (_useBook!=null)
                        {
                            WordLearnedInUnit _unit = _useBook.units.Find(u => u.unit == unitWordStruct.unitname);
                            if (_unit != null && _unit.words!=null && _unit.words.Count>0)
                            {
                                // The remaining words are the unit's words minus the learned ones,
                                // with duplicates collapsed by Except. For example, words [a, b,
                                // c] with b learned leave [a, c].
                                nowUnitWords = new List<string>(unitWordStruct.words.Except(_unit.words.Select(w => w.word)));
                            }
                            else
                            {
                                nowUnitWords = unitWordStruct.words;
                            }
                        }
                        else
                        {
                            nowUnitWords = unitWordStruct.words;
                        }
                        if (nowUnitWords == null || nowUnitWords.Count <= 0)
                        {
                            SetUnitNoWord(book.Key, unitWordStruct.unitname);
                            continue;
                        }
                        else
                        {
                            wordScoreReturn = new WordScore();
                            // The int overload of Range excludes its upper bound, so for [a, c] it
                            // returns 0 or 1.
                            int i = UnityEngine.Random.Range(0, nowUnitWords.Count);
                            wordScoreReturn.word = nowUnitWords[i];
                            wordScoreReturn.bookid = book.Key;
                            wordScoreReturn.score = 0;
                            wordScoreReturn.spend_time = -1;
                            wordScoreReturn.unit = unitWordStruct.unitname;
                            List<QuestionType> nowQuestionTypes = new List<QuestionType>();
                            nowQuestionTypes.AddRange(UnityUISingleton<OptionalBookManager>.Instance.questionTypes);
                            //根据功能需求，过滤题型
                            nowQuestionTypes.Remove(QuestionType.QuestionBank);
                            // QuestionBank and SpokenWord are taken out of the allowed types, so
                            // the random draw below picks only among the rest.
                            nowQuestionTypes.Remove(QuestionType.SpokenWord);

                            Debug.Log("题型数量： -----------   " + nowQuestionTypes.Count);
                            wordScoreReturn.qType = (int)nowQuestionTypes[UnityEngine.Random.Range(0, nowQuestionTypes.Count)];
                            
                            break;
                        }
                    }
                }
                // A book reaches del only when none of its units yielded a word. Books are removed
                // after the loop, because a dictionary cannot be changed during its own foreach.
                if (wordScoreReturn != null) break;
                del.Add(book.Key);
            }
            if (del.Count > 0)
            {
                foreach (string key in del)
                {
                    SetBookNoWord(key);
                }
            }
            // Null when no book in the pool has a word left.
            return wordScoreReturn;
        }

        public bool IsHaveWord()
        {
            bool result = false;
            List<string> del = new List<string>();
            foreach (KeyValuePair<string, BookWordData> book in needBookWordDataDic)
            {
                List<BookWordData.UnitWordStruct> unitWords = new List<BookWordData.UnitWordStruct>();
                unitWords.AddRange(book.Value.units);
                foreach (BookWordData.UnitWordStruct unitWordStruct in unitWords)
                {
                    if (unitWordStruct != null)
                    {
                        WordLearnedInBook _useBook = wordLearnedList?.data?.Find(b => b.bookid == book.Key);
                        if (_useBook!=null)
                        {
                            WordLearnedInUnit _unit = _useBook.units.Find(u => u.unit == unitWordStruct.unitname);
                            // A unit with no learned record (or no learned word list) counts as
                            // having words, even if its own word list is empty.
                            if (_unit == null || _unit.words == null)
                            {
                                result = true;
                                return result;
                            }
                            else
                            {
                                List<string> nowUnitWords = new List<string>(unitWordStruct.words.Except(_unit.words.Select(w => w.word)));
                                if (nowUnitWords != null && nowUnitWords.Count > 0)
                                {
                                    result = true;
                                    // Returns at the first unit with a word left, so any books
                                    // already queued in del are not removed on this call.
                                    return result;
                                }
                            }
                        }
                        else
                        {
                            result = true;
                            return result;
                        }
                    }
                }
                // Unlike GetWord, this loop removes no spent unit; only a book with no unit left
                // to test is queued for removal.
                del.Add(book.Key);
            }
            if (del.Count > 0)
            {
                foreach (string key in del)
                {
                    SetBookNoWord(key);
                }
            }
            return result;
        }

        /// <summary>
        /// Records a score for a word, creating the book and unit entries as needed, and overwrites
        /// the score if the word is already listed. GetWord and IsHaveWord subtract this record, so
        /// the word is skipped in later picks.
        /// </summary>
        public void AddWordToLearnedList(string word,string bookid,string unit ,float score)
        {
            if (wordLearnedList==null)
            {
                wordLearnedList = new WordLearnedList();
                wordLearnedList.data = new List<WordLearnedInBook>();
            }
            WordLearnedInBook _book = wordLearnedList.data.Find(wb => wb.bookid == bookid);
            if (_book == null)
            {
                _book = new WordLearnedInBook();
                _book.bookid = bookid;
                _book.units = new List<WordLearnedInUnit>();
                wordLearnedList.data.Add(_book);
            }
            WordLearnedInUnit _unit = _book.units.Find(wu => wu.unit == unit);
            if (_unit == null)
            {
                _unit = new WordLearnedInUnit();
                _unit.words = new List<WordScoreBase>();
                _unit.unit = unit;
                _book.units.Add(_unit);
            }
            WordScoreBase _wordData = _unit.words.Find(w => w.word == word);
            if (_wordData==null)
            {
                _wordData = new WordScoreBase();
                _wordData.word = word;
                _unit.words.Add(_wordData);
            }
            _wordData.score = score;
        }
    }
}
