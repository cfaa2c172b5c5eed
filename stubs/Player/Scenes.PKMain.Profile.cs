// PKMain's header and profile card: PKMainManager with the head (Head_Main), the profile card
// (PKProfile: tabs PKRadioBtn, personal data PKSelfDataBar, NameChangeBar, UpdateUserPassword), the
// photo panel (HeadportraitPanelCtrl) with the ImageCropper, the CoreEngine (session time, dialogs)
// and PKHint. Buttons that only show or hide a panel carry that listener here, as the scene file would.
using System.Linq;
using ImageCropperNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static partial class Scenes
    {
        /// <summary>A head (HeadRoot): child 0 holds the RawImage, child 1 the name.</summary>
        static GameObject Head(GameObject parent, string name)
        {
            var head = Child(parent, name, typeof(HeadRoot), typeof(Button));
            Child(head, "Icon", typeof(RawImage));
            Child(head, "Name", typeof(TextMeshProUGUI));
            return head;
        }

        static void Opens(GameObject button, GameObject panel, bool show = true)
            => (button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick.AddListener(() => panel.SetActive(show));

        static GameObject PasswordField(GameObject parent, string name)
        {
            var field = Child(parent, name, typeof(CanHideInputField));
            var eye = Child(field, "Eye", typeof(Button));
            Child(eye, "NoPassword").SetActive(false);
            Child(eye, "Password");
            return field;
        }

        static partial void PKMainProfile(GameObject canvas)
        {
            var main = Child(canvas, "PKMainManager", typeof(PKMainManager));
            var headMain = Head(main, "Head_Main");
            Set(main.GetComponent<PKMainManager>(), "Head_Main", headMain.GetComponent<HeadRoot>());
            Child(main, "Glod_text", typeof(Text));

            // The profile card, opened from the header.
            var profile = Child(canvas, "PKProfile");
            Opens(headMain, profile);
            Opens(Child(profile, "Btn_Close", typeof(Button)), profile, false);

            var self = Child(profile, "PKSelfDataBar", typeof(PKSelfDataBar));
            var selfHead = Head(self, "_head");
            Set(self.GetComponent<PKSelfDataBar>(), "_head", selfHead.GetComponent<HeadRoot>());
            foreach (var n in new[] { "data_Name_CN", "data_Name_EN", "data_ID", "data_Bron" }) Child(self, n, typeof(TextMeshProUGUI));
            var changeHead = Child(self, "HeadChangeBar", typeof(Button));

            var password = Child(profile, "UpdateUserPassword", typeof(UpdateUserPassword));
            Child(password, "Bar_Hint", typeof(Text)).SetActive(false);
            Child(password, "Icon_image", typeof(RawImage));
            PasswordField(password, "userName");
            PasswordField(password, "passWord");
            password.SetActive(false);

            var rename = Child(profile, "NameChangeBar", typeof(NameChangeBar));
            Child(rename, "inputField", typeof(TMP_InputField));
            Child(rename, "mask", typeof(Mask));
            Child(rename, "Bar_Hint", typeof(TextMeshProUGUI)).SetActive(false);
            Set(rename.GetComponent<NameChangeBar>(), "names", new[] { Find(headMain, "Name"), Find(self, "data_Name_CN"), Find(selfHead, "Name") }
                .Select(g => g.GetComponent<TextMeshProUGUI>()).ToArray());

            // Tabs: personal data, password.
            var tabs = Child(profile, "PKRadioBtn", typeof(PKRadioBtn));
            var pages = new[] { self, password };
            var buttons = new System.Collections.Generic.List<Button>();
            for (int i = 0; i < pages.Length; i++)
            {
                var page = pages[i];
                var b = Child(tabs, i == 0 ? "Tab_Info" : "Tab_Password", typeof(Button)).GetComponent<Button>();
                b.onClick.AddListener(() => { foreach (var p in pages) p.SetActive(p == page); });
                buttons.Add(b);
            }
            Set(tabs.GetComponent<PKRadioBtn>(), "BtnList", buttons);
            Set(tabs.GetComponent<PKRadioBtn>(), "nameChangeBar", rename);
            profile.SetActive(false);

            // The photo panel, opened from the profile card's head.
            var photo = Child(canvas, "HeadportraitPanel", typeof(HeadportraitPanelCtrl));
            Opens(changeHead, photo);
            Child(photo, "userImage", typeof(RawImage));
            var cameraView = Child(photo, "CameraView");
            Child(cameraView, "image_userIcon", typeof(RawImage));
            Child(cameraView, "mask");
            Child(photo, "tipText", typeof(TextMeshProUGUI));
            foreach (var n in new[] { "takePhotoButtonObj", "photoAlbumButtonObj", "okButtonObj", "exitButtonObj", "waitButtonObj" })
                Child(photo, n, typeof(Button));
            Child(photo, "screenShotArea");
            Child(Child(photo, "photoAlbumObj"), "photoAlbumRawImage", typeof(RawImage));
            Find(photo, "photoAlbumObj").SetActive(false);
            Set(photo.GetComponent<HeadportraitPanelCtrl>(), "userImage1", Find(selfHead, "Icon").GetComponent<RawImage>());
            photo.SetActive(false);
            Child(canvas, "ImageCropper", typeof(ImageCropper));

            var hint = Child(canvas, "PKHint", typeof(PKHint));
            Child(Child(hint, "Hint"), "Text", typeof(TextMeshProUGUI));
            var hintButtons = Child(hint, "Buttons");
            Child(hintButtons, "Ok", typeof(Button));
            Child(hintButtons, "Cancel", typeof(Button));

            Root("CoreEngine", typeof(CoreEngine));
        }
    }
}
