/*
 * Checks PKMain's header and profile card against the test server: the login's name and portrait,
 * a nickname change, a password change and a profile-photo upload. LogInToPKMain takes a setUp
 * callback that shapes the server-side user before the login. Restart followed by LogInAs proves
 * that a change was stored on the server and did not only live in the UI. Portrait checks compare
 * textures by reference with WebTools.UserPortrait, the one texture that all the screens must
 * share.
 */
using System;
using System.IO;
using System.Reflection;
using ProgramServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Issue 4: PKMain's header and profile card, nickname, password and profile photo.</summary>
    public class PKMainProfileTests : GameTest
    {
        const string Profile = "Canvas/PKProfile";
        const string Photo = "Canvas/HeadportraitPanel";
        /// <summary>
        /// A user whose School is set to ToC gets the rename bar and no password tab on the profile
        /// card.
        /// </summary>
        const string ToC = "AI智学馆(zallerel)";

        /// <summary>
        /// Reads the texture shown by the Icon child of a head object.
        /// </summary>
        static Texture Icon(string head) => Obj(head + "/Icon").GetComponent<RawImage>().texture;

        [Fact]
        public void HeaderAndProfileCardShowTheLoginsPortraitAndName()
        {
            // The avatar is 32 by 48, so a header icon 48 high shows that the uploaded picture
            // itself was decoded and used.
            var avatar = new Texture2D(32, 48).EncodeToPNG();
            string account = LogInToPKMain(setUp: u => { u.Username = "小红"; u.Avatar = avatar; });

            Assert.Equal("小红", Text("Canvas/PKMainManager/Head_Main/Name"));
            Assert.Equal(48, Icon("Canvas/PKMainManager/Head_Main").height);
            Do("click Canvas/PKMainManager/Head_Main");
            Wait(0.1f);
            Assert.Equal("小红", Text(Profile + "/PKSelfDataBar/data_Name_CN"));
            Assert.Equal(account, Text(Profile + "/PKSelfDataBar/data_ID"));
            // Assert.Same requires the card to use the very texture object that
            // WebTools.UserPortrait holds, not a copy.
            Assert.Same(WebTools.UserPortrait, Icon(Profile + "/PKSelfDataBar/_head"));
            // A school (ToB) account gets the tabs and no rename bar.
            Assert.True(Active(Profile + "/PKRadioBtn/Tab_Password"));
            Assert.False(Active(Profile + "/NameChangeBar"));
        }

        [Fact]
        public void ANewNicknameIsCheckedSavedShownEverywhereAndKept()
        {
            const string bar = Profile + "/NameChangeBar";
            string account = LogInToPKMain(setUp: u => u.School = ToC);
            Do("click Canvas/PKMainManager/Head_Main");
            Wait(0.1f);
            Assert.False(Active(Profile + "/PKRadioBtn/Tab_Password"));

            // The first nickname is refused with a hint and the bar stays open. The second is
            // typed with spaces around it, yet every label afterwards shows it without them. The
            // bar closes once the save succeeds.
            Do($"type {bar}/inputField 笨蛋");
            Do($"call {bar} NameChangeBar.Click");
            Assert.Equal("昵称包含敏感词", Text(bar + "/Bar_Hint"));
            Do($"type {bar}/inputField  小明明 ");
            Do($"call {bar} NameChangeBar.Click");
            Assert.True(Until(() => !Active(bar)));

            foreach (var label in new[] { "Canvas/PKMainManager/Head_Main/Name", Profile + "/PKSelfDataBar/data_Name_CN", Profile + "/PKSelfDataBar/_head/Name" })
                Assert.Equal("小明明", Text(label));
            // After a restart, the nickname is read from the new login's reply data. This shows it
            // was saved on the server.
            Restart();
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Data.loginData != null));
            Assert.Equal("小明明", Data.loginData.data.username);
        }

        [Fact]
        public void ANewPasswordWorksAtTheNextLoginAndTheOldOneNoLonger()
        {
            const string page = Profile + "/UpdateUserPassword";
            string account = LogInToPKMain();
            Do("click Canvas/PKMainManager/Head_Main");
            Wait(0.1f);
            Do($"click {Profile}/PKRadioBtn/Tab_Password");
            Wait(0.5f);
            Assert.False(Active(page + "/Bar_Hint")); // opening the page changes and revokes nothing (M3)

            // userName takes the new password and passWord its repeat. A mismatch is refused with
            // a hint before the change goes through.
            Do($"type {page}/userName new12345");
            Do($"type {page}/passWord new12346");
            Do($"call {page} UpdateUserPassword.Click");
            Assert.Equal("两次输入的密码不一致", Text(page + "/Bar_Hint"));
            Do($"type {page}/passWord new12345");
            Do($"call {page} UpdateUserPassword.Click");
            Assert.True(Until(() => Text(page + "/Bar_Hint") == "修改成功"));

            // After a restart, the old password gets the wrong-account-or-password hint, and only
            // the new one reaches the loading panel.
            Restart();
            LogInAs(account, "abc12345");
            Assert.True(Until(() => Text("Canvas/PKLogin/Bar_Hint") == "账号或密码错误"));
            LogInAs(account, "new12345");
            Assert.True(Until(() => Active("Canvas/LoadingPanel")));
        }

        [Fact]
        public void APhotoFromTheAlbumIsCroppedUploadedShownAndServed()
        {
            string account = LogInToPKMain();
            Do("click Canvas/PKMainManager/Head_Main");
            Wait(0.1f);
            Do($"click {Profile}/PKSelfDataBar/HeadChangeBar");

            // No camera here: the panel says so and closes.
            Do($"call {Photo} HeadportraitPanelCtrl.DoOpenCamera");
            Assert.True(Until(() => Active("Canvas/PKHint")));
            Assert.Equal("检测到没有摄像头，请检查设备。", Text("Canvas/PKHint/Hint/Text"));
            Do("click Canvas/PKHint/Buttons/Ok");
            Assert.False(Active(Photo));

            // The Win32 open-file dialog exists only on Windows ...
            Do($"click {Profile}/PKSelfDataBar/HeadChangeBar");
            // The failure arrives wrapped in TargetInvocationException, so Do's call command
            // invokes the method through reflection.
            var ex = Assert.Throws<TargetInvocationException>(() => Do($"call {Photo} HeadportraitPanelCtrl.OpenPhoto"));
            Assert.IsAssignableFrom<DllNotFoundException>(ex.InnerException);
            // ... so the test gives its answer, a picture file, to the panel's loader as the dialog would.
            string file = Path.Combine(DataDir, "me.png");
            File.WriteAllBytes(file, new Texture2D(40, 30).EncodeToPNG());
            // The private coroutine Load is started by name with the file path. It opens the
            // cropper and shows the 40-pixel-wide picture in the album view.
            Obj(Photo).GetComponent<HeadportraitPanelCtrl>().StartCoroutine("Load", file);
            Assert.True(Until(() => ImageCropperNamespace.ImageCropper.Instance.IsOpen));
            Assert.Equal(40, Obj(Photo + "/photoAlbumObj/photoAlbumRawImage").GetComponent<RawImage>().texture.width);

            // Completing the crop shows the green done tip and hides the album view. It also
            // points the panel's image and the card's head at WebTools.UserPortrait. The header
            // icon only changes after OnWaitButtonClicked.
            Do("call Canvas/ImageCropper ImageCropper.Complete True");
            Assert.Equal("<color=green>已完成</color>", Text(Photo + "/tipText"));
            Assert.False(Active(Photo + "/photoAlbumObj"));
            Assert.Same(WebTools.UserPortrait, Obj(Photo + "/userImage").GetComponent<RawImage>().texture);
            Assert.Same(WebTools.UserPortrait, Icon(Profile + "/PKSelfDataBar/_head"));
            Do($"call {Photo} HeadportraitPanelCtrl.OnWaitButtonClicked");
            Assert.Same(WebTools.UserPortrait, Icon("Canvas/PKMainManager/Head_Main"));

            // The avatar URL from the login data is fetched back, and its size must equal the
            // cropped portrait. Server.State is locked while it is read, as the server also uses
            // it.
            var served = WebTools.GetHeadTexture(Data.loginData.data.avatar);
            Assert.Equal((WebTools.UserPortrait.width, WebTools.UserPortrait.height), (served.width, served.height));
            lock (Server.State) Assert.NotNull(Server.State.Users[account].Avatar);
        }
    }
}
