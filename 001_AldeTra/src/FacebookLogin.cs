using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookLogin : MonoBehaviour
{
    public static FacebookLogin facebook;
    private string tipo;
    public string id;

    // Use this for initialization
    void Awake()
    {
        // Static handle set in Awake; the last instance to wake wins.
        facebook = this;
        //Start Initialization of FB SDK before any FB Unity SDK functionality can be used. This starts the initialization stage.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Game time stops while the Facebook UI hides the game and resumes when it is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void LoginFacebook()
    {
        // It is generally good behavior to split asking for read and publish
        // permissions rather than ask for them all at once.
        //
        // In your own game, consider postponing this call until the moment
        // you actually need it.
        var perms = new List<string>() { "public_profile", "email" };
        FB.LogInWithReadPermissions(perms, AuthCallback);

        // AuthCallback reads tipo to choose between connecting and registering.
        tipo = "login";
    }

    public void KeepFacebook(string other)
    {
        // Uses the id saved by the last successful login along with the player's name.
        AldeTra.Core.main.moss.Keep_Facebook(other, this.id, AldeTra.Core.main.player.name);
    }

    public void FacebookRegister()
    {
        // It is generally good behavior to split asking for read and publish
        // permissions rather than ask for them all at once.
        //
        // In your own game, consider postponing this call until the moment
        // you actually need it.
        var perms = new List<string>() { "public_profile", "email" };
        FB.LogInWithReadPermissions(perms, AuthCallback);

        tipo = "register";
    }

    void AuthCallback(ILoginResult result)
    {
        // Checks FB.IsLoggedIn rather than the result, so any outcome without a login is logged as
        // cancelled.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Debug.Log(aToken.UserId);
            // Kept for KeepFacebook.
            this.id = aToken.UserId;
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }

            // Login sends the user id with the token; register sends the user id with the player
            // name.
            if(tipo == "login"){
                AldeTra.Core.main.moss.ConnectFacebook(aToken.UserId, aToken.TokenString);
            }

            if (tipo == "register")
            {
                AldeTra.Core.main.moss.FacebookRegister(aToken.UserId, AldeTra.Core.main.player.name);
            }
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }
}
