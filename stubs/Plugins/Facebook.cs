// Stand-in for the Facebook SDK: signs in a local user ("fb-" + device id); logging out forgets it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public string UserId { get; set; }
    }

    public interface ILoginResult
    {
        string Error { get; }
        AccessToken AccessToken { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Ignores the permissions and succeeds at once; the Facebook SDK shows a login dialog and
        /// answers later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            IsLoggedIn = true;
            callback?.Invoke(new LoginResult { AccessToken = new AccessToken { UserId = "fb-" + SystemInfo.deviceUniqueIdentifier } });
        }

        public static void LogOut() => IsLoggedIn = false;

        class LoginResult : ILoginResult
        {
            public string Error { get; set; }
            public AccessToken AccessToken { get; set; }
        }
    }
}
