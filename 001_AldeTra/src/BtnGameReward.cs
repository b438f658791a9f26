/*
 * Fills one reward button with its name, the key count and key-type icon, the button sprite, and
 * the bonus and no-keys markers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BtnGameReward : MonoBehaviour
{
    public TextMeshProUGUI txt_nome, txt_chaves, txt_bonus;
    public Image img_btn;
    public GameObject noKeys;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetReward(string nome, int chaves, Sprite spr, bool bonus, bool noKeys)
    {
        txt_nome.text = nome;

        // Names containing "WIN" get sprite 13, the win-key sprite used by BtnBauChaves; all other
        // names get sprite 12.
        if (nome.Contains("WIN"))
        {
            txt_chaves.text = "<sprite=13>" + chaves;
        }
        else
        {
            txt_chaves.text = "<sprite=12>" + chaves;
        }

        img_btn.sprite = spr;
        txt_bonus.gameObject.SetActive(bonus);
        // this. is needed because the noKeys parameter hides the field of the same name.
        this.noKeys.SetActive(noKeys);
    }
}
