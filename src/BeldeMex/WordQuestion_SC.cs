/*
 * Multiple-choice question with four labelled options, Chinese-to-English or English-to-Chinese
 * depending on qType. Show resets the ten-second timer and contentsList, then builds the prompt
 * and the options. The correct word is looked up, mixed into four random words, shuffled and
 * labelled, and its label is kept in answer. SetContentText joins contentsList into contentText,
 * and IsRight compares the option chosen through QuestionOptions with that label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    /// <summary>
    /// 选项题库
    /// </summary>
    public class WordQuestion_SC : WordQuestionBase
    {
        public Text contentText;
        public QuestionOptions options;
        /// <summary>
        /// Key "0" holds the header, key "1" holds the Chinese meaning in English-to-Chinese
        /// questions, and option letters hold the option lines.
        /// </summary>
        protected Dictionary<string, string> contentsList;

        /// <summary>
        /// Label of the option that holds the correct word, set while the options are built.
        /// </summary>
        private string answer;




        public override void Show(WordScore word)
        {
            base.Show(word);
            TIMER = 10f;
            timer = TIMER;
            // Exactly four options are shown, named "A" to "D" like the stored answer (NumberToChar of 1 to 4).
            options.SetOptionCount(4, false);
            wordScore = word;
            // Created on first use and cleared on each Show so options from earlier questions do
            // not remain.
            if (contentsList == null)
            {
                contentsList = new Dictionary<string, string>();
            }
            contentsList.Clear();
            switch (word.qType)
            {
                case (int)QuestionType.ChiToEng:
                    CreateChiToEng();
                    break;
                case (int)QuestionType.EngToChi:
                    CreateEngToChi();
                    break;
                // Other question types leave the content empty.
                default:
                    break;
            }         
        }

        /// <summary>
        /// 汉译英
        /// </summary>
        private void CreateChiToEng()
        {
            //题目
            contentsList.Add("0", "汉译英（选择单词的汉译）\n\n" + this.wordScore.word + "\n\n\n");

            //获取原始的WordObj
            WordData.WordObj _rightWord = Data.FindMasterWordByMySQL(wordScore.word);
            wordObj = _rightWord;

            //生成后缀随机词量
            List<WordData.WordObj> _words = Data.GetRandomWords(4);
            //创造正确答案
            if (_words.Find(w => w.word == _rightWord.word) == null)
            {
                // If the four random words miss the correct one, a random entry is replaced by it,
                // so the correct word appears among the options.
                _words.RemoveAt(Random.Range(0, _words.Count));
                _words.Add(_rightWord);
            }

            _words = Tools.GetRandomList(_words);
            foreach (WordData.WordObj _item in _words)
            {
                // Labels follow positions after the shuffle, so the word at index 2 is labelled
                // NumberToChar(3).
                string _label = Tools.NumberToChar(_words.IndexOf(_item) + 1);
                if (_item.word == _rightWord.word)
                {
                    answer = _label;
                }
                // Each option shows the first non-empty of c1, c2 and c3 with line breaks removed;
                // a word with none of them gets no line.
                if (!string.IsNullOrEmpty(_item.c1))
                {
                    contentsList.Add(_label, _item.c1.Replace("\n", "").Trim() + "\n\n");
                }
                else if (!string.IsNullOrEmpty(_item.c2))
                {
                    contentsList.Add(_label, _item.c2.Replace("\n", "").Trim() + "\n\n");
                }
                else if (!string.IsNullOrEmpty(_item.c3))
                {
                    contentsList.Add(_label, _item.c3.Replace("\n", "").Trim() + "\n\n");
                }
            }
            SetContentText();
        }

        /// <summary>
        /// 英译汉
        /// </summary>
        private void CreateEngToChi()
        {
            contentsList.Add("0", "英译汉（选择中文对应的英文单词）\n\n");

            //获取原始的WordObj
            WordData.WordObj _rightWord = Data.FindMasterWordByMySQL(wordScore.word);
            wordObj = _rightWord;

            List<WordData.WordObj> _words = Data.GetRandomWords(4);

            //创造正确答案
            if (_words.Find(w => w.word == _rightWord.word) == null)
            {
                _words.RemoveAt(Random.Range(0, _words.Count));
                _words.Add(_rightWord);
            }
            _words = Tools.GetRandomList(_words);
            // The prompt line is the correct word's first non-empty meaning, stored under "1" so
            // it prints without a label.
            if (!string.IsNullOrEmpty(_rightWord.c1))
            {
                contentsList.Add("1", _rightWord.c1.Replace("\n", "").Trim() + "\n\n\n");
            }
            else if (!string.IsNullOrEmpty(_rightWord.c2))
            {
                contentsList.Add("1", _rightWord.c2.Replace("\n", "").Trim() + "\n\n\n");
            }
            else if (!string.IsNullOrEmpty(_rightWord.c3))
            {
                contentsList.Add("1", _rightWord.c3.Replace("\n", "").Trim() + "\n\n\n");
            }


            foreach (WordData.WordObj _item in _words)
            {
                string _label = Tools.NumberToChar(_words.IndexOf(_item) + 1);
                if (_item.word == _rightWord.word)
                {
                    answer = _label;
                }
                // In this direction the options show the English words.
                contentsList.Add(_label, _item.word + "\n\n");
            }

            SetContentText();
        }



        protected void SetContentText()
        {
            contentText.text = "";
            foreach (var item in contentsList)
            {
                // Keys "0" and "1" print as they are, and option entries get their label, so key
                // "B" with "apple\n\n" prints as "B.apple" followed by a blank line.
                if (item.Key != "0" && item.Key != "1")
                {
                    contentText.text += item.Key + "." + item.Value;
                }
                else
                {
                    contentText.text += item.Value;
                }
            }
        }


        public override void SetAnswerDetails()
        {
            base.SetAnswerDetails();
            answerText.text = "正确答案：" + answer;
        }

        /// <summary>
        /// 判断正确答案
        /// </summary>
        /// <returns></returns>
        public bool IsRight()
        {
            // No selection counts as wrong.
            return !string.IsNullOrEmpty(options.GetSelfAnswer()) && options.GetSelfAnswer().Equals(answer);
        }

        /// <summary>
        /// 停止计时
        /// </summary>
        public override void StopTimer()
        {
            base.StopTimer();
            // The options are told to stop together with the timer.
            options.StopDo();
        }
    }
}
