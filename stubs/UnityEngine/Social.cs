// Stand-in for the Unity engine: Social and a local sign-in platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        /// <summary>
        /// Active starts as a local platform that signs in at once, on every run. In Unity the
        /// default depends on the platform, such as Game Center on iOS.
        /// </summary>
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser => Active.localUser;

        // The local user signs in at once with an id of this machine.
        class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated { get; private set; }
            public string id => "local-" + SystemInfo.deviceUniqueIdentifier;
            public string userName => Environment.UserName;

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }

            public void ShowAchievementsUI() => Console.WriteLine("[Achievements]");
        }
    }
}
