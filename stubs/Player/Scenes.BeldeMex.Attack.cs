// The attack quiz of the homeland (BeldeMex): the word source (WordQuestionManager), the question
// panel (QuestionManager: its loading sign, the "other subject" screen MC-OtherMC whose page shows in
// the Browser, and the word drills: choice, listen and write, arrange the letters, say the word) and
// the attack result panel. Each screen's OK submits, its X gives up (a zero), its close button (shown
// with the answer) closes it; the listeners are those the scene file sets.
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void BeldeMexAttack(GameObject canvas)
        {
            Root("WordQuestionManager", typeof(WordQuestionManager));
            var questions = Find(canvas, "QuestionManager");
            var manager = questions.GetComponent<QuestionManager>();
            manager.loadingObj = Child(questions, "loadingObj");
            manager.loadingObj.SetActive(false);
            manager.maskObj = Child(questions, "maskObj");

            var other = QuizScreen(questions, "MC-OtherMC", typeof(MC_OtherMC));
            var mc = other.GetComponent<MC_OtherMC>();
            Child(other, "titleText", typeof(TextMeshProUGUI)).SetActive(false);
            Child(Child(other, "titleImages"), "titleImage", typeof(Image));
            mc.imageOption = Child(other, "imageOption").transform;
            mc.urlImage = (RectTransform)Child(other, "urlImage", typeof(RawImage)).transform;
            mc.options = Options(other, 5);
            Child(other, "reportBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(manager.SubmitWrongTopic);
            Button(other, "closeBtn").onClick.AddListener(mc.Close);

            var drills = Child(questions, "WordQuestionCtrl", typeof(WordQuestionCtrl));
            var ctrl = drills.GetComponent<WordQuestionCtrl>();
            manager.wordQuestionCtrl = ctrl;

            var sc = QuizScreen(drills, "WordQuestion_SC", typeof(WordQuestion_SC));
            ctrl.question_SC = sc.GetComponent<WordQuestion_SC>();
            Child(sc, "contentText", typeof(Text));
            ctrl.question_SC.options = Options(sc, 4);

            var lw = QuizScreen(drills, "WordQuestion_LW", typeof(WordQuestion_LW));
            ctrl.question_LW = lw.GetComponent<WordQuestion_LW>();
            Child(lw, "inputField", typeof(InputField));
            Child(lw, "tipText", typeof(Text));
            Child(lw, "listenBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(ctrl.question_LW.OnListenBtnEvent);
            Child(lw, "tipBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(ctrl.question_LW.OnTipBtnEvent);

            var ls = QuizScreen(drills, "WordQuestion_LS", typeof(WordQuestion_LS));
            ctrl.question_LS = ls.GetComponent<WordQuestion_LS>();
            var content = Child(ls, "contentRect");
            ctrl.question_LS.contentRect = (RectTransform)content.transform;
            ctrl.question_LS.emptyPrefab = LetterTemplate(Child(content, "slots", typeof(GridLayoutGroup)), "emptyPrefab");
            ctrl.question_LS.solidPrefab = LetterTemplate(Child(content, "letters", typeof(GridLayoutGroup)), "solidPrefab");
            Child(ls, "tipText", typeof(Text));
            Child(ls, "listenBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(ctrl.question_LS.OnListenBtnEvent);
            Child(ls, "tipBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(ctrl.question_LS.OnTipBtnEvent);

            var sw = QuizScreen(drills, "WordQuestion_SW", typeof(WordQuestion_SW));
            ctrl.question_SW = sw.GetComponent<WordQuestion_SW>();
            Child(sw, "wordText", typeof(Text));
            Child(sw, "recordTimeerImage", typeof(Image));
            foreach (var name in new[] { "recordBtn", "stopBtn" }) Child(sw, name, typeof(Button));

            foreach (var drill in new WordQuestionBase[] { ctrl.question_SC, ctrl.question_LW, ctrl.question_LS, ctrl.question_SW })
                Button(drill.gameObject, "closeBtn").onClick.AddListener(drill.Close);

            var result = Find(canvas, "AttackResultCtrl");
            var victory = Child(result, "victoryObj");
            Child(victory, "noRewardVictoryObj");
            var reward = Child(victory, "withRewardVictoryObj");
            Child(reward, "goldText", typeof(Text));
            Child(reward, "gemText", typeof(Text));
            Child(result, "defeatObj");
            Child(result, "closeButton", typeof(Button));
        }

        static Button Button(GameObject screen, string name) => Find(screen, name).GetComponent<Button>();

        /// <summary>A question screen (hidden CanvasGroup) with its timer, answer text and the OK, X and close buttons.</summary>
        static GameObject QuizScreen(GameObject parent, string name, System.Type screen)
        {
            var go = Child(parent, name, typeof(CanvasGroup), screen);
            Hide(go.GetComponent<CanvasGroup>());
            Child(go, "timeText", typeof(Text));
            Child(go, "answerText", typeof(Text));
            Child(go, "okBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => QuestionManager.Instance.OnSubmitButtonClicked());
            Child(go, "_CloseBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => QuestionManager.Instance.OnSubmitButtonClicked(true));
            Child(go, "closeBtn", typeof(Button)).SetActive(false);
            return go;
        }

        /// <summary>The option buttons A.. (each with its hidden "Select" mark); the screen's OK is their okButton.</summary>
        static QuestionOptions Options(GameObject screen, int count)
        {
            var options = Child(screen, "options", typeof(QuestionOptions));
            for (int i = 0; i < count; i++) Child(Child(options, ((char)('A' + i)).ToString(), typeof(Button)), "Select").SetActive(false);
            options.GetComponent<QuestionOptions>().okButton = Button(screen, "okBtn");
            return options.GetComponent<QuestionOptions>();
        }

        /// <summary>A hidden letter template: child 0 its frame, child 1 the button with the letter.</summary>
        static Transform LetterTemplate(GameObject grid, string name)
        {
            var cell = Child(grid, name);
            Child(cell, "frame");
            Child(Child(cell, "letter", typeof(Button)), "Text", typeof(Text));
            cell.SetActive(false);
            return cell.transform;
        }
    }
}
