/*
 * Fills one row of a match results screen from a PlayerResultVO. SetResults writes the place
 * (lugar + 1), name and stats, picks a rarity sprite and a rank icon, and tints the crown and
 * lights a glow according to place. It then spawns the character model under contentModel and
 * plays a win or lose animation on it. The model prefab must carry DisableParts, MudarOutline and
 * Animator components, since their results are used without null checks.
 */
using AldeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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

    public void SetResults(PlayerResultVO result, GameObject model)
    {
        // The rich-text prefix is white by default and green when the row's name equals the local
        // player's name.
        string colorStart = "<color=#ffffff>";

        if (result.name == Core.main.player.name)
        {
            colorStart = "<color=#00ff00>";
        }

        id = result.id;
        // Example: lugar 0 for the local player gives "1", a line break, then "<color=#00ff00>"
        // and the name.
        txt_rankName.text = (result.lugar + 1) + "\n" + colorStart + result.name;
        txt_kills.text = result.kills + "";
        txt_deaths.text = result.deaths + "";
        txt_rank.text = result.rank + "";        
        txt_levelAnimal.text = result.levelAnimal + "";
        txt_level.text = (result.level)+"";

        // The rarity of result.character is read from the local player's animalStats, and its int
        // value indexes the lvl_rarity sprite array.
        int rarity = (int)Core.main.player.animalStats[result.character].GetRarity();

        img_levelAnimal.sprite = UIManager.manager.playerSettings.lvl_rarity[rarity];
        img_rank.sprite = Manager.manager.GetIconRank(result.rank);

        // Places 0, 1 and 2 each get their own crown tint and glow; only places above 2 get grey
        // and have all three glows switched off.
        if (result.lugar == 0)
        {
            img_crown.color = new Color32(255, 206, 0, 255);
            glow1.SetActive(true);
        }

        if (result.lugar == 1)
        {
            img_crown.color = new Color32(190, 190, 190, 255);
            glow2.SetActive(true);
        }

        if (result.lugar == 2)
        {
            img_crown.color = new Color32(168, 108, 42, 255);
            glow3.SetActive(true);
        }

        if (result.lugar > 2)
        {
            img_crown.color = new Color32(100, 100, 100, 255);
            glow1.SetActive(false);
            glow2.SetActive(false);
            glow3.SetActive(false);
        }

        // Passing false keeps the prefab's local position, rotation and scale relative to
        // contentModel.
        GameObject instance = Instantiate(model, contentModel.transform, false);
        DisableParts parts = instance.GetComponent<DisableParts>();
        MudarOutline outline = instance.GetComponent<MudarOutline>();
        anim = instance.GetComponent<Animator>();

        // Only lugar 0 or below plays Dance; all other places play Lose, both from the start of
        // layer 0.
        if (result.lugar <= 0)
        {
            anim.Play("Dance", 0, 0);
        }

        else
        {
            anim.Play("Lose", 0, 0);
        }

        parts.EnableParts(false);
        outline.OutlineFino();
    }
}
