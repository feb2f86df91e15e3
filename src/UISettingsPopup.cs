/*
 * Drives the settings popup. It covers the sound, graphic-level, vibration and notification
 * toggles, account platform login and logout, the support contact mail, coupon entry and the
 * language switch. The player's choices live in static fields backed by PlayerPrefs keys.
 * InitailizeDefaultValue loads them, and the static properties write each change straight back.
 * DrawPopup then copies that state into the widgets once the popup exists. Widget handlers change
 * the static state first and then redraw the affected widget. A language change may trigger an
 * asset bundle download coroutine before fonts are swapped and the user is logged in again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

using PelbeLor.Library;

using DCCore.Auth;
using DCCore.Network;
using DCCore.Logic;

public class UISettingsPopup : UIPopupBase
{
    /// <summary>
    /// Categories offered by the contact view; the int a contact button passes to
    /// OnClickContactUsButton is cast to this enum, so button values must match these positions.
    /// </summary>
    public enum ContactType
    {
        Error,
        Purchase,
        Etc,
        Recommendations,
        Count
    }

    [SerializeField]
    private TabView m_tabView = null;

    /// <summary>
    /// Index into m_graphicLevelSliderValue and frameRate, so the valid range is 0 to 2; a stored
    /// value outside that range makes setGraphicLevelUI throw.
    /// </summary>
    private static int m_graphicLevel = 0;
    private static bool m_clearVibration = true;
    private static bool m_comboFailedVibration = false;
    /// <summary>
    /// Master notification switch, kept separate from the per-type flags in m_notificationArray.
    /// </summary>
    private static bool m_allNotification = true;
    /// <summary>
    /// Per-type local notification flags indexed by the LocalNotificationType value; it stays null
    /// until InitailizeDefaultValue runs, so GetNotification and SetNotification need that call
    /// first.
    /// </summary>
    public static bool[] m_notificationArray = null;

    /// <summary>
    /// Slider positions for graphic levels 0, 1 and 2; a touch is snapped to the nearest of these
    /// by GetNearValue.
    /// </summary>
    private float[] m_graphicLevelSliderValue = new float[] { 0f, 0.5f, 1f };
    /// <summary>
    /// Target frame rate per graphic level: level 0 gives 30, level 1 gives 45 and level 2 gives
    /// 60.
    /// </summary>
    private List<int> frameRate = new List<int>() { 30, 45, 60 };

    [SerializeField]
    private Text m_textClientVersion = null;

    [SerializeField]
    private Text m_textUserUid = null;
    [SerializeField]
    private Text m_textUserUidShadow = null;

    [SerializeField]
    private GameObject m_objectChangePlatformButtons = null;
    [SerializeField]
    private GameObject m_objectLogoutButton = null;
    [SerializeField]
    private GameObject m_objectGoogleButton = null;
    [SerializeField]
    private GameObject m_objectContactView = null;

    [SerializeField]
    private Text m_textGoogleLogin = null;
    [SerializeField]
    private Text m_textFacebookLogin = null;

    [SerializeField]
    private Image m_imageGoogleLogin = null;
    [SerializeField]
    private Image m_imageFacebookLogin = null;

    [SerializeField]
    private Sprite m_spriteEnableGoogleLogin = null;
    [SerializeField]
    private Sprite m_spriteDisableGoogleLogin = null;

    [SerializeField]
    private Sprite m_spriteEnableFacebookLogin = null;
    [SerializeField]
    private Sprite m_spriteDisableFacebookLogin = null;

    [SerializeField]
    private Image m_imageGameCenter = null;

    [SerializeField]
    private Sprite m_spriteGoogleGameCenter = null;
    [SerializeField]
    private Sprite m_spriteAppleGameCenter = null;

    [SerializeField]
    private UITouchSlider m_touchSliderBGM = null;
    [SerializeField]
    private UITouchSlider m_touchSliderSFX = null;
    [SerializeField]
    private UITouchSlider m_touchSliderGraphic = null;
    [SerializeField]
    RectTransform m_rectTransformGauge = null;
    [SerializeField]
    Text m_textGraphic = null;

    [SerializeField]
    private Sprite m_spriteEnableCheckBox = null;
    [SerializeField]
    private Sprite m_spriteDisableCheckBox = null;

    [SerializeField]
    Image m_imageClearVibration = null;
    [SerializeField]
    Image m_imageComboFailedVibration = null;

    [SerializeField]
    private UITouchSlider m_touchSliderAllNotification = null;
    [SerializeField]
    private List<Image> m_imageListNotification = null;

    [SerializeField]
    private GameObject m_objectTempLogoutButton = null;

    [SerializeField]
    private GameObject m_objectCouponbutton = null;
    [SerializeField]
    private GameObject m_objectCouponView = null;
    [SerializeField]
    private InputField m_inputFieldCoupon = null;

    [SerializeField]
    private GameObject m_objectChangeLanguageView = null;
    [SerializeField]
    private List<Image> m_imageListLanguageButton = null;
    [SerializeField]
    private Text m_textCurrentLanguage = null;
    [SerializeField]
    private Text m_textCurrentLanguageShadow = null;

    [SerializeField]
    private Sprite m_spriteSelectedLanguage = null;
    [SerializeField]
    private Sprite m_spriteUnselectedLanguage = null;

    /// <summary>
    /// Created lazily by drawAssetBundleDownloadUI on the first progress report that flags a new
    /// version, then reused for later reports.
    /// </summary>
    private UILoadingSceneDownload m_downloadUI = null;
    /// <summary>
    /// Set by the download UI's task-done action; loadAssetBundle polls it to know when the
    /// download screen has finished.
    /// </summary>
    private bool m_isDownloadDone = false;

    private void OnEnable()
    {
        // PlatformChanged is static, so the handler is added here and removed in OnDisable;
        // otherwise the event would keep calling into a disabled or destroyed popup.
        PlatformManager.PlatformChanged += this.setButtonUIs;
    }

    private void OnDisable()
    {
        PlatformManager.PlatformChanged -= this.setButtonUIs;
    }

    /// <summary>
    /// Fills every widget from the current static settings and singletons. setSliderSettingUI
    /// subscribes the slider handlers, so a second call on the same instance would make each slider
    /// event run its handler twice.
    /// </summary>
    public void DrawPopup()
    {
        SetTempLogoutButton();

        setButtonUIs();
        setClientVersion();
        setUserUid();

        setSliderSettingUI();
        setSoundUIs();
        setGraphicLevelUI();

        setDefaultVibrationSelectionButtons();

        setAllNotification();
        setDefaultNotificationSelectionButtons();

        m_tabView.Initialize(true);

        setPlatformLoginButtons();

        setCurrentLanguage();
    }

    /// <summary>
    /// Closes the innermost open sub-view first, coupon and then contact, and returns true to mark
    /// the back press as consumed; only when neither is open does the base popup handle it.
    /// </summary>
    public override bool OnBackPressed()
    {
        if (m_objectCouponView.activeSelf)
        {
            this.m_objectCouponView.SetActive(false);
            return true;
        }

        if (m_objectContactView.activeSelf)
        {
            this.m_objectContactView.SetActive(false);
            return true;
        }

        return base.OnBackPressed();
    }

    /// <summary>
    /// Setter persists immediately under "setting_graphiclevel" but does not touch the frame rate;
    /// setGraphicLevelUI applies that.
    /// </summary>
    public static int GraphicLevel
    {
        get
        {
            return m_graphicLevel;
        }
        set
        {
            m_graphicLevel = value;
            PlayerPrefs.SetInt("setting_graphiclevel", m_graphicLevel);
        }
    }

    /// <summary>
    /// The bool settings below are stored as 1 or 0, and InitailizeDefaultValue reads them back by
    /// comparing with 1.
    /// </summary>
    public static bool ClearVibration
    {
        get
        {
            return m_clearVibration;
        }
        set
        {
            m_clearVibration = value;
            PlayerPrefs.SetInt("setting_clearvibration", m_clearVibration ? 1 : 0);
        }
    }

    public static bool ComboFailedVibration
    {
        get
        {
            return m_comboFailedVibration;
        }
        set
        {
            m_comboFailedVibration = value;
            PlayerPrefs.SetInt("setting_combofailedvibration", m_comboFailedVibration ? 1 : 0);
        }
    }

    public static bool AllNotification
    {
        get
        {
            return m_allNotification;
        }
        set
        {
            m_allNotification = value;
            PlayerPrefs.SetInt("setting_allnotification", m_allNotification ? 1 : 0);
        }
    }

    /// <summary>
    /// Throws if m_notificationArray is still null or if the type's value is 9 or more.
    /// </summary>
    public static bool GetNotification(NotificationSystemManager.LocalNotificationType type)
    {
        return m_notificationArray[(int)type];
    }
    
    /// <summary>
    /// The PlayerPrefs key uses the enum name, for example "setting_notification_" followed by the
    /// type's ToString(), so renaming an enum member orphans its stored value.
    /// </summary>
    public static void SetNotification(NotificationSystemManager.LocalNotificationType type, bool enable)
    {
        m_notificationArray[(int)type] = enable;
        PlayerPrefs.SetInt(string.Format("setting_notification_{0}", type.ToString()), enable ? 1 : 0);
    }

    /// <summary>
    /// Loads all settings from PlayerPrefs with defaults: graphic level 1, both vibrations off, all
    /// notifications on, and every per-type flag on.
    /// </summary>
    public static void InitailizeDefaultValue()
    {
        m_graphicLevel = PlayerPrefs.GetInt("setting_graphiclevel", 1);
        setQualitySettins();

        m_clearVibration = 1 == PlayerPrefs.GetInt("setting_clearvibration", 0);
        m_comboFailedVibration = 1 == PlayerPrefs.GetInt("setting_combofailedvibration", 0);

        m_allNotification = 1 == PlayerPrefs.GetInt("setting_allnotification", 1);

        m_notificationArray = new bool[9];
        for (int i = 0; i < m_notificationArray.Length; ++i)
        {
            // Each slot i is read under the key built from the name of enum value i, matching the
            // keys SetNotification writes.
            m_notificationArray[i] = 1 == PlayerPrefs.GetInt(string.Format("setting_notification_{0}", ((NotificationSystemManager.LocalNotificationType)i).ToString()), 1);
        }
    }

    private static void setQualitySettins()
    {
    }

    /// <summary>
    /// Plays the click sound before DestroyPopup so the sound is queued while the popup still
    /// exists.
    /// </summary>
    public void OnClickCloseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        DestroyPopup();
    }


    /// Maintain view controll
    private void setButtonUIs()
    {
        // The platform type is stored as an int, so the enum is cast for the comparison. Guests
        // have nothing to log out of, so the logout button is hidden for them.
        bool isGuestLogined = (int)AccountPlatformType.kGuestPlayer == TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType;
        m_objectLogoutButton.SetActive(!isGuestLogined);

        setPlatformLoginButtons();
    }
    /// Maintain view controll
    private void setClientVersion()
    {
        // Label text comes from the localized "static_clientversion" string followed by " : " and
        // the version.
        this.m_textClientVersion.text = string.Format("{0} : {1}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("static_clientversion"), ApplicationMain.ClientVersion);
    }

    /// Maintain view controll
    private void setUserUid()
    {
        // The same id goes to the text and its shadow so the two layers stay identical.
        this.m_textUserUid.text = TMonoSingleton<UserManager>.Instance.UserHelperId.ToString();
        this.m_textUserUidShadow.text = TMonoSingleton<UserManager>.Instance.UserHelperId.ToString();
    }

    public void OnClickCopyButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        // Copies the helper id to the clipboard and then confirms with a localized toast message.
        UniClipboard.SetText(TMonoSingleton<UserManager>.Instance.UserHelperId);

        TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_clipboardcopied"));
    }

    public void OnClickTermsButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        // Opens a LiveOps popup by key; the terms, privacy and notice buttons differ only in the
        // key they pass.
        IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("term");
    }

    public void OnClickPrivacyPolicyButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("info");
    }

    public void OnClickNoticeButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("notice_cafe");
    }

    public void OnClickCafeButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        Application.OpenURL("https://community.example/?ref=ingame");
    }

    public void OnClickContactUsButtonOnInformationView()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        this.m_objectContactView.SetActive(true);
    }

    public void OnClickContactViewCloseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        this.m_objectContactView.SetActive(false);
    }

    /// <summary>
    /// Purchase contacts open a web form, while every other type composes a mail through a mailto
    /// URL.
    /// </summary>
    public void OnClickContactUsButton(int type)
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        ContactType cType = (ContactType)type;

        // 견적 경우 Mail 보내지 않고 Google Form으로....
        if (cType == ContactType.Purchase)
        {
            Application.OpenURL("https://forms.example/contact");
        }
        else
        {
            string emailAddress = "support@contact.example";
            // The subject is the localized category name in square brackets, for example "[" +
            // error label + "]".
            string mailSubject = "[" + GetContactTypeString(cType) + "]";
            // The localized format string receives six arguments in this order: nickname, platform
            // name, helper id, client version, OS and device model. The string must use
            // placeholders 0 to 5 for this order.
            string mailBody = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_contactus_mailmessage"), 
                    TMonoSingleton<UserManager>.Instance.Nickname,
                    GetPlatformTypeString((AccountPlatformType)TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType),
                    TMonoSingleton<UserManager>.Instance.UserHelperId,
                    ApplicationMain.ClientVersion,
                    SystemInfo.operatingSystem,
                    SystemInfo.deviceModel
                );

            // Subject and body are escaped separately so characters such as & or ? inside them
            // cannot break the query string.
            Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}",
                emailAddress,
                escapeURL(mailSubject),
                escapeURL(mailBody))
                );
        }
    }

    /// <summary>
    /// Starts from the "etc" label, so Etc, Count and any unlisted value all fall back to it.
    /// </summary>
    string GetContactTypeString(ContactType type)
    {
        string text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_contactus_etc");

        switch(type)
        {
            case ContactType.Error:
                text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_contactus_error");
                break;

            case ContactType.Purchase:
                text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_contactus_purchase");
                break;
                
            case ContactType.Recommendations:
                text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("button_contactus_recommendations");
                break;
        }

        return text;
    }

    /// <summary>
    /// Fixed English names, not localized, go into the support mail; any other platform reads
    /// "Unknown".
    /// </summary>
    string GetPlatformTypeString(AccountPlatformType platformType)
    {
        switch (platformType)
        {
            case AccountPlatformType.kGuestPlayer:
                return "Guest";

            case AccountPlatformType.kFacebook:
                return "Facebook";

            case AccountPlatformType.kGoogle:
                return "Google";

            default:
                return "Unknown";
        }
    }

    /// <summary>
    /// '+' character is not escaped by WWW.EscapeURL()
    /// </summary>
    string escapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// While logged in with Google, the Facebook button acts as a logout. A guest starts a Facebook
    /// login, and a Facebook account gets no action, since its image also has raycasts turned off.
    /// </summary>
    public void OnClickFacebookButton()
    {
        if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kGoogle)
        {
            OnClickLogoutButton();
        }
        else if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kGuestPlayer)
        {
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

            TMonoSingleton<PlatformManager>.Instance.LoginFB(true);
        }
    }


    /// <summary>
    /// Mirror of OnClickFacebookButton: logs out from Facebook, or lets a guest start a Google
    /// login.
    /// </summary>
    public void OnClickGooglePlusButton()
    {
        if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kFacebook)
        {
            OnClickLogoutButton();
        }
        else if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kGuestPlayer)
        {
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

            TMonoSingleton<PlatformManager>.Instance.LoginGoogle(true);
        }
    }

    /// <summary>
    /// First signs out of the provider SDK matching the saved platform, checking that the Facebook
    /// SDK is initialized and logged in before its LogOut.
    /// </summary>
    public void OnClickLogoutButton()
    {
        if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kFacebook)
        {
            if (Facebook.Unity.FB.IsInitialized == true)
            {
                if (Facebook.Unity.FB.IsLoggedIn == true)
                {
                    Facebook.Unity.FB.LogOut();
                }
            }
        }
        else if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kGoogle)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }

        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        // Saved platform data is removed before the scene change so the login scene does not log
        // back in with the old account.
        TMonoSingleton<PlatformManager>.Instance.RemovePlatformData();
        
        UILogin.IsDefaultLoginButtonEnabled = true;
        // DeleteAll erases every PlayerPrefs key, including the setting keys this class writes, so
        // after logout InitailizeDefaultValue returns the defaults.
        PlayerPrefs.DeleteAll();

        // Game speed and auto play live in static or singleton state that survives scene changes,
        // so they are reset by hand here.
        BottomMenuView.fastMode = BottomMenuView.FastMode.x1;

        BottomMenuView.autoPlay = false;
        TMonoSingleton<DungeonManager>.Instance.AutoPlay = false;
        
        TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLoginScene, null, null, true, SceneTransitionAnimationType.kBasic);
    }
    
    public void OnClickUnregisterButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_Thisfunctionnotavailable"));
    }

    /// <summary>
    /// Shows achievements right away when already authenticated; otherwise it configures and
    /// activates the Play Games platform, then authenticates and shows achievements only on
    /// success. A failed authentication does nothing.
    /// </summary>
    public void OnClickGoogleGameCenter()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        if ( Social.localUser.authenticated )
        {
           Social.Active.ShowAchievementsUI();
        }
        else
        {
            // Uses the default builder configuration; Activate makes Play Games the platform
            // behind Social, which the following Authenticate call goes through.
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            GooglePlayGames.PlayGamesPlatform.Activate();

            Social.localUser.Authenticate((bool succees)=>
            {
                if(succees)
                {
                    Social.Active.ShowAchievementsUI();
                }
            });
        }
    }

    /// <summary>
    /// Sets the two login buttons for three cases: Facebook account, Google account, or neither.
    /// The current platform's button gets the disabled sprite and text.
    /// </summary>
    private void setPlatformLoginButtons()
    {
        StringBagStorage sbs = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage;

        // The game center icon gets the Google sprite in every case; the Apple sprite field is not
        // used here.
        m_imageGameCenter.EnableSprite(m_spriteGoogleGameCenter);

        if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kFacebook)
        {
            m_textGoogleLogin.text = sbs.GetString("button_googlelogin");
            m_textFacebookLogin.text = sbs.GetString("button_disablefacebooklogin");

            m_imageGoogleLogin.EnableSprite(m_spriteEnableGoogleLogin);
            m_imageFacebookLogin.EnableSprite(m_spriteDisableFacebookLogin);

            // raycastTarget false keeps the image from receiving clicks, so the active platform's
            // button cannot be pressed.
            m_imageGoogleLogin.raycastTarget = true;
            m_imageFacebookLogin.raycastTarget = false;
        }
        else if (TMonoSingleton<PlatformManager>.Instance.SavedPlatformData.platformType == (int)AccountPlatformType.kGoogle)
        {
            m_textGoogleLogin.text = sbs.GetString("button_disablegoogleplaylogin");
            m_textFacebookLogin.text = sbs.GetString("button_facebooklogin");

            m_imageGoogleLogin.EnableSprite(m_spriteDisableGoogleLogin);
            m_imageFacebookLogin.EnableSprite(m_spriteEnableFacebookLogin);

            m_imageGoogleLogin.raycastTarget = false;
            m_imageFacebookLogin.raycastTarget = true;
        }
        else
        {
            m_textGoogleLogin.text = sbs.GetString("button_enablegoogleplaylogin");
            m_textFacebookLogin.text = sbs.GetString("button_enablefacebooklogin");

            m_imageGoogleLogin.EnableSprite(m_spriteEnableGoogleLogin);
            m_imageFacebookLogin.EnableSprite(m_spriteEnableFacebookLogin);

            m_imageGoogleLogin.raycastTarget = true;
            m_imageFacebookLogin.raycastTarget = true;
        }
    }

    /// <summary>
    /// Move is set to false before subscribing; the handlers below snap the slider to fixed values
    /// and redraw it.
    /// </summary>
    private void setSliderSettingUI()
    {
        m_touchSliderBGM.Move = false;
        m_touchSliderBGM.OnChangedValue += onTouchBGM;

        m_touchSliderSFX.Move = false;
        m_touchSliderSFX.OnChangedValue += onTouchSFX;

        m_touchSliderGraphic.Move = false;
        m_touchSliderGraphic.OnChangedValue += onTouchGraphic;

        m_touchSliderAllNotification.Move = false;
        m_touchSliderAllNotification.OnChangedValue += onTouchAllNotification;
    }

    private void onTouchBGM(float value)
    {
        // The slider is treated as an on/off switch at 0.5: 0.5 gives 0 and 0.51 gives 1. Nothing
        // happens unless the volume actually changes, which avoids repeated click sounds while
        // dragging.
        int newBGMVolume = value <= 0.5f ? 0 : 1;

        if (newBGMVolume != TMonoSingleton<SoundManager>.Instance.BGMVolume)
        {
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
            TMonoSingleton<SoundManager>.Instance.BGMVolume = newBGMVolume;

            setSoundUIs();
        }
    }

    /// <summary>
    /// Values other than exactly 1 show as off, so any fractional volume draws the slider at 0.
    /// </summary>
    private void setSoundUIs()
    {
        m_touchSliderBGM.SetValue(TMonoSingleton<SoundManager>.Instance.BGMVolume == 1 ? 1 : 0);
        m_touchSliderSFX.SetValue(TMonoSingleton<SoundManager>.Instance.SFXVolume == 1 ? 1 : 0);
    }

    void onTouchSFX(float value)
    {
        int newSFXVolume = value <= 0.5f ? 0 : 1;

        if (newSFXVolume != TMonoSingleton<SoundManager>.Instance.SFXVolume)
        {
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
            TMonoSingleton<SoundManager>.Instance.SFXVolume = newSFXVolume;

            setSoundUIs();
        }
    }

    /// <summary>
    /// The level before the change is kept so the click sound and redraw only happen when the level
    /// really changes.
    /// </summary>
    void onTouchGraphic(float value)
    {
        int newLevel = GraphicLevel;
        // Snaps the touch to 0, 0.5 or 1. For example, 0.3 has distances 0.3, 0.2 and 0.7, so it
        // snaps to 0.5 and sets level 1.
        value = GetNearValue(value, m_graphicLevelSliderValue);

        if ( value == 0)
        {
            GraphicLevel = 0;
        }
        else if ( value == 0.5f )
        {
            GraphicLevel = 1;
        }
        else
        {
            GraphicLevel = 2;
        }


        if (newLevel != GraphicLevel)
        {
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

            setGraphicLevelUI();
        }
    }

    /// <summary>
    /// Moves the slider, sizes the gauge, sets the localized label and applies the frame rate for
    /// m_graphicLevel; both the popup draw and a graphic change go through this.
    /// </summary>
    void setGraphicLevelUI()
    {
        m_touchSliderGraphic.SetValue(m_graphicLevelSliderValue[m_graphicLevel]);
        onChangedValueGraphic(m_graphicLevelSliderValue[m_graphicLevel]);

        if ( m_graphicLevel == 0)
        {
            m_textGraphic.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("graphic_lowest");
        }
        else if ( m_graphicLevel == 1)
        {
            m_textGraphic.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("graphic_normal");
        }
        else
        {
            m_textGraphic.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("graphic_best");
        }

        // Unity's target frame rate follows the level through frameRate, for example level 1 gives
        // 45.
        Application.targetFrameRate = frameRate[m_graphicLevel];

        setQualitySettins();
    }

    /// <summary>
    /// The gauge width is twice the distance of its anchored x from the anchor, scaled by the
    /// slider value. With anchoredPosition.x at -150 and value 0.5, the width is 150.
    /// </summary>
    void onChangedValueGraphic(float value)
    {
        m_rectTransformGauge.sizeDelta = new Vector2(Mathf.Abs(m_rectTransformGauge.anchoredPosition.x) * 2 * value, m_rectTransformGauge.sizeDelta.y);
    }

    /// <summary>
    /// Returns the candidate closest to value. Because the comparison is strict, a tie keeps the
    /// earlier entry: 0.25 is equally far from 0 and 0.5 and gives 0. An empty array returns 0.
    /// </summary>
    float GetNearValue(float value, float[] nearValues)
    {
        float diff = float.MaxValue;
        float resultValue = 0;

        for (int i = 0; i < nearValues.Length; ++i)
        {
            float delta = Mathf.Abs(nearValues[i] - value);

            if (delta < diff)
            {
                resultValue = nearValues[i];
                diff = delta;
            }
        }

        return resultValue;
    }

    /// <summary>
    /// The property setter saves the flipped value, and the checkbox is then redrawn from the
    /// stored field.
    /// </summary>
    public void OnClickClearVibrationButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        ClearVibration = !m_clearVibration;

        setCheckBoxUI(m_imageClearVibration, m_clearVibration);
    }

    /// <summary>
    /// EnableSprite comes from the project's own Image helpers; enabled and disabled checkbox
    /// sprites represent true and false.
    /// </summary>
    void setCheckBoxUI(Image checkBoxImage, bool check)
    {
        checkBoxImage.EnableSprite(check ? this.m_spriteEnableCheckBox : this.m_spriteDisableCheckBox, true);
    }

    public void OnClickComboFailedVibrationButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        ComboFailedVibration = !m_comboFailedVibration;

        setCheckBoxUI(m_imageComboFailedVibration, m_comboFailedVibration);
    }

    void setDefaultVibrationSelectionButtons()
    {
        setCheckBoxUI(m_imageClearVibration, m_clearVibration);
        setCheckBoxUI(m_imageComboFailedVibration, m_comboFailedVibration);
    }

    /// <summary>
    /// Values above 0.5 mean on. The setter saves to PlayerPrefs, and setAllNotification then snaps
    /// the slider to exactly 0 or 1.
    /// </summary>
    void onTouchAllNotification(float value)
    {
        bool newAllNotification = value > 0.5f;

        if( AllNotification != newAllNotification )
        {
            TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

            AllNotification = newAllNotification;

            setAllNotification();
        }
    }

    void setAllNotification()
    {
        m_touchSliderAllNotification.SetValue(AllNotification ? 1 : 0);
    }

    /// <summary>
    /// The button index doubles as the notification type and as the index into
    /// m_imageListNotification, so the image list order must follow the enum.
    /// </summary>
    public void OnClickNotificationSettingButton(int index)
    {
        NotificationSystemManager.LocalNotificationType type = (NotificationSystemManager.LocalNotificationType)index;

        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        bool newSetting = !GetNotification(type );
        
        SetNotification(type, newSetting);

        setCheckBoxUI(m_imageListNotification[index], newSetting);
    }


    /// <summary>
    /// Draws one checkbox per image in the list; each image i reads notification type i, so the
    /// list must not be longer than m_notificationArray.
    /// </summary>
    void setDefaultNotificationSelectionButtons()
    {
        for( int i = 0; i < m_imageListNotification.Count; ++i )
        {
            setCheckBoxUI(m_imageListNotification[i], GetNotification((NotificationSystemManager.LocalNotificationType)i));
        }
    }

    /// <summary>
    /// Always hides the temporary logout button; DrawPopup calls this first.
    /// </summary>
    public void SetTempLogoutButton()
    {
        m_objectTempLogoutButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the input each time the view opens so an earlier code is not sent again by accident.
    /// </summary>
    public void OnClickCouponButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        this.m_objectCouponView.SetActive(true);
        this.m_inputFieldCoupon.text = string.Empty;
    }

    public void OnClickCouponViewCloseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        this.m_objectCouponView.SetActive(false);
    }

    public void OnClickCouponViewOkayButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);

        var couponValue = this.m_inputFieldCoupon.text;

        // The pattern accepts letters and digits only, but its * also matches an empty string, so
        // emptiness is checked separately; both cases show the same alert and stop here.
        if (!isValidCouponString(couponValue) || string.IsNullOrEmpty(couponValue))
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_coupondescription4"), false);
            return;
        }

        this.requestRegisterCoupon(couponValue, () =>
        {
        });
    }

    bool isValidCouponString(string text)
    {
        // Anchored at both ends, so one space or symbol anywhere fails the whole code.
        string validationCheckString = @"^[a-zA-Z0-9]*$";
        
        return Regex.IsMatch(text, validationCheckString);
    }

    /// <summary>
    /// Lowercases the text on every edit and again at the end of editing, so the code sent is
    /// always lowercase.
    /// </summary>
    public void OnValueChangedCouponInputField(string text)
    {
        m_inputFieldCoupon.text = text.ToLower();
    }

    public void OnEndEditCouponInputField(string text)
    {
        m_inputFieldCoupon.text = text.ToLower();
    }

    /// <summary>
    /// The loading indicator stays up until the server answers; both success and error hide it, but
    /// only success runs taskDone.
    /// </summary>
    private void requestRegisterCoupon(string coupon, System.Action taskDone)
    {
        UIIndicator.Display(true, true);

        var request = new CouponUseRequest();
        request.coupon = coupon;

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<CouponUseRequest>(request,
            () => {
                if (taskDone != null)
                {
                    taskDone();
                }

                UIIndicator.Display(false, true);
            },
            (RequestErrorType error) => {
                UIIndicator.Display(false, true);
            }
        );
    }

    public void OnClickChangeLanguageButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DCAudioClipBox.GetAudioClip(LobbyAudioClipType.bt_smallButton), null, 1f, -1f, false, 0f);
        m_objectChangeLanguageView.SetActive(!m_objectChangeLanguageView.activeSelf);
    }

    /// <summary>
    /// Calls the toggle handler first, which also plays the click sound and closes the language
    /// list opened by OnClickChangeLanguageButton.
    /// </summary>
    public void OnClickLanguageButton(int index)
    {
        OnClickChangeLanguageButton();

        StringBagStorage stringBag = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage;
        SupportLanguage sl = GetSupportedLanguage(index);

        // Picking the language already in use does nothing; any other choice asks for confirmation
        // first.
        if ( sl != stringBag.CurrentSupportedLanguage)
        {
            PopupViewDelegate viewDelegate = new PopupViewDelegate();
            viewDelegate.ButtonClicked += (int buttonIndex) =>
            {
                // Button 1 is the confirm button of the alert popup; any other button leaves the
                // language unchanged.
                if( buttonIndex == 1)
                {
                    stringBag.CurrentSupportedLanguage = sl;
                    stringBag.ChangeLanguage(stringBag.CurrentSupportedLanguage, true, true);

                    // The font bundle variant must be set before the download so the bundles
                    // fetched match the new language. Fonts are swapped and the user logged in
                    // again only after the download finishes.
                    TMonoSingleton<AssetBundleDownLoader>.Instance.SetFontAssetVariant(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage.GetSupportLanguageVariant());
                    StartCoroutine(assetBundleDownload(() =>
                    {
                        FontChanger.ChangeFontFile(stringBag.CurrentSupportedLanguage);
                        TMonoSingleton<UIDescriptionText>.Instance.ResetFontFiles();
                        TMonoSingleton<UserManager>.Instance.AutoLogin();
                    }));
                }
            };
            
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_changelanguagedescription"), true, viewDelegate);
        }
    }

    /// <summary>
    /// Shows the current language by its localized "static_languagecode_" string and highlights the
    /// button whose index GetSupportedLanguageIndex returns.
    /// </summary>
    private void setCurrentLanguage()
    {
        int index = GetSupportedLanguageIndex(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage);
        
        string languageCode = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetLanguageCode( TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentSupportedLanguage);
        string languageString = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("static_languagecode_{0}", languageCode));

        m_textCurrentLanguage.text = languageString;
        m_textCurrentLanguageShadow.text = languageString;

        for( int i = 0; i<m_imageListLanguageButton.Count; ++i)
        {
            m_imageListLanguageButton[i].EnableSprite(i == index ? m_spriteSelectedLanguage : m_spriteUnselectedLanguage);
        }
    }

    /// <summary>
    /// Maps languages to button positions 0 to 3; any other language, such as kKorean, also gives
    /// 0.
    /// </summary>
    int GetSupportedLanguageIndex(SupportLanguage sl)
    {
        int index = 0;

        switch(sl)
        {
            case SupportLanguage.kJapanese:
                index = 0;
                break;

            case SupportLanguage.kEnglish:
                index = 1;
                break;

            case SupportLanguage.kChineseCn:
                index = 2;
                break;

            case SupportLanguage.kChineseTw:
                index = 3;
                break;
        }

        return index;
    }

    /// <summary>
    /// Reverse of GetSupportedLanguageIndex; any index outside 0 to 3 gives kKorean.
    /// </summary>
    SupportLanguage GetSupportedLanguage(int index)
    {
        SupportLanguage sl = SupportLanguage.kKorean;

        switch(index)
        {
            case 0:
                sl = SupportLanguage.kJapanese;
                break;

            case 1:
                sl = SupportLanguage.kEnglish;
                break;

            case 2:
                sl = SupportLanguage.kChineseCn;
                break;

            case 3:
                sl = SupportLanguage.kChineseTw;
                break;
        }

        return sl;
    }

    /// <summary>
    /// Asks the downloader whether a newer bundle manifest exists. A newer manifest needs the
    /// player's consent and shows the download UI; otherwise Download runs with an empty progress
    /// callback. taskDone runs after either path.
    /// </summary>
    private IEnumerator assetBundleDownload(System.Action taskDone)
    {
        bool existNewAssetBundleVersion = false;

        TMonoSingleton<AssetBundleDownLoader>.Instance.CheckCurrentBundleManifestNewVersion((bool x) =>
        {
            existNewAssetBundleVersion = x;
        });

        // The check reports through a callback, and the flag is read one frame later.
        yield return null;

        if (existNewAssetBundleVersion == true)
        {
            bool destroyedPopup = false;

            /// Shows alert popup to download new asset things ...
            /// 
            PopupViewDelegate viewDelegate = new PopupViewDelegate();
            viewDelegate.ButtonClicked += (int buttonIndex) =>
            {
                destroyedPopup = true;

                PlayerPrefs.SetInt("assetdownload", 1);
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(PlayerPrefs.HasKey("assetdownload") ? TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_shoulddownloadnewasset")
                : TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_shoulddownloadnewassetforfirst"), false, viewDelegate, null, true);

            // Waits until any button of the alert is pressed; the handler also stores
            // "assetdownload", so later prompts use the shorter message.
            while (destroyedPopup == false)
            {
                yield return null;
            }

            // Runs the download with the progress UI and waits until that UI reports it is done.
            yield return StartCoroutine(loadAssetBundle());
            
        }
        else
        {
            yield return StartCoroutine(TMonoSingleton<AssetBundleDownLoader>.Instance.Download((AssetBundleDownLoadProgressInfo info) =>
            {

            }));
        }

        if (taskDone != null)
        {
            taskDone();
        }
    }

    /// <summary>
    /// Waits for Download to finish, then polls m_isDownloadDone every frame, since the download
    /// screen sets it through its own task-done action.
    /// </summary>
    private IEnumerator loadAssetBundle()
    {
        yield return StartCoroutine(TMonoSingleton<AssetBundleDownLoader>.Instance.Download(drawAssetBundleDownloadUI));

        while (true)
        {
            if (this.m_isDownloadDone == true)
            {
                break;
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Progress reports without the new-version flag are ignored, so the UI only appears when
    /// something is actually downloaded.
    /// </summary>
    private void drawAssetBundleDownloadUI(AssetBundleDownLoadProgressInfo info)
    {

        if (info.isNewVersion == true)
        {
            if (null == this.m_downloadUI)
            {
                this.m_downloadUI = GetDownloadUI();
                // When the download screen finishes it hides itself and sets m_isDownloadDone,
                // which ends the wait loop in loadAssetBundle.
                this.m_downloadUI.SetTaskDoneAction(() =>
                {
                    this.m_downloadUI.gameObject.SetActive(false);

                    this.m_isDownloadDone = true;
                });
            }

            this.m_downloadUI.DrawProgress(info.currentProgress, info.currentSize, info.current, info.total);
        }
    }

    /// <summary>
    /// Builds the download screen from a Resources prefab under a new parent object on the UI
    /// layer, raises its canvas and starts its display.
    /// </summary>
    private UILoadingSceneDownload GetDownloadUI()
    {
        var downLoadUIPrefab = Resources.Load<GameObject>("Prefabs/UI/Canvas Download UI");

        GameObject canvasParent = new GameObject("temp");
        canvasParent.layer = LayerMask.NameToLayer("UI");

        /// Changed canvas sorting order from code ...
        /// should modfiy UI to high ...
        /// 
        UILoadingSceneDownload loadingUI = InstantiationHelper.Instantiate<UILoadingSceneDownload>(downLoadUIPrefab, canvasParent.transform, true);

        var rootCanvas = loadingUI.GetComponent<Canvas>();

        // The prefab's root may have no Canvas, so the sorting order is only raised when one
        // exists; 400 puts it above canvases with lower orders.
        if (null != rootCanvas)
        {
            /// TO set highest ui value
            /// 
            rootCanvas.sortingOrder = 400;
        }

        /// Do initialize ui using downloads ...
        /// 
        loadingUI.Initialized();
        // Initialized must run before DisplayDownloadUI so the screen is set up before the tip
        // notice is shown.
        loadingUI.DisplayDownloadUI(DownLoadTipNoticeType.Recent);

        return loadingUI;
    }
}
