// Stand-in for Unity's Social API (the entry point to a sign-in service): the only platform here is
// the Google Play Games stand-in.
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active => PlayGamesPlatform.Instance;
        public static ILocalUser localUser => Active.localUser;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        // The callback gets success and, on failure, a message.
        void Authenticate(Action<bool, string> parCallback);
    }
}
