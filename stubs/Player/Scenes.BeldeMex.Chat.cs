// The homeland's private messages, a part of the BeldeMex scene (its definition calls BeldeMexChat):
// the search-and-send box (PointToPlayerDia with its DiaPlayerList and DialogueCtrl) and the panel
// of messages received (PlayerDiaMessageManager). Either is left out if the scene already has one.
using System.Linq;
using BeldeMex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static partial void BeldeMexChat(GameObject canvas);

        static partial void BeldeMexChat(GameObject canvas)
        {
            bool Has<T>() => EngineHost.RootObjects().Any(r => r.GetComponentsInChildren<T>(true).Length > 0);
            if (!Has<PointToPlayerDia>())
            {
                var box = Child(canvas, "PointToPlayerDia", typeof(PointToPlayerDia));
                var send = box.GetComponent<PointToPlayerDia>();
                ButtonTo(box, "Btn_Dia", send.ClickDiaButton);
                Child(box, "maskObj").SetActive(false);
                Child(box, "inputField", typeof(InputField)).SetActive(false);
                Child(box, "noUserObj").SetActive(false);
                Child(box, "cdImage", typeof(Image));
                // The players found: copies of the hidden row (a Button showing the name).
                var list = Child(box, "playerList", typeof(DiaPlayerList));
                Child(list, "playerPrefab", typeof(Button), typeof(TextMeshProUGUI));
                list.SetActive(false);
                // The phrases for the chosen player: child 0 the box, whose list holds copies of diaPrefab.
                var phrases = Child(box, "dialogueCtrl", typeof(DialogueCtrl));
                var content = Child(Child(Child(phrases, "Box", typeof(HorizontalLayoutGroup)), "List", typeof(ScrollRect)), "Viewport");
                Child(Child(content, "Content"), "diaPrefab", typeof(Button), typeof(TextMeshProUGUI));
                ButtonTo(phrases, "switchBtn", phrases.GetComponent<DialogueCtrl>().OnSwitch);
                phrases.SetActive(false);
                Set(send, "playerList", list.GetComponent<DiaPlayerList>());
                Set(send, "dialogueCtrl", phrases.GetComponent<DialogueCtrl>());
            }
            if (!Has<PlayerDiaMessageManager>())
            {
                // Child 0 shows once a message came; each message is a copy of messagePrefab (text in 1, time in 2).
                var panel = Child(canvas, "PlayerDiaMessageManager", typeof(PlayerDiaMessageManager));
                Hide(panel.GetComponent<CanvasGroup>());
                Child(panel, "Messages").SetActive(false);
                var scroll = Child(panel, "scrollRect", typeof(ScrollRect));
                var message = Child(Child(Child(scroll, "Viewport"), "Content"), "messagePrefab");
                Child(message, "Head");
                Child(Child(message, "Text"), "Text", typeof(Text));
                Child(Child(message, "Time"), "Text", typeof(Text));
                Child(panel, "noContentObj");
                ButtonTo(panel, "closeButton", () => { });
            }
        }
    }
}
