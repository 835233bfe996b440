// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises locally, and a log-in is not signed in unless a test sets a profile.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }

    public static class FB
    {
        private sealed class LoginResult : ILoginResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
        }

        // Stand-in only: the account the next log-in signs in as; while null, a log-in is cancelled.
        public static AccessToken Profile { get; set; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // The SDK answers on a later frame.
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        // App-activation analytics: there is no service to send it to.
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken profile = Profile;
            EngineLoop.Post(() =>
            {
                AccessToken.CurrentAccessToken = profile;
                callback?.Invoke(profile != null
                    ? new LoginResult { RawResult = "{\"user_id\":\"" + profile.UserId + "\",\"access_token\":\"" + profile.TokenString + "\"}" }
                    : new LoginResult { Error = "cancelled", RawResult = "{\"cancelled\":true}" });
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
