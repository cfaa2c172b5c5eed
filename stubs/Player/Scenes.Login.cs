// The login scene (build index 0): Global Control (kept across scenes), the login, sign-up,
// activation and version-check panels, and the loading panel that opens behind the card gate.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static void Login()
        {
            if (GameObject.Find("Global Control") == null)
            {
                var global = Root("Global Control", typeof(GlobalControl), typeof(ApplicationQuitControl));
                Hide(global.AddComponent<CanvasGroup>());
                var quit = global.GetComponent<ApplicationQuitControl>();
                ButtonTo(global, "OkBtn", quit.OnOkBtnEvent);
                ButtonTo(global, "CancleBtn", quit.OnCancleBtnEvent);
            }
            Root("EventSystem", typeof(EventSystem));
            var canvas = Root("Canvas", typeof(Canvas));

            var login = Child(canvas, "PKLogin", typeof(PKLogin));
            var passWordObj = Child(login, "passWordObj");
            Child(passWordObj, "userName", typeof(InputField));
            Child(passWordObj, "passWord", typeof(InputField));
            var phoneObj = Child(login, "phoneObj");
            Child(phoneObj, "phone", typeof(InputField));
            Child(phoneObj, "code", typeof(InputField));
            Child(phoneObj, "codeText", typeof(Text));
            Child(login, "Bar_Hint", typeof(Text)).SetActive(false);
            var noHint = Child(login, "Bar_NoHint");
            noHint.SetActive(false);
            Set(login.GetComponent<PKLogin>(), "loadingPanelObj", Child(canvas, "LoadingPanel", typeof(LoadPanelCtrl)));
            var progress = Child(Find(canvas, "LoadingPanel"), "Progress");
            Child(progress, "progressImage", typeof(Image));
            Child(progress, "progressText", typeof(TMPro.TextMeshProUGUI));
            Find(canvas, "LoadingPanel").SetActive(false);

            var signUp = Child(canvas, "SignUpPanel", typeof(SignUpPanelCtrl));
            Child(signUp, "Bar_Hint", typeof(Text)).SetActive(false);
            Child(signUp, "yesHint").SetActive(false);

            // The activation panel opens from the no-permission bar.
            var code = Child(canvas, "CodePanel", typeof(CodePanel));
            Set(code.GetComponent<CodePanel>(), "Bar_NoHint", noHint);
            Child(code, "Bar_YesHint").SetActive(false);
            ButtonTo(noHint, "Btn_Code", () => code.SetActive(true));
            code.SetActive(false);

            var update = Child(canvas, "PKUpdate", typeof(PKUpdate));
            var bars = Child(update, "Bars");
            Child(bars, "Notice");
            Child(bars, "StickBar").SetActive(false);
            foreach (var name in new[] { "UpdateBar", "NoUpdateBar", "Btn_Close", "Btn_Update" }) Child(update, name).SetActive(false);
            Find(update, "Btn_Update").AddComponent<Button>().onClick.AddListener(update.GetComponent<PKUpdate>().UpdateGame);
            // Closing the notice hides it with its buttons.
            Find(update, "Btn_Close").AddComponent<Button>().onClick.AddListener(() => { foreach (var name in new[] { "UpdateBar", "Btn_Close", "Btn_Update" }) Find(update, name).SetActive(false); });
            Child(Child(update, "UpTimeRow"), "UpTime", typeof(Text)).transform.parent.gameObject.SetActive(false);
        }
    }
}
