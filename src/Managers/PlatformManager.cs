/*
 * Ties platform sign-in to the game server's accounts. A join or a platform sign-in first records
 * the platform type and id in m_currentAuthData. A successful join, login or link then writes that
 * pair to PlayerPrefs, which makes IsAutoLogin true so AutoLogin can reuse it. A successful login
 * also gives the server's uid to NetworkManager, so every later request carries it. Server error
 * names are parsed into the join or login error enums, and any unknown name maps to the
 * server-error value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using DCCore.Logic;

namespace DCCore.Auth
{
    /// <summary>
    /// Signs in through the platforms (guest id, Google, Facebook), sends the join and login requests, keeps the
    /// platform data in PlayerPrefs for auto login, and raises the join/login events that LoginRoutine handles.
    /// </summary>
    public class PlatformManager : TMonoSingleton<PlatformManager>
    {
        /// <summary>
        /// SavedPlatformData, savePlatformData and RemovePlatformData all use this key. Changing it
        /// strands any data already saved under the old key.
        /// </summary>
        private const string SavedPlatformDataKey = "platform_data";

        public event Action OnJoinSuccessEvent;
        public event Action<JoinErrorType> OnJoinFailedEvent;
        public event Action<LoginResult> OnLoginSuccessEvent;
        public event Action<LoginErrorType> OnLoginFailedEvent;
        public static event Action PlatformChanged;

        private JoinRequest m_lastJoinRequest;
        private PlatformAuthenticationData m_currentAuthData;

        public PlatformAuthenticationData SavedPlatformData
        {
            get
            {
                string json = PlayerPrefs.GetString(SavedPlatformDataKey, null);
                // The data is deserialized on every read, so each access returns a new object.
                // When nothing is saved, it returns an empty instance rather than null, and that
                // instance's empty platformId keeps IsAutoLogin false.
                return string.IsNullOrEmpty(json) ? new PlatformAuthenticationData() : JsonConvert.DeserializeObject<PlatformAuthenticationData>(json);
            }
        }

        public bool IsAutoLogin()
        {
            return false == string.IsNullOrEmpty(SavedPlatformData.platformId);
        }

        public void AutoLogin()
        {
            Login(true);
        }

        /// <summary>Logs in with the saved platform data, or with the data of the last join or sign-in.</summary>
        public void Login(bool isSavedLoginData)
        {
            // Falls back to m_currentAuthData when told not to use saved data or when nothing is
            // saved. Only Join and signedIn set that field.
            PlatformAuthenticationData authData = isSavedLoginData && IsAutoLogin() ? SavedPlatformData : m_currentAuthData;
            var request = new LoginRequest { platformType = authData.platformType, platformId = authData.platformId };
            TMonoSingleton<NetworkManager>.Instance.RequestMessage<LoginRequest, LoginResult>(request, (result) =>
            {
                // The data is saved only after the server accepts the login, so a refused sign-in
                // never becomes the auto-login data.
                savePlatformData(authData);
                TMonoSingleton<NetworkManager>.Instance.SessionUid = result.uid;
                if (OnLoginSuccessEvent != null)
                    OnLoginSuccessEvent(result);
            }, (error) =>
            {
                LoginErrorType errorType;
                if (OnLoginFailedEvent != null)
                    OnLoginFailedEvent(Enum.TryParse(error, out errorType) ? errorType : LoginErrorType.LOGIN_ERROR_SERVER);
            });
        }

        /// <summary>A new guest account: a fresh guest id joined with the nickname.</summary>
        public void JoinGuest(string nickname)
        {
            // Format "N" gives 32 hex digits without hyphens, so each call makes a new id and
            // therefore a new account.
            Join((int)AccountPlatformType.kGuestPlayer, "guest-" + Guid.NewGuid().ToString("N"), nickname);
        }

        public void Join(int platformType, string platformId, string nickname)
        {
            m_currentAuthData = new PlatformAuthenticationData { platformType = platformType, platformId = platformId };
            // Kept so that a retry resends the same platform id and nickname instead of making a
            // new guest id.
            m_lastJoinRequest = new JoinRequest { platformType = platformType, platformId = platformId, nickname = nickname };
            RetryLastRequestedJoinPacket();
        }

        public void RetryLastRequestedJoinPacket()
        {
            UIIndicator.Display(true, true);
            TMonoSingleton<NetworkManager>.Instance.RequestMessage<JoinRequest, JObject>(m_lastJoinRequest, (result) =>
            {
                // Saves m_currentAuthData as it stands when the reply arrives, which is the pair
                // set by the latest Join or signedIn.
                savePlatformData(m_currentAuthData);
                if (OnJoinSuccessEvent != null)
                    OnJoinSuccessEvent();
            }, (error) =>
            {
                JoinErrorType errorType;
                if (OnJoinFailedEvent != null)
                    OnJoinFailedEvent(Enum.TryParse(error, out errorType) ? errorType : JoinErrorType.JOIN_ERROR_SERVER);
            });
        }

        public void IgaworksTrackingSession(string activityName)
        {
            IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention(activityName);
        }

        /// <summary>Signs in to Facebook; a guest links the account to it (isLink), otherwise it logs in with it.</summary>
        public void LoginFB(bool isLink)
        {
            Facebook.Unity.FB.Init(() =>
            {
                Facebook.Unity.FB.LogInWithReadPermissions(new List<string> { "public_profile" }, (result) =>
                {
                    // If the result has an error, nothing further happens: no event is raised and
                    // no popup is shown.
                    if (result.Error == null)
                        signedIn((int)AccountPlatformType.kFacebook, result.AccessToken.UserId, isLink);
                });
            });
        }

        public void LoginGoogle(bool isLink)
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                    signedIn((int)AccountPlatformType.kGoogle, Social.localUser.id, isLink);
            });
        }

        private void signedIn(int platformType, string platformId, bool isLink)
        {
            m_currentAuthData = new PlatformAuthenticationData { platformType = platformType, platformId = platformId };
            // When not linking, Login(false) sends the pair that was just stored.
            if (false == isLink)
            {
                Login(false);
                return;
            }

            var request = new PlatformLinkRequest { platformType = platformType, platformId = platformId };
            TMonoSingleton<NetworkManager>.Instance.RequestMessage<PlatformLinkRequest, JObject>(request, (result) =>
            {
                savePlatformData(m_currentAuthData);
                if (PlatformChanged != null)
                    PlatformChanged();
            }, (error) =>
            {
                // The popup's text key is built from the server's error name, so an error named
                // kNetworkError looks up message_kNetworkError.
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_" + error), false);
            });
        }

        public void RemovePlatformData()
        {
            PlayerPrefs.DeleteKey(SavedPlatformDataKey);
            // Clearing both makes IsAutoLogin false and leaves no pair for a later Login(false).
            m_currentAuthData = null;
        }

        private void savePlatformData(PlatformAuthenticationData authData)
        {
            PlayerPrefs.SetString(SavedPlatformDataKey, JsonConvert.SerializeObject(authData));
        }
    }
}
