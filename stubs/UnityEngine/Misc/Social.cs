// Stand-in for the Unity engine's Social API (UnityEngine.SocialPlatforms): a local user who is not signed in unless a test says so, for running the game's code outside Unity.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser s_localUser = new LocalUser();

        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public string userName { get; private set; } = "Lerpz";
        public string id { get; private set; } = "0";
        public Texture2D image { get; }
        public bool authenticated { get; private set; }

        // Stand-in only: what the next sign-in answers (a test sets it); by default 'not signed in'.
        public bool AuthenticateAnswer { get; set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = AuthenticateAnswer;
            callback(authenticated);
        }

        // As Unity's LocalUser; a platform's sign-out calls it with false.
        public void SetAuthenticated(bool value)
        {
            authenticated = value;
        }

        // Stand-in only: the signed-in account a test chooses.
        public void SetUserName(string name)
        {
            userName = name;
        }

        public void SetUserID(string id)
        {
            this.id = id;
        }
    }
}
