/*
 * Runs the client login sequence. It listens to the platform manager's join and login events,
 * handles their failures with alert popups, retries or app quit, and after a successful login
 * fetches the player's data from the server in a fixed chain of requests. Each request starts from
 * the previous one's success callback, and any step's error goes to the error delegate and ends
 * the chain. Call SetEventDelegate and Initialize before a login attempt, and call Dispose to
 * unsubscribe. The shared timer fields record how long each step and the whole sequence take.
 */
using UnityEngine;
using DCCore.Auth;
using SuperAwesome.Library;
using DCCore.Logic;
using DCCore.Network;
using System;

public class LoginRoutine : MonoBehaviour
{
//*********************************************************************
//    Public or Asscessor Method
//*********************************************************************
    public void SetEventDelegate(System.Action doneEvent, System.Action<string> errorEvent)
    {
        // Plain assignment replaces the default empty handlers and any delegates set by an earlier
        // call.
        this.m_doneEvent = doneEvent;
        this.m_errorEvent = errorEvent;
    }

    public void Initialize()
    {
        // The += subscriptions do not check for duplicates, so calling Initialize twice before
        // Dispose would run every handler twice per platform event.
        TMonoSingleton<PlatformManager>.Instance.OnJoinSuccessEvent += this.joinSuccess;
        TMonoSingleton<PlatformManager>.Instance.OnJoinFailedEvent += this.joinFailed;
        TMonoSingleton<PlatformManager>.Instance.OnLoginSuccessEvent += this.loginSucceed;
        TMonoSingleton<PlatformManager>.Instance.OnLoginFailedEvent += this.loginFailed;
        this.isInitialized = true;
    }

    public void Dispose()
    {
        // The flag check avoids unsubscribing handlers that were never added, and the null check
        // skips the platform manager if its instance is gone.
        if (this.isInitialized == true && null != TMonoSingleton<PlatformManager>.Instance)
        {
            TMonoSingleton<PlatformManager>.Instance.OnJoinSuccessEvent -= this.joinSuccess;
            TMonoSingleton<PlatformManager>.Instance.OnJoinFailedEvent -= this.joinFailed;
            TMonoSingleton<PlatformManager>.Instance.OnLoginSuccessEvent -= this.loginSucceed;
            TMonoSingleton<PlatformManager>.Instance.OnLoginFailedEvent -= this.loginFailed;
        }

        // Cleared in every case, so Initialize can subscribe again afterwards.
        this.isInitialized = false;
    }

    public bool TryAutoLogin()
    {
        // The caller learns only whether an auto-login attempt was started, not whether it
        // succeeded.
        if (TMonoSingleton<PlatformManager>.Instance.IsAutoLogin() == true)
        {
            TMonoSingleton<PlatformManager>.Instance.AutoLogin();
            return true;
        }
        
        return false;
    }

//*********************************************************************
//    Event Handling
//*********************************************************************
    private void joinSuccess()
    {
        // A successful join continues straight into AutoLogin, so the new account goes on to the
        // normal login handlers.
        TMonoSingleton<PlatformManager>.Instance.IgaworksTrackingSession("Join");
        UIIndicator.Display(false, true);
        TMonoSingleton<PlatformManager>.Instance.AutoLogin();
    }

    private void joinFailed(JoinErrorType error)
    {
        // A guest-authenticated error on a join that is not a guest join falls back to a normal
        // Login. m_isGuestJoin starts as false.
        if (false == this.m_isGuestJoin && JoinErrorType.JOIN_ERROR_GUEST_USER_AUTHENTICATED == error)
        {
            this.Login();
        }
        else if (JoinErrorType.JOIN_ERROR_ID == error || JoinErrorType.JOIN_ERROR_COUNTRY == error || JoinErrorType.JOIN_ERROR_COUNTRY_AUTH == error || JoinErrorType.JOIN_ERROR_INPUT == error || JoinErrorType.JOIN_ERROR_AGE == error)
        {
            // For ID, country, country-auth, input and age errors, the indicator is closed and an
            // alert is shown. Its button handler is empty, so this routine takes no further step.
            UIIndicator.CloseIndicator();
            var popupDelegate = new PopupViewDelegate();
            popupDelegate.ButtonClicked += (index) => {};
            // The string key is "message_" plus the enum member name. For example, JOIN_ERROR_AGE
            // gives "message_JOIN_ERROR_AGE", because the outer Format's text has no placeholder
            // for the int.
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayLoginAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format(string.Format("message_{0}", error.ToString()), (int)error)), false, false, popupDelegate, null, false);
        }
        else
        {
            // Every other join error resends the last join request, and this method sets no limit
            // on how often.
            TMonoSingleton<PlatformManager>.Instance.RetryLastRequestedJoinPacket();
        }
    }

    public void Login(bool isSavedLoginData = true)
    {
        TMonoSingleton<PlatformManager>.Instance.Login(isSavedLoginData);
    }

    private void loginSucceed(LoginResult result)
    {
        // The helper id is saved before any data request, so it is already set when the loading
        // chain starts.
        TMonoSingleton<UserManager>.Instance.UserHelperId = result.helpId;

        // Marks the start of the whole post-login load. CheckPurchaseValidation reports the time
        // measured from here.
        this.fullTime = System.DateTime.UtcNow;

        this.RequestUserData();
    }

    private void loginFailed(LoginErrorType error)
    {
        // Closed first, so the indicator is gone on every failure branch.
        UIIndicator.CloseIndicator();

        if (LoginErrorType.LOGIN_ERROR_COUNTRY == error || LoginErrorType.LOGIN_ERROR_COUNTRY_AUTH == error)
        {
            PopupViewDelegate popupDelegate = new PopupViewDelegate();
            popupDelegate.ButtonClicked += (index) => 
            {
                // Country and country-auth failures quit the application when the popup's button
                // is pressed.
                CommonLogic.ApplicationQuit();
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayLoginAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format(string.Format("message_{0}", error.ToString()), (int)error)), false, false, popupDelegate, null, false);

        }
        else if (LoginErrorType.LOGIN_ERROR_POPUP == error)
        {
            PopupViewDelegate popupDelegate = new PopupViewDelegate();
            popupDelegate.ButtonClicked += (index) =>
            {
                // Pressing the button retries Login with saved data. If it fails the same way
                // again, the popup appears again.
                this.Login();
            };

            TMonoSingleton<UIManager>.Instance.PopupController.DisplayLoginAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format(string.Format("message_{0}", error.ToString()), (int)error)), false, false, popupDelegate, null, false);
        }
        else
        {
            // Every other login error goes to the error delegate as the enum member name, with no
            // popup.
            this.m_errorEvent(error.ToString());
        }
    }

    /// <summary>
    /// Starts the chain: user, mission, guild, guild members if in a guild, currency, social and
    /// black-market shops, summon store, package store, guild shop if in a guild, exploration,
    /// friends, then done.
    /// </summary>
    public void RequestUserData()
    {
        // Each step resets time so its SetTestLoadingTime shows only that step. For example, a
        // start at 10:00:00.0 and a callback at 10:00:01.5 logs 1.5 seconds.
        this.time = DateTime.UtcNow;
        this.totalTime = DateTime.UtcNow;
        TMonoSingleton<UserManager>.Instance.RequestUserData((error) =>
        {
            // A null or empty error string means success. Anything else stops the chain here.
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestUserData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestMissionData();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestBattleFieldRaidData()
    {
        TMonoSingleton<UserManager>.Instance.RequestBattleFieldRaidData((error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                this.RequestMissionData();
            }
            else
                this.m_errorEvent(error.ToString());
        }, isSystemMessage:true);
    }

    private void RequestMissionData()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<MissionManager>.Instance.RequestMissionData((error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestMissionData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                // 내 길드 데이터를 가져온다.
                this.RequestMyGuildData();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestMyGuildData()
    {
        this.time = DateTime.UtcNow;
        // The uid comes from UserManager's landing result, which this chain reaches only after
        // RequestUserData has succeeded.
        TMonoSingleton<SocialManager>.Instance.RequestRoutineGetMyGuildInformation(TMonoSingleton<UserManager>.Instance.GetGameLandingUserDataResult().userInfo.uid, (error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestRoutineGetMyGuildInformation : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                // 길드에 속해있다면
                this.time = DateTime.UtcNow;
                // A non-null MyGuildInfo after this request means the player is in a guild, so
                // only then are the guild's members fetched.
                if (TMonoSingleton<SocialManager>.Instance.MyGuildInfo != null)
                {
                    // 내 길드 멤버를 가져온다.
                    TMonoSingleton<SocialManager>.Instance.RequestGuildMemberData(TMonoSingleton<SocialManager>.Instance.MyGuildInfo.guildId, (memberError) =>
                    {
                        // memberError is not examined, so the chain goes on to the currency shop
                        // whether or not the member request failed.
                        TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestGuildMemberData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                        this.RequestCurrencyShopData();
                    });
                }
                else
                {
                    this.RequestCurrencyShopData();
                }
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestCurrencyShopData()
    {
        this.time = DateTime.UtcNow;
        // The currency, social and black-market shops load in three separate steps, one after
        // another, each started only by the previous one's success.
        TMonoSingleton<StoreManager>.Instance.RequestShopData(StoreType.kCurrency, (error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestCurrencyShopData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestFriendShopData();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestFriendShopData()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<StoreManager>.Instance.RequestShopData(StoreType.kSocial, (error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestFriendShopData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestMaterialShopData();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestMaterialShopData()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<StoreManager>.Instance.RequestShopData(StoreType.kBlackMarket, (error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestMaterialShopData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestSummonStoreList();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestSummonStoreList()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<StoreManager>.Instance.RequestSummonStoreData((error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestSummonStoreData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestPackageStoreList();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestPackageStoreList()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<StoreManager>.Instance.RequestPackageStoreData((error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestPackageStoreData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                // Checks the same MyGuildInfo set in the guild step. Only guild members load the
                // guild shop, and both branches continue to exploration.
                if (TMonoSingleton<SocialManager>.Instance.MyGuildInfo != null)
                {
                    this.RequestGuildShopData();
                }
                else
                {
                    this.RequestExplorationData();
                }
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestGuildShopData()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<StoreManager>.Instance.RequestShopData(StoreType.kGuild, (error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestGuildShopData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestExplorationData();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestExplorationData()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<UserManager>.Instance.ExploreBag.RequestExploreData((error) => 
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestExploreData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                this.RequestFriendList();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void RequestFriendList()
    {
        this.time = DateTime.UtcNow;
        TMonoSingleton<SocialManager>.Instance.RequestFriendData((error) =>
        {
            if (string.IsNullOrEmpty(error) == true)
            {
                TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "RequestFriendData : ", (float)(DateTime.UtcNow - this.time).TotalSeconds);
                // Friend data is the last server request. The routine finishes in
                // CheckPurchaseValidation.
                this.CheckPurchaseValidation();
            }
            else
                this.m_errorEvent(error.ToString());
        });
    }

    private void CheckPurchaseValidation()
    {
        // Logs the seconds from loginSucceed to here, then reports completion through the done
        // delegate.
        TMonoSingleton<UIManager>.Instance.SetTestLoadingTime("Login", "LoginRoutineFullTime : ", (float)(DateTime.UtcNow - this.fullTime).TotalSeconds);
        this.m_doneEvent();
    }

//*********************************************************************
//    Privte - Field
//*********************************************************************
    private string m_currentNickname;
    
    private PlatformAuthenticationData m_currentAuthData;

    private bool m_isGuestJoin = false;

    /// <summary>
    /// Starts as an empty lambda, so invoking it before SetEventDelegate does nothing and meets no
    /// null delegate.
    /// </summary>
    private event System.Action m_doneEvent = () => {};

    private event System.Action<string> m_errorEvent = (string e) => {};

    /// <summary>
    /// True only between Initialize and Dispose. Dispose reads it to decide whether to unsubscribe.
    /// </summary>
    private bool isInitialized = false;

    private DateTime fullTime;

    /// <summary>
    /// A per-step timer shared by all steps. Each step overwrites it, which works because the chain
    /// runs one request at a time.
    /// </summary>
    private DateTime time;

    private DateTime totalTime;
}
