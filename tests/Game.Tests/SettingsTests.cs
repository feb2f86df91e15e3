/*
 * Exercises the settings popup: what it draws, how its sliders and toggles are saved and loaded
 * back, the account link and logout buttons, outside links, coupons and a language switch. Popup
 * loads the prefab under the popup canvas, draws it and runs the frame loop. The helpers read
 * child objects by path, press a touch slider at a fraction of its length and read the slider
 * value the popup then shows. Many buttons only write a line to the console, so several checks
 * search the captured output.
 */
using DCCore.Auth;
using DCCore.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : GameTest
    {
        private static UISettingsPopup Popup()
        {
            UISettingsPopup popup = Load<UISettingsPopup>("Prefabs/Popup/UISettingsPopup");
            popup.DrawPopup();
            Run();
            return popup;
        }

        /// <summary>
        /// Looks up a localized string, so the expected texts follow the string bag instead of
        /// fixed words.
        /// </summary>
        private static string S(string key) { return LogicDataManager.Instance.StringBagStorage.GetString(key); }

        private static bool Shown(Component popup, string path) { return popup.transform.FindChild(path).gameObject.activeSelf; }

        /// <summary>
        /// Simulates a touch at the given fraction along the slider, and the popup applies the
        /// matching setting.
        /// </summary>
        private static void Touch(Component popup, string slider, float value) { popup.transform.FindChild(slider).GetComponent<UITouchSlider>().OnTouch(value); }

        /// <summary>
        /// The inner m_slider holds the value the popup set after the touch, which can differ from
        /// the raw touch position.
        /// </summary>
        private static float Slider(Component popup, string slider) { return popup.transform.FindChild(slider + "/m_slider").GetComponent<Slider>().value; }

        [Fact]
        public void DrawingShowsTheVersionTheHelperIdAndTheGuestsButtons()
        {
            StartAs("guest-hero");
            UISettingsPopup popup = Popup();

            // The version line joins the localized label and the client version with " : ".
            Assert.Equal(S("static_clientversion") + " : 1.0.0", Text(popup, "m_textClientVersion"));
            Assert.Equal("HERO1001", Text(popup, "m_textUserUid"));
            Assert.False(Shown(popup, "m_objectTempLogoutButton"));
            Assert.False(Shown(popup, "m_objectLogoutButton"));
            Assert.Equal(S("button_enablegoogleplaylogin"), Text(popup, "m_textGoogleLogin"));
            Assert.Equal(S("static_languagecode_en"), Text(popup, "m_textCurrentLanguage"));
            // The first language button has the selected sprite, in line with English as the
            // current language.
            Assert.Equal("m_spriteSelectedLanguage", popup.transform.FindChild("m_imageListLanguageButton1").GetComponent<Image>().sprite.name);
            // Levels sit at 0, 0.5 and 1 on the slider, so 0.5 is level 1.
            Assert.Equal(0.5f, Slider(popup, "m_touchSliderGraphic"));
        }

        [Fact]
        public void TheSettingsAreKeptAcrossAStart()
        {
            StartAs("guest-hero");
            UISettingsPopup popup = Popup();
            // A touch at 0.2 on BGM reads back as 0, and after the restart the BGM volume is 0
            // while SFX stays at 1.
            Touch(popup, "m_touchSliderBGM", 0.2f);
            // 0.9 snaps to graphic level 2, which sets 60 frames per second at once.
            Touch(popup, "m_touchSliderGraphic", 0.9f);
            Touch(popup, "m_touchSliderAllNotification", 0.5f);
            popup.OnClickClearVibrationButton();
            // Notification type 3 is turned off while type 4 stays on, and after the restart its
            // checkbox shows the disabled sprite.
            popup.OnClickNotificationSettingButton(3);
            Assert.Equal(0f, Slider(popup, "m_touchSliderBGM"));
            Assert.Equal(60, Application.targetFrameRate);
            // The button sound is written to the console.
            Assert.Contains("[audio] Sounds/bt_smallButton", Output.ToString());

            // Restart keeps PlayerPrefs, so the values checked below have to have been saved and
            // loaded back.
            Restart();
            popup = Popup();

            Assert.Equal(0, SoundManager.Instance.BGMVolume);
            Assert.Equal(1, SoundManager.Instance.SFXVolume);
            Assert.Equal(2, UISettingsPopup.GraphicLevel);
            Assert.Equal(S("graphic_best"), Text(popup, "m_textGraphic"));
            Assert.True(UISettingsPopup.ClearVibration);
            Assert.False(UISettingsPopup.ComboFailedVibration);
            Assert.False(UISettingsPopup.AllNotification);
            Assert.False(UISettingsPopup.GetNotification((NotificationSystemManager.LocalNotificationType)3));
            Assert.True(UISettingsPopup.GetNotification((NotificationSystemManager.LocalNotificationType)4));
            Assert.Equal("m_spriteDisableCheckBox", popup.transform.FindChild("m_imageListNotification3").GetComponent<Image>().sprite.name);
        }

        /// <summary>
        /// 0.25 lies exactly between levels 0 and 1 and goes to 0; 0.3 is 0.2 from level 1 and 0.3
        /// from level 0, so it goes to 1; 0.76 is 0.24 from level 2 and 0.26 from level 1, so it
        /// goes to 2. The levels give 30, 45 and 60 frames per second.
        /// </summary>
        [Theory]
        [InlineData(0.25f, 0, 30)]
        [InlineData(0.3f, 1, 45)]
        [InlineData(0.76f, 2, 60)]
        public void TheGraphicSliderSnapsToTheNearestLevelWithTiesGoingLower(float touched, int level, int frameRate)
        {
            StartAs("guest-hero");
            UISettingsPopup popup = Popup();
            // The level is first set away from the expected one, so a pass shows that the touch
            // changed it.
            UISettingsPopup.GraphicLevel = level == 0 ? 2 : 0;
            Touch(popup, "m_touchSliderGraphic", touched);

            Assert.Equal(level, UISettingsPopup.GraphicLevel);
            Assert.Equal(frameRate, Application.targetFrameRate);
            Assert.Equal(level * 0.5f, Slider(popup, "m_touchSliderGraphic"));
            // The gauge is 150 wide per level: 0, 150 or 300.
            Assert.Equal(level * 150f, ((RectTransform)popup.transform.FindChild("m_rectTransformGauge")).sizeDelta.x);
        }

        [Fact]
        public void AGuestLinksGoogleAndThenLogsOutBackToTheLoginScene()
        {
            StartAs("guest-hero");
            UISettingsPopup popup = Popup();
            // Copy puts the helper id on the clipboard and shows a short description message.
            popup.OnClickCopyButton();
            Assert.Contains("[Clipboard] HERO1001", Output.ToString());
            Assert.Equal(S("message_clipboardcopied"), Text(UIDescriptionText.Instance, "m_textMessage"));

            // The link button switches the saved platform to kGoogle, changes its label to the
            // disable text and shows the logout button.
            popup.OnClickGooglePlusButton();
            Run();
            Assert.Equal((int)AccountPlatformType.kGoogle, PlatformManager.Instance.SavedPlatformData.platformType);
            Assert.Equal(S("button_disablegoogleplaylogin"), Text(popup, "m_textGoogleLogin"));
            Assert.True(Shown(popup, "m_objectLogoutButton"));

            // Fast mode is set to x3 first so that the logout can be seen putting it back to x1,
            // along with auto play and auto login.
            BottomMenuView.fastMode = BottomMenuView.FastMode.x3;
            // This button logs out here, back to the login scene with the default login button
            // shown.
            popup.OnClickFacebookButton();
            Run();
            Assert.False(PlatformManager.Instance.IsAutoLogin());
            Assert.Equal(BottomMenuView.FastMode.x1, BottomMenuView.fastMode);
            Assert.False(DungeonManager.Instance.AutoPlay);
            Assert.Equal(SceneType.kLoginScene, SceneManager.Instance.CurrentScene);
            Assert.True(Shown(Find<UILogin>(), "m_objectDefaultLoginButton"));
        }

        [Fact]
        public void TheLinksOpenTheirPopUpsAndTheContactMailCarriesTheSixFields()
        {
            StartAs("guest-hero");
            UISettingsPopup popup = Popup();
            popup.OnClickTermsButton();
            popup.OnClickPrivacyPolicyButton();
            popup.OnClickNoticeButton();
            popup.OnClickCafeButton();
            popup.OnClickGoogleGameCenter();
            Run();
            // Unregister only shows the not-available description message.
            popup.OnClickUnregisterButton();
            Assert.Equal(S("message_Thisfunctionnotavailable"), Text(UIDescriptionText.Instance, "m_textMessage"));
            popup.OnClickContactUsButton((int)UISettingsPopup.ContactType.Purchase);
            popup.OnClickContactUsButton((int)UISettingsPopup.ContactType.Error);
            // Count is passed as well, and its mail subject uses the button_contactus_etc label.
            popup.OnClickContactUsButton((int)UISettingsPopup.ContactType.Count);
            string output = Output.ToString();

            Assert.Contains("[LiveOps] popup term", output);
            Assert.Contains("[LiveOps] popup info", output);
            Assert.Contains("[LiveOps] popup notice_cafe", output);
            Assert.Contains("[OpenURL] https://forms.example/contact", output);
            Assert.Contains("[OpenURL] https://community.example/?ref=ingame", output);
            Assert.Contains("[PlayGames] achievements", output);
            // The body fills the contact template with six values: nickname, account type, helper
            // id, client version, operating system and device model.
            string body = string.Format(S("message_contactus_mailmessage"), "hero", "Guest", "HERO1001", "1.0.0", SystemInfo.operatingSystem, SystemInfo.deviceModel);
            // URL escaping turns spaces into "+", so each "+" is replaced with %20 to match the
            // mail link the game builds.
            Assert.Contains("[OpenURL] mailto:support@contact.example?subject=" + WWW.EscapeURL("[" + S("button_contactus_error") + "]").Replace("+", "%20") + "&body=" + WWW.EscapeURL(body).Replace("+", "%20"), output);
            Assert.Contains("subject=" + WWW.EscapeURL("[" + S("button_contactus_etc") + "]").Replace("+", "%20") + "&", output);
        }

        [Fact]
        public void ACouponMustBeLettersAndDigitsAndTheServerTakesAKnownOneOnce()
        {
            StartAs("guest-hero");
            UISettingsPopup popup = Popup();
            popup.OnClickCouponButton();
            // An empty code and one with a hyphen are both refused with the same alert, which has
            // to be closed before the next try.
            foreach (string coupon in new[] { "", "bad-one" })
            {
                popup.OnValueChangedCouponInputField(coupon);
                popup.OnClickCouponViewOkayButton();
                Assert.Equal(S("message_coupondescription4"), Text(Alert(), "m_textMessage"));
                Alert().OnClickOkButton();
            }

            popup.OnValueChangedCouponInputField("WELCOME2026");
            // The same known code is sent twice: the server takes it the first time and answers
            // the second with COUPON_ERROR_USED.
            popup.OnClickCouponViewOkayButton();
            Run();
            popup.OnClickCouponViewOkayButton();
            Run();

            Assert.Contains("CouponUseRequest uid=1001 -> ok", Output.ToString());
            Assert.Contains("CouponUseRequest uid=1001 -> COUPON_ERROR_USED", Output.ToString());
            Assert.False(UIIndicator.IsDisplayed);
        }

        /// <summary>
        /// With bundle_version 0 the switch finds a newer manifest, asks to download it first and
        /// sends two asset-bundle requests; with 2 it sends one. Both rows end with version 2
        /// saved.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(2, false)]
        public void AnotherLanguageDownloadsTheNewBundlesThenSignsInAgainInIt(int bundleVersion, bool newManifest)
        {
            PlayerPrefs.SetInt("bundle_version", bundleVersion);
            StartAs("guest-hero");
            Assert.Equal("Fonts/font_en", FontChanger.CurrentFont.name);
            UISettingsPopup popup = Popup();
            // Language button 2 picks kChineseCn, and its confirmation alert is accepted before
            // Run.
            popup.OnClickLanguageButton(2);
            Alert().OnClickOkButton();
            Run();

            Assert.Equal(newManifest, Alert() != null);
            if (newManifest)
            {
                Assert.Equal(S("message_shoulddownloadnewassetforfirst"), Text(Alert(), "m_textMessage"));
                Alert().OnClickOkButton();
                Run();
                // The download progress sits under an object named temp and shows two of two.
                Assert.Equal("2/2", Text(GameObject.Find("temp").transform.GetChild(0), "m_textCount"));
            }

            Assert.Equal(SupportLanguage.kChineseCn, LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage);
            Assert.Equal("Fonts/font_zh-cn", FontChanger.CurrentFont.name);
            Assert.Equal(2, PlayerPrefs.GetInt("bundle_version", 0));
            // Only the chosen language's font bundle version is saved; the ja entry stays absent.
            Assert.Equal(2, PlayerPrefs.GetInt("bundle_version_font_zh-cn", 0));
            Assert.False(PlayerPrefs.HasKey("bundle_version_font_ja"));
            Assert.Equal(UIType.kLobby, UI.GetCurrentUI().GetUIType());
            // Counts the asset-bundle request lines in the log: there is one more when the
            // manifest was new.
            Assert.Equal(newManifest ? 2 : 1, Output.ToString().Split("AssetBundleRequest uid").Length - 1);
        }
    }
}
