// The space homeland map (BeldeMex), loaded by the PK hall once the world's Photon room is joined:
// the managers (map, pool, view, Photon with its PhotonView, audio, tasks), the map's tile parent,
// and the panels on the canvas (top bar, self data, reward, bag, store, tile popup, messages, chat,
// tips, attack result, questions). Hidden panels have a hidden CanvasGroup, as in the scene file.
using BeldeMex;
using DevionGames.UIWidgets;
using Photon.Pun;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        static void BeldeMex()
        {
            Root("EventSystem", typeof(EventSystem));
            Root("AudioController", typeof(AudioSource), typeof(AudioController));
            Root("MainTaskManager", typeof(MainTaskManager));
            Root("OtherQuestionBankManager", typeof(OtherQuestionBankManager));
            Root("SHPoolManager", typeof(SHPoolManager));
            Root("PhotonManager", typeof(PhotonView), typeof(SHPhotonGameManager));
            var map = Root("Map");
            var canvas = Root("Canvas", typeof(Canvas));

            var player = Root("Player", typeof(SHPlayerManager));
            Child(player, "Main Camera", typeof(Camera)).transform.localPosition = new Vector3(0, 30, 0);
            var view = player.GetComponent<SHPlayerManager>();
            view.edgeSize = 20;
            view.MoveAmount = 5;
            var bar = Child(canvas, "TopBar");
            Set(view, "posText", Child(bar, "posText", typeof(Text)).GetComponent<Text>());
            Set(view, "drag_click", Child(bar, "drag_click", typeof(Toggle)).GetComponent<Toggle>());
            Set(view, "move_click", Child(bar, "move_click", typeof(Toggle)).GetComponent<Toggle>());
            var moveTip = Child(canvas, "MoveTip");
            foreach (var side in new[] { "up", "down", "left", "right" }) Child(moveTip, side).SetActive(false);
            moveTip.SetActive(false);
            Set(view, "MoveTip", moveTip.transform);

            var manager = Root("BeldeMexManager", typeof(BeldeMexManager)).GetComponent<BeldeMexManager>();
            manager.Map = map.transform;
            manager.Load = Child(canvas, "Load");
            manager.Plan = Child(manager.Load, "Plan", typeof(Image)).GetComponent<Image>();
            manager.MapLoad = Child(canvas, "MapLoad");
            manager.MapLoad.SetActive(false);
            manager.ErroHint = Child(canvas, "ErroHint");
            manager.ErroHint.SetActive(false);
            manager.Show = Child(canvas, "Show");
            manager.showt = Child(manager.Show, "showt", typeof(Text)).GetComponent<Text>();
            manager.Show.SetActive(false);
            manager.browserImage = Child(canvas, "Browser", typeof(RawImage), typeof(Browser));
            // The music source gets a clip from AudioClip.Create: one second, mono, 44100 Hz, with
            // no samples written to it, so the looping background music plays only silence.
            manager.bgMusic = Child(manager.gameObject, "bgMusic", typeof(AudioSource)).GetComponent<AudioSource>();
            (manager.bgMusic.clip, manager.bgMusic.loop) = (AudioClip.Create("bgMusic", 44100, 1, 44100, false), true);
            var audioSet = Child(canvas, "AudioSet");
            var levels = Child(audioSet, "audioValue");
            for (int i = 1; i <= 10; i++) Child(Child(levels, "level" + i), "on");
            manager.audioValue = levels.transform;
            manager.btn_Open = Child(canvas, "btn_Open");
            manager.btn_Close = Child(canvas, "btn_Close");
            audioSet.SetActive(false);

            BeldeMexSelfData(canvas);
            BeldeMexPanels(canvas);
            BeldeMexBagAndStore(canvas);
            BeldeMexTilePopup(canvas);
            BeldeMexChat(canvas);
            BeldeMexAttack(canvas);
            BeldeMexStore(canvas);
            BeldeMexBooks(canvas);
            BeldeMexMyInfo(canvas);
        }

        /// <summary>The attack quiz: questions, word drills, results (its own file).</summary>
        static partial void BeldeMexAttack(GameObject canvas);
        /// <summary>Store, bag and props beyond what BeldeMexBagAndStore builds (its own file).</summary>
        static partial void BeldeMexStore(GameObject canvas);
        /// <summary>The textbook chooser and unlock panels (its own file).</summary>
        static partial void BeldeMexBooks(GameObject canvas);
        /// <summary>"My info" (its own file).</summary>
        static partial void BeldeMexMyInfo(GameObject canvas);

        /// <summary>Energy, gems, self buffs, the avatar and the novice guide video.</summary>
        static void BeldeMexSelfData(GameObject canvas)
        {
            var self = Child(canvas, "SelfData", typeof(CanvasGroup), typeof(SelfDataManager), typeof(SelfAssetsCtrl), typeof(SelfBuffsCtrl));
            Child(self, "headImage", typeof(RawImage));
            Child(self, "energyImage", typeof(Image));
            Child(self, "energyText", typeof(Text));
            Child(self, "gemImage", typeof(Image));
            Child(self, "gemText", typeof(Text));
            Child(self, "buffImage", typeof(Image)).SetActive(false);
            Child(Child(self, "Buffs"), "buffPrefab", typeof(Image), typeof(TooltipTrigger)).SetActive(false);
            var video = Child(canvas, "NoviceVideo", typeof(MediaPlayer), typeof(NoviceguidanceVideoCtrl));
            video.GetComponent<NoviceguidanceVideoCtrl>().mediaPlayer = video.GetComponent<MediaPlayer>();
            Child(video, "closeBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => video.SetActive(false));
            video.SetActive(false);
        }

        /// <summary>The sign-in reward, system messages, tips, attack result, questions and the side menu.</summary>
        static void BeldeMexPanels(GameObject canvas)
        {
            var reward = Child(canvas, "SHReward", typeof(SHReward));
            var panel = Child(reward, "RewardPanel");
            Child(panel, "title", typeof(Text)).GetComponent<Text>().text = "每日签到";
            var days = Child(panel, "Days");
            for (int i = 1; i <= 7; i++) Child(days, "day" + i).SetActive(false);
            Child(panel, "closeBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => panel.SetActive(false));
            panel.SetActive(false);

            var msg = Child(canvas, "SHSystemMessage", typeof(CanvasGroup), typeof(SHSystemMessage));
            Hide(msg.GetComponent<CanvasGroup>());
            Child(msg, "noContentObj", typeof(Text)).GetComponent<Text>().text = "暂无消息";
            var msgList = Child(msg, "list");
            Child(msgList, "messagePrefab", typeof(SHSystemMsgItem));
            Child(msgList, "diaMsgPrefab", typeof(SHSystemMsgItem));
            Child(msg, "closeButton", typeof(Button));

            var tip = Child(canvas, "SHTipManager", typeof(CanvasGroup), typeof(SHTipManager));
            Hide(tip.GetComponent<CanvasGroup>());
            Child(tip, "titleText", typeof(Text));
            Child(tip, "contentText", typeof(Text));
            Child(tip, "closeButton", typeof(Button));
            Child(tip, "okBtnObj", typeof(Button));

            Hide(Child(canvas, "AttackResultCtrl", typeof(CanvasGroup), typeof(AttackResultCtrl)).GetComponent<CanvasGroup>());
            Hide(Child(canvas, "QuestionManager", typeof(CanvasGroup), typeof(QuestionManager)).GetComponent<CanvasGroup>());

            var content = Child(canvas, "UIContentManager", typeof(CanvasGroup), typeof(UIContentManager));
            Child(Child(content, "taskBtnTf"), "selected").SetActive(false);
            ButtonTo(content, "msgBtn", msg.GetComponent<SHSystemMessage>().Show);
            Child(Find(content, "msgBtn"), "msgRedPointObj").SetActive(false);

            var androidTest = Child(canvas, "AndroidTest", typeof(AndroidTest));
            Child(androidTest, "inputField", typeof(TMP_InputField));
            Child(androidTest, "okBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(androidTest.GetComponent<AndroidTest>().onOkButtonClicked);
        }

        /// <summary>The bag (template item first in Box, the empty-bag sign first in Box's parent) and the store.</summary>
        static void BeldeMexBagAndStore(GameObject canvas)
        {
            var bag = Child(canvas, "SHBag", typeof(SHBagManager));
            var bagContent = Child(Child(bag, "list", typeof(ScrollRect)), "Content");
            Child(bagContent, "Empty");
            Child(Child(bagContent, "Box"), "PropItem", typeof(SHPropItem)).SetActive(false);
            var bagStop = Child(bag, "Stop");
            Child(bagStop, "fail").SetActive(false);
            Child(bagStop, "tip").SetActive(false);
            bagStop.SetActive(false);
            Child(bag, "CancelBtn", typeof(Button)).SetActive(false);
            Child(bag, "UsePropIcon", typeof(Image), typeof(SHFllowMove)).SetActive(false);

            var store = Child(canvas, "SHStore", typeof(SHStoreManager));
            Child(Child(Child(store, "list", typeof(ScrollRect)), "Box"), "PropItem", typeof(SHPropItem)).SetActive(false);
            var storeStop = Child(store, "Stop");
            Child(storeStop, "fail").SetActive(false);
            Child(storeStop, "tip").SetActive(false);
            storeStop.SetActive(false);
        }

        /// <summary>The tile popup (a UI Widget, closed at start) with its info, buttons and phrase list.</summary>
        static void BeldeMexTilePopup(GameObject canvas)
        {
            var popup = Child(canvas, "ChunkClickDialogue", typeof(CanvasGroup), typeof(ChunkClickDialogue), typeof(ChunkDialogueInfo));
            Hide(popup.GetComponent<CanvasGroup>());
            var dialogue = popup.GetComponent<ChunkClickDialogue>();
            dialogue.m_Canvas = canvas.GetComponent<Canvas>();
            dialogue.rect = (RectTransform)popup.transform;
            dialogue.rect.sizeDelta = new Vector2(400, 300);
            foreach (var name in new[] { "attackBtn", "buyBtn", "upgradeBtn" })
            {
                var button = Child(popup, name, typeof(Button));
                Child(button, "unavailable").SetActive(false);
                if (name != "upgradeBtn") button.GetComponent<Button>().onClick.AddListener(dialogue.OnAttackClickEvent);
            }
            var owner = Child(popup, "owner");
            Child(owner, "ownerImage", typeof(RawImage));
            Child(popup, "ownerText", typeof(Text));
            Child(popup, "desicText", typeof(Text));
            Child(popup, "desicImage", typeof(Image));
            Child(Child(Child(popup, "hpRow"), "hpBar"), "hpImage", typeof(Image));
            Child(popup, "bloodText", typeof(Text));
            Child(Child(popup, "buffArea"), "buffPrefab", typeof(Image), typeof(TooltipTrigger));
            PhraseList(popup);
        }

        /// <summary>A DialogueCtrl: child 0 the box (layout, phrase list), the phrase template and the switch.</summary>
        static DialogueCtrl PhraseList(GameObject parent)
        {
            var ctrl = Child(parent, "DialogueCtrl", typeof(DialogueCtrl));
            var box = Child(ctrl, "box", typeof(HorizontalLayoutGroup));
            var phrase = Child(Child(box, "list", typeof(ScrollRect)), "diaPrefab", typeof(Button));
            Child(phrase, "text", typeof(TextMeshProUGUI));
            Child(box, "switchBtn", typeof(Button)).GetComponent<Button>().onClick.AddListener(ctrl.GetComponent<DialogueCtrl>().OnSwitch);
            return ctrl.GetComponent<DialogueCtrl>();
        }

        /// <summary>Received chat (PlayerDiaMessageManager) and the send-to-a-player search (PointToPlayerDia).</summary>
        static void BeldeMexChat(GameObject canvas)
        {
            var received = Child(canvas, "PlayerDiaMessageManager", typeof(CanvasGroup), typeof(PlayerDiaMessageManager));
            Hide(received.GetComponent<CanvasGroup>());
            var box = Child(received, "MsgBox");
            var scroll = Child(box, "scrollRect", typeof(ScrollRect));
            var row = Child(scroll, "messagePrefab");
            Child(row, "head");
            Child(row, "msg", typeof(Text));
            Child(row, "time", typeof(Text));
            Child(received, "noContentObj");
            Child(received, "closeButton", typeof(Button));

            var send = Child(canvas, "PointToPlayerDia", typeof(PointToPlayerDia));
            var point = send.GetComponent<PointToPlayerDia>();
            point.inputField = Child(send, "inputField", typeof(InputField)).GetComponent<InputField>();
            point.inputField.gameObject.SetActive(false);
            var list = Child(send, "playerList", typeof(DiaPlayerList));
            var rowTemplate = Child(list, "playerPrefab", typeof(Button));
            Child(rowTemplate, "name", typeof(TextMeshProUGUI));
            list.SetActive(false);
            point.dialogueCtrl = PhraseList(send);
            point.dialogueCtrl.gameObject.SetActive(false);
            Child(send, "noUserObj").SetActive(false);
            Child(send, "maskObj").SetActive(false);
            Child(send, "cdImage", typeof(Image));
            Set(canvas.transform.Find("UIContentManager").GetComponent<UIContentManager>(), "sendToPlayerDia", point);
        }
    }
}
