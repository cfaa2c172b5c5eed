// PKMain's speech parts: the GameController (AudioSource + AudioController) that the voice module
// plays on, the pronunciation-practice panel (VoiceModule: record/stop, model and replay buttons on
// their pie timers, score texts, one IPA bar per phoneme), the PK speaking scorer (PKAiEngineManager)
// and CoreEngine's link to the voice module.
using System.Linq;
using AILayer;
using AILayer.AiEngine;
using CP.ProChart;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void PKMainSpeech(GameObject canvas)
        {
            Root(Constants.objGameController, typeof(AudioSource), typeof(AudioController));

            var panel = Child(canvas, "VoiceModule", typeof(VoiceModule), typeof(SpeechPractice));
            var voice = panel.GetComponent<VoiceModule>();
            void Buttons(string pie, string start, string stop, UnityEngine.Events.UnityAction click)
            {
                var chart = Child(panel, pie, typeof(PieChart));
                Child(chart, start, typeof(Button)).GetComponent<Button>().onClick.AddListener(click);
                if (stop != null) Child(chart, stop, typeof(Button)).SetActive(false);
            }
            Buttons("RecordPie", "recordButton", "stopButton", voice.onRecordButtonClicked);
            Find(Find(panel, "RecordPie"), "stopButton").GetComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);
            Buttons("ModelPie", "modelButton", "modelStopButton", voice.onModelButtonClicked);
            Buttons("ReplayPie", "replayButton", "replayStopButton", voice.onReplayButtonClicked);
            Child(panel, "wordBar", typeof(BarChart));
            Child(panel, "wordScoreText", typeof(Text));
            Child(panel, "wordSpokenText", typeof(Text));
            Child(panel, "resultText", typeof(Text));
            var ipa = Child(panel, "iPAPanel");
            Child(ipa, "ipaText", typeof(Text));
            Child(ipa, "ipaBar", typeof(BarChart));
            ipa.SetActive(false);
            Child(Child(Child(panel, "IpaScroll", typeof(ScrollRect)), "Viewport"), "content", typeof(ContentSizeFitter));
            // The wait cover VoiceModule would make from the prefab, ready under the Canvas.
            var cover = Child(canvas, "WaitCover");
            cover.SetActive(false);
            Set(voice, "_waitCover", cover);

            if (Object.FindObjectOfType<PKAiEngineManager>() == null) Root("PKAiEngineManager", typeof(PKAiEngineManager));

            // CoreEngine belongs to the profile part of PKMain; placed here only when that part has not.
            var core = Object.FindObjectOfType<CoreEngine>();
            if (core == null)
            {
                core = Child(canvas, "CoreEngine", typeof(CoreEngine)).GetComponent<CoreEngine>();
                Child(core.gameObject, "confirmDialog").SetActive(false);
            }
            Set(core, "voiceModule", voice);
        }
    }

    /// <summary>
    /// Stands in for the practice panels that drive VoiceModule and are not in src: sets the text to
    /// practise (Chivox.SentText), starts "which sentence was said" with its list of sentences, and is
    /// CoreEngine.action, run after each evaluation (for demo accounts only while evaluations remain):
    /// it shows the result the engine left in the Chivox fields.
    /// </summary>
    public class SpeechPractice : MonoBehaviour
    {
        public Text resultText;

        void Start()
        {
            CoreEngine.Get.action = ShowResult;
        }

        public void Practise(string text)
        {
            Chivox.SentText = text;
        }

        /// <summary>Sentences separated by '|'.</summary>
        public void Choose(string sentences)
        {
            GetComponent<VoiceModule>().onRecordButtonClicked(RecordType.LIMITED, sentences.Split('|').ToList());
        }

        public void ShowResult()
        {
            resultText.text = "overall " + Chivox.WordGrade + " integrity " + Chivox.Integrity + " accuracy " + Chivox.Accuracy
                + " fluency " + Chivox.FluencyOverall + "; said: " + Chivox.SentRec
                + "; words: " + string.Join(", ", Chivox.Charalist.Where(c => c.score >= 0).Select(c => c.chara + " " + c.score))
                + "; sentences: " + string.Join(", ", Chivox.SensScoreList.Select(s => s.Key + " " + s.Value));
        }
    }
}
