using TMPro;
using UnityEngine;

public class NotificationUITxt : MonoBehaviour
{
    public TextMeshProUGUI txt;
    // Start is called before the first frame update
    void Start()
    {   
    }

    // Update is called once per frame
    void Update()
    {   
    }

    /// <summary>
    /// Sets the notification's text.
    /// </summary>
    public void SetText(string text)
    {
        txt.text = text;
    }
}
