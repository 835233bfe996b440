// Stand-in for Google Play Games for Unity (GooglePlayGames): the platform behind Social, whose local user is not signed in unless a test sets one.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

        // Makes this platform the one Social answers for.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = s_instance;
            return s_instance;
        }

        public void SignOut()
        {
            ((LocalUser)Social.localUser).SetAuthenticated(false);
        }
    }
}
