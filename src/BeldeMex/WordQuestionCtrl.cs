/*
 * Routes a word question to one of four question panels, chosen by the qType of the WordScore
 * given to Show, and sends every later call to the same panel. Show must run first, since the
 * other methods switch on the stored wordScore. GetWordScore then writes the spend time and score
 * back into that object and returns it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeldeMex
{
    public class WordQuestionCtrl : MonoBehaviour
    {
        public WordQuestion_SC question_SC;
        public WordQuestion_LW question_LW;
        public WordQuestion_SW question_SW;
        public WordQuestion_LS question_LS;

        /// <summary>
        /// Set by Show; the other methods read its qType to pick the panel.
        /// </summary>
        public WordScore wordScore;
        private void Awake()
        {
        }

        public void Show(WordScore word)
        {
            wordScore = word;
            // ChiToEng and EngToChi share the question_SC panel. A qType that matches no case,
            // such as QuestionBank, shows nothing.
            switch ((QuestionType)word.qType)
            {
                case QuestionType.ChiToEng:
                    question_SC.Show(word);
                    break;
                case QuestionType.EngToChi:
                    question_SC.Show(word);
                    break;
                case QuestionType.ListenWriteWord:
                    question_LW.Show(word);
                    break;
                case QuestionType.SpokenWord:
                    question_SW.Show(word);
                    break;
                case QuestionType.ListenSpell:
                    question_LS.Show(word);
                    break;
            }
        }

        public void Close()
        {
            switch ((QuestionType)wordScore.qType)
            {
                case QuestionType.ChiToEng:
                    question_SC.Close();
                    break;
                case QuestionType.EngToChi:
                    question_SC.Close();
                    break;
                case QuestionType.ListenWriteWord:
                    question_LW.Close();
                    break;
                case QuestionType.SpokenWord:
                    question_SW.Close();
                    break;
                case QuestionType.ListenSpell:
                    question_LS.Close();
                    break;
            }
        }

        public bool IsRight()
        {
            bool result = false;
            switch ((QuestionType)wordScore.qType)
            {
                case QuestionType.ChiToEng:
                    result = question_SC.IsRight();
                    break;
                case QuestionType.EngToChi:
                    result = question_SC.IsRight();
                    break;
                case QuestionType.ListenWriteWord:
                    result = question_LW.IsRight();
                    break;
                case QuestionType.SpokenWord:
                    // Spoken words always count as right; their score comes from
                    // question_SW.GetScore instead of a right or wrong check.
                    result = true;
                    break;
                case QuestionType.ListenSpell:
                    result = question_LS.IsRight();
                    break;
            }
            return result;
        }

        public float GetScore()
        {
            // The other types score 100 when right and 0 when wrong; a qType with no case scores
            // 0.
            float result = 0;
            switch ((QuestionType)wordScore.qType)
            {
                case QuestionType.ChiToEng:
                    result = question_SC.IsRight()?100:0;
                    break;
                case QuestionType.EngToChi:
                    result = question_SC.IsRight() ? 100 : 0;
                    break;
                case QuestionType.ListenWriteWord:
                    result = question_LW.IsRight() ? 100 : 0;
                    break;
                case QuestionType.SpokenWord:
                    result = question_SW.GetScore();
                    break;
                case QuestionType.ListenSpell:
                    result = question_LS.IsRight() ? 100 : 0;
                    break;
            }
            return result;
        }

        public float GetSpendTime()
        {
            float result = 0;
            switch ((QuestionType)wordScore.qType)
            {
                case QuestionType.ChiToEng:
                    result = question_SC.GetSpendTime();
                    break;
                case QuestionType.EngToChi:
                    result = question_SC.GetSpendTime();
                    break;
                case QuestionType.ListenWriteWord:
                    result = question_LW.GetSpendTime();
                    break;
                case QuestionType.SpokenWord:
                    result = question_SW.GetSpendTime();
                    break;
                case QuestionType.ListenSpell:
                    result = question_LS.GetSpendTime();
                    break;
            }
            return result;
        }

        public void ShowAnswer()
        {
            // There is no SpokenWord case here or in StopTimer, so both calls do nothing for
            // spoken words.
            switch ((QuestionType)wordScore.qType)
            {
                case QuestionType.ChiToEng:
                    question_SC.ShowAnswer();
                    break;
                case QuestionType.EngToChi:
                    question_SC.ShowAnswer();
                    break;
                case QuestionType.ListenWriteWord:
                    question_LW.ShowAnswer();
                    break;
                case QuestionType.ListenSpell:
                    question_LS.ShowAnswer();
                    break;
                
            }
        }

        public void StopTimer()
        {
            switch ((QuestionType)wordScore.qType)
            {
                case QuestionType.ChiToEng:
                    question_SC.StopTimer();
                    break;
                case QuestionType.EngToChi:
                    question_SC.StopTimer();
                    break;
                case QuestionType.ListenWriteWord:
                    question_LW.StopTimer();
                    break;
                case QuestionType.ListenSpell:
                    question_LS.StopTimer();
                    break;
            }
        }
        public WordScore GetWordScore()
        {
            // Fills the stored WordScore in place, so the caller and this controller hold the same
            // object. The spend time is truncated to whole seconds.
            wordScore.spend_time = (int)GetSpendTime();
            wordScore.score = GetScore();
            return wordScore;
        }
    }
}
