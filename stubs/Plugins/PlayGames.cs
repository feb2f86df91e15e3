// Stand-in for the Google Play Games plugin: signs in a local user ("g-" + device id); signing out forgets it.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }
        public ILocalUser localUser => user;

        /// <summary>
        /// Empty here, so the configuration is ignored.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut() => user.authenticated = false;

        public void ShowAchievementsUI() => Debug.Log("[PlayGames] achievements");

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string id => authenticated ? "g-" + SystemInfo.deviceUniqueIdentifier : string.Empty;
            public string userName => id;

            /// <summary>
            /// Always succeeds at once with no sign-in UI; the real plugin can fail or be
            /// cancelled.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}
