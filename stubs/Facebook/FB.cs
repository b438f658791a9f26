// Stands for the Facebook SDK's sign-in (Facebook.Unity): a plain stand-in; a sign-in is cancelled unless the host signed a user in first.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    /// <summary>
    /// Empty in this stub, unlike the SDK's result, which carries AccessToken, Cancelled and Error.
    /// </summary>
    public interface ILoginResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken;
        public string UserId;
        public string TokenString;
        public IEnumerable<string> Permissions;
    }

    public static class FB
    {
        private class LoginResult : ILoginResult { }

        private static AccessToken nextLogin;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        // Host only: the next LogInWithReadPermissions signs this user in instead of being cancelled.
        public static void SignInNextLogin(string userId, string tokenString)
        {
            nextLogin = new AccessToken { UserId = userId, TokenString = tokenString };
        }

        /// <summary>
        /// onHideUnity is ignored here; the SDK calls it when its dialogs cover or uncover the
        /// game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) EngineHost.Post(() => onInitComplete());
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken token = nextLogin;
            nextLogin = null;
            if (token != null) token.Permissions = new List<string>(permissions ?? new string[0]);
            EngineHost.Post(() =>
            {
                AccessToken.CurrentAccessToken = token;
                callback?.Invoke(new LoginResult());
            });
        }
    }
}
