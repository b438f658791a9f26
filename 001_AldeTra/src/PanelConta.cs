/*
 * Copies the current player's profile from Core.main.player into the account header: name,
 * currencies, level, rank, XP and trophy counts with their fill bars, and the profile icon.
 * Nothing here refreshes per frame, so Atualizar has to be called again whenever those values
 * change. OnlyGems switches the header into a reduced layout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using AldeTra;
using UnityEngine.UI;

public class PanelConta : MonoBehaviour
{
    public TextMeshProUGUI txt_nome, txt_credits, txt_gems;
    public TextMeshProUGUI txt_currency_vida, txt_currency_attack, txt_currency_special;
    public TextMeshProUGUI txt_nivel, txt_xp, txt_rank, txt_trofeus;
    public Image barra_xp, barra_trofeus;
    public Image img_icon, img_fundo;
    public GameObject obj_gems, obj_gold, obj_settings;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Atualizar ()
    {
        txt_nome.text = Core.main.player.name;
        txt_credits.text = Core.main.player.credits + string.Empty;
        txt_gems.text = Core.main.player.gems + string.Empty;
        txt_nivel.text = Core.main.player.nivel + string.Empty;
        txt_rank.text = Core.main.player.rank + string.Empty;
        txt_xp.text = Core.main.player.xp + "/" + Manager.manager.GetLevelUpMax(Core.main.player.nivel);

        img_icon.sprite = UIManager.manager.profileIconList.list[Core.main.player.id_logo].icon;


        // The float casts keep the integer division from truncating to 0; for example 50 XP
        // against a level cap of 200 fills a quarter of the bar.
        barra_xp.fillAmount = (float)Core.main.player.xp / (float)Manager.manager.GetLevelUpMax(Core.main.player.nivel);

        txt_trofeus.text = Core.main.player.trofeus + "/" + Manager.manager.GetTrofeusMax(Core.main.player.rank);


        // Above rank 1 the bar shows progress inside the current rank's band: with caps of 100 for
        // the previous rank and 300 for this one, 200 trophies gives (200-100)/(300-100) = 0.5.
        // Rank 1 measures from zero.
        if (Core.main.player.rank > 1)
        {
            barra_trofeus.fillAmount = (float)(Core.main.player.trofeus - Manager.manager.GetTrofeusMax(Core.main.player.rank - 1)) / (float)(Manager.manager.GetTrofeusMax(Core.main.player.rank) - Manager.manager.GetTrofeusMax(Core.main.player.rank - 1));
        }
        else
        {
            barra_trofeus.fillAmount = (float)Core.main.player.trofeus / (float)Manager.manager.GetTrofeusMax(Core.main.player.rank);
        }
        

        txt_currency_vida.text = Core.main.player.currency_vida + string.Empty;
        txt_currency_attack.text = Core.main.player.currency_attack + string.Empty;
        txt_currency_special.text = Core.main.player.currency_special + string.Empty;

    }

    /// <summary>
    /// The gems counter stays visible in both modes; true hides gold, settings and the background
    /// image, false shows them again.
    /// </summary>
    public void OnlyGems (bool gems)
    {
        obj_gems.SetActive(true);
        obj_gold.SetActive(!gems);
        obj_settings.SetActive(!gems);

        img_fundo.enabled = !gems;

    }
}
