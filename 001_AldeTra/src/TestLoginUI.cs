/*
 * Drives a login and registration screen. On start it sends first-time players to the tutorial
 * scene, auto-logs in a player whose name is stored, or shows the name entry panel. Registration
 * goes through the profile helper. Error codes from the registration callback are shown as a
 * message that clears after three seconds. The active flag blocks repeat submissions until an
 * error re-enables it.
 */
using UnityEngine;
using AldeTra;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestLoginUI : MonoBehaviour {

    private ProfileHelper profileHelper;
    public TMP_InputField name_input;
    public TextMeshProUGUI txt_error;
    public GameObject login, login_in;
    public bool active = true;
    void Start () {

        login.SetActive(false);

       
        profileHelper = Core.main.helper.profile;
		Core.Instance.Internet(false);
        // Subscribing before any request is sent lets register responses reach CallbackRegister.
        Core.main.moss.callback_userRegister += CallbackRegister;
        AudioManager.audio.PlayMusicaMenu(); 
        txt_error.text = string.Empty;
		// The tutorial key is saved before the scene loads, so only the first launch goes to the
		// tutorial and the login panels stay hidden then.
		if (!PlayerPrefs.HasKey("tutorial"))
        {
            PlayerPrefs.SetInt("tutorial", 1);
            PlayerPrefs.Save();
            SceneManager.LoadScene("tutorial");
        }
        else
        {
            if (PlayerPrefs.HasKey("name"))
            {
                name_input.text = PlayerPrefs.GetString("name", string.Empty);
                // Invoke looks up the method by name, so renaming LoginAcc would silently stop the
                // delayed auto-login.
                Invoke("LoginAcc", 1.0f);
                login_in.SetActive(true);
            }
            else
            {
                login.SetActive(true);
            }

          
        }
		
	
	}

    public void LoginAcc()
    {
        string savedName = PlayerPrefs.GetString("name", string.Empty);
        Debug.Log("Trying login user : " + savedName);
        // The stored name becomes an email-like identifier, so "Ann" becomes "Ann@Ann", the same
        // form Register builds.
        profileHelper.ConnectNormal(savedName + "@" +savedName, "a", false);
    }

    public void Register()
    {
        if (active)
        {
            // For example, "A" (length 1) and a 15-character name are rejected, while 2 to 14
            // characters pass.
            if (name_input.text.Length < 2 || name_input.text.Length > 14)
            {
                ShowError("Name must have between 2 and 14 characters");
            }

            else
            {
                profileHelper.ConnectRegister(name_input.text, name_input.text + "@" + name_input.text, "a", (int)Application.systemLanguage);
                // Clearing active makes further taps do nothing until ShowError sets it back after
                // a failure.
                active = false;
            }
        }
    }

    public void LoginFacebook()
    {
        FacebookLogin.facebook.LoginFacebook();
    }

    public void CallbackRegister(GenericResponseVO response)
    {
        Debug.Log("error " + response.code);

        switch (response.code)
        {
            case MossErrors.ERR_LOGIN_EMAIL_INVALID:
                ShowError("Name must have between 2 and 14 characters");
                break;
            case MossErrors.ERR_LOGIN_NAME_REQUIRED:
                ShowError("Name Required");
                break;
            case MossErrors.ERR_LOGIN_EMAIL_IN_USE:
                Debug.Log("user already");
                ShowError("User already exists");
                break;
            case MossErrors.FACEBOOK_NOT_SYNC:
                ShowError("Facebook doesn't have any account synced");
                break;
            // Any other code, including success, leaves the screen as it is and active still
            // false.
            default:

                break;
        }
    }

    public void ShowError(string message)
    {
        Debug.Log("showed error1");
        active = true;
        Debug.Log("showed error2");
        this.txt_error.text = message;
        Debug.Log("showed error3");
        this.Invoke("DisableError", 3.0f);
        Debug.Log("showed error");
    }

    public void DisableError()
    {
        this.txt_error.text = string.Empty;
    }
}
