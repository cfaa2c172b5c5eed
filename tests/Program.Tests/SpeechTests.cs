/*
 * Drives the speech-practice screen and the PK speaking engine through game commands, feeding
 * prepared recordings in as microphone input and reading scores back from on-screen text and the
 * Chivox result fields. Each test logs in, points the practice screen at a word, sentence,
 * paragraph or set of choices, records for a fixed wait, then checks that the scores fall in the
 * range expected for a matching or a wrong recording. Dispose clears the microphone before the
 * base teardown, so a recording set by one test never feeds the next. The hall test walks the
 * microphone check from no device to a five-second playback.
 */
using System;
using System.Linq;
using CP.ProChart;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Speech jobs: word, sentence and paragraph practice, replay, PK speaking score; the hall's microphone test.</summary>
    public class SpeechTests : GameTest, IDisposable
    {
        const string Voice = "Canvas/VoiceModule";

        /// <summary>
        /// Hides the base Dispose with new, and the class re-implements IDisposable, so xUnit calls
        /// this method; it clears the microphone first and then chains to base.Dispose.
        /// </summary>
        public new void Dispose()
        {
            Mic(null);
            base.Dispose();
        }

        /// <summary>
        /// Strips any trailing '/' from the word-score label before parsing, so "85/" reads as 85;
        /// any other non-numeric text makes int.Parse throw.
        /// </summary>
        int Score() => int.Parse(Text(Voice + "/wordScoreText").TrimEnd('/'));
        /// <summary>
        /// Reads the message body of the confirm dialog held by CoreEngine, where the microphone
        /// and scoring failures below are reported.
        /// </summary>
        static string Dialog() => CoreEngine.Get.confirmDialog.transform.Find("ConfirmDialog/DetailsText").GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Sets the microphone source, presses record and waits 2.5 s so that recording and scoring
        /// are over before the caller reads the score.
        /// </summary>
        void RecordWord(string wav)
        {
            Mic(wav);
            Do($"click {Voice}/RecordPie/recordButton");
            Wait(2.5f);
        }

        [Fact]
        public void WordPracticeScoresTheWordWithABarPerPhoneme()
        {
            LogInToPKMain();
            Do($"call {Voice} SpeechPractice.Practise apple");
            RecordWord(Recording("apple", false, "apple"));
            Assert.InRange(Score(), 70, 100);
            Assert.Equal("1", Text(Voice + "/wordSpokenText"));
            Assert.False(Active("Canvas/WaitCover"));
            // One bar chart per phoneme, each labelled by the Text under its parent; cells [0,1]
            // and [6,1] always sum to 100, so a phoneme scoring 85 leaves 15.
            var bars = Obj(Voice + "/IpaScroll/Viewport/content").GetComponentsInChildren<BarChart>();
            Assert.Equal(new[] { "æ", "p", "l" }, bars.Select(b => b.transform.parent.GetComponentInChildren<UnityEngine.UI.Text>().text));
            Assert.All(bars, b => Assert.InRange(b.Values[0, 1], 60, 100));
            Assert.All(bars, b => Assert.Equal(100, b.Values[0, 1] + b.Values[6, 1]));

            // A hiss against the same word scores near zero, yet the spoken count still rises to
            // 2, so a failed attempt is counted too.
            RecordWord(Recording("hiss", true, "apple"));
            Assert.InRange(Score(), 0, 20);
            Assert.Equal("2", Text(Voice + "/wordSpokenText"));

            // With no microphone the press shows the no-microphone dialog and leaves the record
            // button active for another try.
            Mic(null);
            Do($"click {Voice}/RecordPie/recordButton");
            Assert.Equal("未检测到麦克风，请连接麦克风", Dialog());
            Assert.True(Active(Voice + "/RecordPie/recordButton"));
        }

        [Fact]
        public void SentenceAndParagraphPracticeScoreEachWordAndSentence()
        {
            LogInToPKMain();
            Mic(Recording("sentence", false, "I", "like", "red", "apples"));
            Do($"call {Voice} SpeechPractice.Practise \"I like red apples.\"");
            Do($"call {Voice} VoiceModule.onRecordButtonClicked SENTENCE \"I like red apples.\"");
            Wait(4);
            // Unscored entries carry a negative score and are dropped, leaving exactly the four
            // spoken words in order.
            var scored = Chivox.Charalist.Where(c => c.score >= 0).ToList();
            Assert.Equal(new[] { "I", "like", "red", "apples" }, scored.Select(c => c.chara));
            Assert.All(scored, c => Assert.InRange(c.score, 60, 100));
            Assert.InRange(Chivox.WordGrade, 60, 100);
            Assert.StartsWith("overall " + Chivox.WordGrade + " ", Text(Voice + "/resultText"));
            Assert.False(Active("Canvas/WaitCover"));

            Mic(Recording("paragraph", false, "Good", "morning", "I", "like", "red", "apples"));
            Do($"call {Voice} SpeechPractice.Practise \"Good morning. I like red apples.\"");
            Do($"call {Voice} VoiceModule.onRecordButtonClicked PARAGRAPH \"Good morning. I like red apples.\"");
            Wait(5.5f);
            // In paragraph mode the scores are keyed by sentence text, split at the full stops.
            Assert.Equal(new[] { "Good morning.", "I like red apples." }, Chivox.SensScoreList.Keys);
            Assert.All(Chivox.SensScoreList.Values, s => Assert.InRange(s, 60, 100));
            Assert.Contains("sentences: Good morning. ", Text(Voice + "/resultText"));
        }

        [Fact]
        public void ChoosingAmongSentencesPicksTheOneSaid()
        {
            LogInToPKMain();
            // Each pass speaks a different candidate and Choose must report that one in SentRec;
            // the third candidate is never said.
            foreach (var said in new[] { "Good morning", "I like red apples very much" })
            {
                Mic(Recording("said", false, said.Split(' ')));
                Do($"call {Voice} SpeechPractice.Choose \"Good morning|I like red apples very much|Hello\"");
                Wait(5.5f);
                Assert.Equal(said, Chivox.SentRec);
            }
            // The grade and the result text checked here come from the last pass, the longer
            // sentence.
            Assert.InRange(Chivox.WordGrade, 30, 100);
            Assert.Contains("said: I like red apples very much;", Text(Voice + "/resultText"));
        }

        [Fact]
        public void ModelWordAndRecordingPlayBack()
        {
            LogInToPKMain();
            // The model word and the replay both play through the AudioSource on the game
            // controller object.
            var source = GameObject.Find(Constants.objGameController).GetComponent<AudioSource>();
            Do($"call {Voice} SpeechPractice.Practise apple");
            Do($"click {Voice}/ModelPie/modelButton");
            Assert.True(source.isPlaying);
            Assert.Equal("apple", source.clip.name);
            Wait(source.clip.length);

            RecordWord(Recording("apple", false, "apple"));
            Do($"click {Voice}/ReplayPie/replayButton");
            Assert.True(source.isPlaying);
            // The replay is the 2 s recording: its length is checked, and a peak above 0.2 shows
            // it is not silence.
            Assert.InRange(source.clip.length, 1.9f, 2.1f);
            var samples = new float[source.clip.samples];
            source.clip.GetData(samples, 0);
            Assert.True(samples.Max() > 0.2f);
            Wait(2.2f);
            Do($"click {Voice}/ReplayPie/replayButton"); // the replay lock lasts as long as the recording
            Assert.True(source.isPlaying);
        }

        [Fact]
        public void PKSpeakingScoreIsTheWordsScoreAndZeroWithoutAMicrophone()
        {
            LogInToPKMain();
            Mic(Recording("apple", false, "apple"));
            // Runs the PK engine on its own: start, a 2 s wait, stop; its Overall must equal
            // Chivox's word grade from the same assessment.
            Do("call PKAiEngineManager PKAiEngineManager.StartRecord apple WORD 2");
            Wait(2);
            Do("call PKAiEngineManager PKAiEngineManager.StopRecord");
            Assert.InRange(PKAiEngineManager.Get.Overall, 70, 100);
            Assert.Equal(Chivox.WordGrade, PKAiEngineManager.Get.Overall);

            // Without a microphone an immediate stop leaves Overall at 0 and shows the
            // assessment-failed dialog with an error code.
            Mic(null);
            Do("call PKAiEngineManager PKAiEngineManager.StartRecord apple WORD 2");
            Do("call PKAiEngineManager PKAiEngineManager.StopRecord");
            Assert.Equal(0, PKAiEngineManager.Get.Overall);
            Assert.StartsWith("评测失败，错误代码：", Dialog());
        }

        [Fact]
        public void TheHallsMicrophoneTestPlaysBackFiveSecondsOrSaysThereIsNone()
        {
            // The first attempt has no microphone and shows the unavailable message; the 5.5 s
            // wait lets it finish before the next press.
            EnterHall(NewPKUser("ENGLISH"));
            Do($"click {Hall}/Btn_Mic");
            Assert.Equal("麦克风测试", Text(Hall + "/micphoneCheckCtrl/title"));
            Do($"click {Hall}/micphoneCheckCtrl/StartButton");
            Assert.Equal("检测到麦克风不可用，请检查麦克风设备是否可以正常使用。", Text(Hall + "/micDialogueBox/text"));
            Wait(5.5f);

            Mic(Recording("hello", false, "hello"));
            Do($"click {Hall}/micphoneCheckCtrl/StartButton");
            Wait(4.5f);
            // At 4.5 s the UseMicrophone playback object does not exist yet; one second later it
            // plays a clip of about 5 s that holds real sound.
            Assert.Null(GameObject.Find("UseMicrophone"));
            Wait(1);
            var player = GameObject.Find("UseMicrophone").GetComponent<AudioSource>();
            Assert.True(player.isPlaying);
            Assert.InRange(player.clip.length, 4.9f, 5.1f);
            var samples = new float[player.clip.samples];
            player.clip.GetData(samples, 0);
            Assert.True(samples.Max() > 0.2f);
        }
    }
}
