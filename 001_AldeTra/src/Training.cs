using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Training : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Returns to the menu scene and starts the menu music.
    /// </summary>
    public void Sair()
    {
        SceneManager.LoadScene("Menu");
        AudioManager.audio.PlayMusicaMenu();
    }
}
