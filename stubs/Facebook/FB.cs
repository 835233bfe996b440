// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises locally, and a log-in is not signed in unless a test sets a profile.
// It also plays the Graph API host for the signed-in account, at the plain addresses and at the login's hidden ones (by
// their keys as they stand): its picture (a blank image) and its name.
using System;
using System.Collections.Generic;
using System.Web;
using UnityEngine;
using UnityEngine.Networking;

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

        // Stand-in only: the name of the account the next log-in signs in as.
        public static string UserName { get; set; }

        public static bool IsInitialized { get; private set; }

        // The login's own Graph addresses are hidden strings, played by their keys as they stand: the address begins
        // with #121284, then the user id, then #121342#121362 and the token for the picture, or #121394#121458 and the
        // token for the profile, whose name is under the key #121490.
        private const string HiddenGraph = "#121284";

        static FB()
        {
            UnityWebRequest.Hosts["https://graph.facebook.com/"] = Graph;
            UnityWebRequest.Hosts[HiddenGraph] = Graph;
        }

        // "<version>/<user id>/picture?width=W&height=H" answers a blank PNG of that size (50 square by default);
        // "<version>/<user id>" the account's name; both only with the signed-in account's token.
        private static byte[] Graph(string url)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            if (token == null)
            {
                return null;
            }
            if (url.StartsWith(HiddenGraph, StringComparison.Ordinal))
            {
                string rest = url.Substring(HiddenGraph.Length);
                if (rest == token.UserId + "#121394#121458" + token.TokenString)
                {
                    return System.Text.Encoding.UTF8.GetBytes("{\"id\":\"" + token.UserId + "\",\"#121490\":\"" + UserName + "\"}");
                }
                return rest == token.UserId + "#121342#121362" + token.TokenString ? Png(50, 50) : null;
            }
            var uri = new Uri(url);
            var query = HttpUtility.ParseQueryString(uri.Query);
            string[] path = uri.AbsolutePath.Trim('/').Split('/');
            if (query["access_token"] != token.TokenString || path.Length < 2 || path[1] != token.UserId)
            {
                return null;
            }
            if (path.Length == 2)
            {
                return System.Text.Encoding.UTF8.GetBytes("{\"id\":\"" + token.UserId + "\",\"name\":\"" + UserName + "\"}");
            }
            return Png(int.Parse(query["width"] ?? "50"), int.Parse(query["height"] ?? "50"));
        }

        // A blank PNG of that size: its signature and header.
        private static byte[] Png(int width, int height)
        {
            var png = new byte[24] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 0, 0, 0, 0, 0 };
            BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(width)).CopyTo(png, 16);
            BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(height)).CopyTo(png, 20);
            return png;
        }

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
