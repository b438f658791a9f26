/*
 * Drives a settings panel with a sound switch and a Facebook link status. Start restores the sound
 * choice from PlayerPrefs, marks Facebook as connected when the player already has a link,
 * subscribes to moss.callback_facebookOther, and shows the app version. The callback's string
 * decides the outcome: empty means newly connected, "1" means the account was replaced, and any
 * other value is another account's name. That name is stored for the Keep and Replace buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using AldeTra;
using UnityEngine.SceneManagement;

public class Panel_Settings : MonoBehaviour
{

    public TextMeshProUGUI txt_sound,txt_facebook,txt_version;
    public Image btn_sound, btn_facebook;
    public bool sound = true,facebook;
    string username;

    public GameObject panel_facebookOther;
    public TextMeshProUGUI txt_other;

    // Start is called before the first frame update
    void Start()
    {

        // GetInt returns 0 when the key is missing, so a first run with no saved value also starts
        // muted.
        if (PlayerPrefs.GetInt("sound") == 0)
        {   
            sound = false;
           
        }

        UpdateSound();

        if (Core.main.player.facebook > 0)
        {
            ConnectedUI();
        }

        Core.main.moss.callback_facebookOther += CallbackFacebookOther;

        txt_version.text = "v " + Application.version;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ToggleSound()
    {
        sound = !sound;
        UpdateSound();
    }

    /// <summary>
    /// Applies the current flag to the global listener volume, the button sprite and the label,
    /// then persists it as 1 or 0.
    /// </summary>
    public void UpdateSound()
    {
        if (sound)
        {
            AudioListener.volume = 1;
            btn_sound.sprite = UIManager.manager.Panel_Animal.GetComponent<Panel_Animal>().btns[2];
            txt_sound.text = "ON";
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            AudioListener.volume = 0;
            btn_sound.sprite = UIManager.manager.Panel_Animal.GetComponent<Panel_Animal>().btns[4];
            txt_sound.text = "OFF";
            PlayerPrefs.SetInt("sound", 0);
        }

        PlayerPrefs.Save();
    }

    public void ToggleFacebook()
    {

        // The flag is set only by ConnectedUI, so registration is not started again once
        // connected.
        if (!facebook)
        {
            FacebookLogin.facebook.FacebookRegister();
        }

    }

    public void CallbackFacebookOther(string nome)
    {
        
        if(nome != string.Empty)
        {
            if (nome == "1")
            {
                ConnectedUI();
                UIManager.manager.CriarNotification("<color=#00ff00>Account Replaced");
                panel_facebookOther.SetActive(false);
            }
            else
            {
                txt_other.text = nome;
                panel_facebookOther.SetActive(true);
                // Keep and Replace read this field, so they depend on this branch having run
                // first.
                username = nome;
            }
           
        }
        else
        {
            ConnectedUI();
            UIManager.manager.CriarNotification("<color=#00ff00>Connected to Facebook");
        }

    }

    public void Keep()
    {
        FacebookLogin.facebook.KeepFacebook(username);
    }

    public void Replace()
    {
        // Saves the other account's name under "name", then disconnects and reloads the Intro
        // scene so startup runs again with it.
        PlayerPrefs.SetString("name", username);
        PlayerPrefs.Save();
        Core.main.moss.Disconnect();
        SceneManager.LoadScene("Intro");
    }

    public void ConnectedUI()
    {
        btn_facebook.sprite = UIManager.manager.Panel_Animal.GetComponent<Panel_Animal>().btns[2];
        txt_facebook.text = "CONNECTED";
        facebook = true;
    }

}
