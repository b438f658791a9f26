/*
 * Shows the player's next rank reward on a single button: its quantity, an icon or an animal
 * portrait, and whether it can be collected yet. SetBtn asks the player for the next reward. With
 * none, it blanks the text and icon and shows the idle sprite. Otherwise it takes a sprite tag and
 * text color from the item type, using the animal's rarity for token rewards. It takes an icon
 * from the shop sprites and sets the button state by comparing the player's trophies with the
 * reward's threshold. It runs in Start and on every later enable, so the button reflects progress
 * made while it was hidden.
 */
using static AldeTra.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BtnNextRewardRank : MonoBehaviour
{
    public TextMeshProUGUI txt_qtd, txt_collect;
    public Image img_icone, img_btn, img_animal;
    public GameObject animal;

    public RankReward reward;
    public PanelRankRewards panelRewards;

    /// <summary>
    /// Set at the end of Start, so OnEnable skips the first enable, which Unity runs before Start;
    /// Start makes that first refresh instead.
    /// </summary>
    bool primeiro;

    // Use this for initialization
    void Start()
    {
        SetBtn();
        primeiro = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        if (primeiro)
        {
            SetBtn();
        }
    }    

    public void SetBtn()
    {
        reward = main.player.GetNextRewardRank();

        // A null reward clears the display; panelRewards.btns[0] is the sprite for a reward that
        // cannot be collected.
        if (reward == null)
        {
            txt_qtd.text = string.Empty;
            img_icone.enabled = false;
            animal.SetActive(false);
            img_btn.sprite = panelRewards.btns[0];
            txt_collect.text = string.Empty;
            return;
        }

        img_icone.enabled = true;

        // The default label uses the item type's enum value as the sprite index; token and box
        // rewards override it below.
        txt_qtd.text = "<sprite=" + (int)main.player.GetItemTipo(reward.item.tipo) + ">" + reward.item.qtd;

        if (reward.item.tipo == "Tokens")
        {
            // Token rewards use rarity sprites 5 to 8, and sp - 5 indexes the rarity color list,
            // so "epic" gives sprite 7 and color 2. A rarity not listed keeps the common values.
            int sp = 5;
            switch (AldeTra.Core.main.player.animalStats[reward.item.id_token].rarity)
            {
                case "common":
                    sp = 5;
                    break;
                case "rare":
                    sp = 6;
                    break;
                case "epic":
                    sp = 7;
                    break;
                case "lendary":
                    sp = 8;
                    break;
            }
            txt_qtd.text = "<sprite=" + sp + ">" + reward.item.qtd;
            txt_qtd.color = UIManager.manager.playerSettings.cor_txt_rarity[sp - 5];
        }
        else if (reward.item.tipo != "Bau")
            txt_qtd.color = UIManager.manager.playerSettings.cor_txt_currency[(int)main.player.GetItemTipo(reward.item.tipo)];
        else
            txt_qtd.color = Color.white;

        img_icone.gameObject.SetActive(true);
        animal.SetActive(false);

        switch (reward.item.tipo)
        {
            case "Vida":
                img_icone.sprite = UIManager.manager.playerSettings.spr_shop[0];
                break;
            case "Attack":
                img_icone.sprite = UIManager.manager.playerSettings.spr_shop[1];
                break;
            case "Special":
                img_icone.sprite = UIManager.manager.playerSettings.spr_shop[2];
                break;
            case "Gold":
                img_icone.sprite = UIManager.manager.playerSettings.spr_shop[3];
                break;
            case "Gems":
                img_icone.sprite = UIManager.manager.playerSettings.spr_shop[4];
                break;
            case "Tokens":
                img_icone.gameObject.SetActive(false);
                animal.SetActive(true);
                img_animal.sprite = UIManager.manager.playerSettings.icones[reward.item.id_token];
                break;
            case "Bau":
                // The box image grows with qtd: below 3 uses shop sprite 5, 3 to 5 uses sprite 6,
                // and above 5 uses sprite 7. For example, qtd 4 picks sprite 6. The label is then
                // replaced with BRAWL BOX.
                if (reward.item.qtd < 3)
                {
                    img_icone.sprite = UIManager.manager.playerSettings.spr_shop[5];
                }
                if (reward.item.qtd >= 3 && reward.item.qtd <= 5)
                {
                    img_icone.sprite = UIManager.manager.playerSettings.spr_shop[6];
                }
                if (reward.item.qtd > 5)
                {
                    img_icone.sprite = UIManager.manager.playerSettings.spr_shop[7];
                }
                txt_qtd.text = "BRAWL BOX";
                break;
        }

        // Once the threshold is reached the reward is shown as collectable; otherwise it is
        // labelled as the next goal.
        if (main.player.trofeus >= reward.trofeus)
        {
            img_btn.sprite = panelRewards.btns[1];
            txt_collect.text = "COLLECT";
        }
        else
        {
            img_btn.sprite = panelRewards.btns[0];
            txt_collect.text = "NEXT REWARD";
        }
    }
}
