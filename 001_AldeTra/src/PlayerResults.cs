using AldeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills one row of the end-of-match results screen from a PlayerResultVO and spawns that player's
/// character model.
/// </summary>
public class PlayerResults : MonoBehaviour
{
    public Image img_crown;
    public TextMeshProUGUI txt_rankName;
    public TextMeshProUGUI txt_kills;
    public TextMeshProUGUI txt_deaths;
    public Animator anim;
    public GameObject contentModel;
    public int id;
    public GameObject glow1;
    public GameObject glow2;
    public GameObject glow3;
    public Image img_rank;
    public Image img_levelAnimal;
    public TextMeshProUGUI txt_rank;
    public TextMeshProUGUI txt_levelAnimal;
    public TextMeshProUGUI txt_level;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetResults(PlayerResultVO p, GameObject model)
    {
        // Names are wrapped in a colour tag so the local player's row shows green and everyone
        // else white.
        string colorStart = "<color=#ffffff>";

        // Compared by name, so two players with the same name would both show green.
        if (p.name == Core.main.player.name)
        {
            colorStart = "<color=#00ff00>";
        }

        id = p.id;
        // lugar is zero-based, so place 0 is shown as "1".
        txt_rankName.text = (p.lugar + 1) + "\n" + colorStart + p.name;
        txt_kills.text = p.kills + "";
        txt_deaths.text = p.deaths + "";
        txt_rank.text = p.rank + "";        
        txt_levelAnimal.text = p.levelAnimal + "";
        txt_level.text = (p.level)+"";

        // The rarity enum value is used as an index into lvl_rarity, so that array needs one
        // sprite per rarity value.
        int c = (int)Core.main.player.animalStats[p.character].GetRarity();

        img_levelAnimal.sprite = UIManager.manager.playerSettings.lvl_rarity[c];
        img_rank.sprite = Manager.manager.GetIconRank(p.rank);

        // Places 0, 1 and 2 get gold, silver and bronze crowns with their own glow; these branches
        // never switch other glows off.
        if (p.lugar == 0)
        {
            img_crown.color = new Color32(255, 206, 0, 255);
            glow1.SetActive(true);
        }

        if (p.lugar == 1)
        {
            img_crown.color = new Color32(190, 190, 190, 255);
            glow2.SetActive(true);
        }

        if (p.lugar == 2)
        {
            img_crown.color = new Color32(168, 108, 42, 255);
            glow3.SetActive(true);
        }

        // Any place below third gets a grey crown and all glows hidden.
        if (p.lugar > 2)
        {
            img_crown.color = new Color32(100, 100, 100, 255);
            glow1.SetActive(false);
            glow2.SetActive(false);
            glow3.SetActive(false);
        }

        // The model is parented without keeping its world position, so it sits at the content
        // slot's local origin.
        GameObject m = Instantiate(model, contentModel.transform, false);
        DisableParts parts = m.GetComponent<DisableParts>();
        MudarOutline o = m.GetComponent<MudarOutline>();
        anim = m.GetComponent<Animator>();

        // Only the winner (place 0 or below) dances; everyone else plays the losing animation from
        // its first frame.
        if (p.lugar <= 0)
        {
            anim.Play("Dance", 0, 0);
        }

        else
        {
            anim.Play("Lose", 0, 0);
        }

        // Assumes the model prefab has DisableParts, MudarOutline and Animator components.
        parts.EnableParts(false);
        o.OutlineFino();
    }
}
