/*
 * Draws one entry in the rank rewards list and claims it on tap. SetBtn stores the reward and
 * shows it: a sprite tag and color from the item type, an icon or animal portrait, and the trophy
 * requirement. It also shows one of three states: collected, collectable or locked. Click claims
 * only when no purchase is pending and the entry is not collected. It builds a one-item ItemShop
 * on UIManager, tags the callback, sends the claim through PurchaseItem and sets the comprar flag.
 * SetBtn must run before Click, because Click reads reward and collected.
 */
using static AldeTra.Core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BtnRankReward : MonoBehaviour
{
    public TextMeshProUGUI txt_qtd, txt_trofeus, txt_collect;
    public Image img_collected, img_icone, img_btn, img_animal;
    public GameObject animal;

    public RankReward reward;
    /// <summary>
    /// Reflects collectedRewardRank as of the last SetBtn call; Click reads it but does not update
    /// it.
    /// </summary>
    bool collected;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetBtn(RankReward reward)
    {
        this.reward = reward;
        
        // The default label uses the item type's enum value as the sprite index; token and box
        // rewards override it below.
        txt_qtd.text = "<sprite=" + (int)main.player.GetItemTipo(reward.item.tipo) + ">" + reward.item.qtd;

        if(reward.item.tipo == "Tokens")
        {
            // Rarity picks sprite 5 to 8, and sp - 5 indexes the color list, so "rare" gives
            // sprite 6 and color 1. An unknown rarity keeps the common values.
            int sp = 5;
            switch (main.player.animalStats[reward.item.id_token].rarity)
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
        else if(reward.item.tipo != "Bau")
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
                // There are three box images by size: qtd below 3 uses shop sprite 5, 3 to 5 uses
                // sprite 6, and 6 and above uses sprite 7.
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

        txt_trofeus.text = "<sprite=9>" + reward.trofeus;
        
        // The collected state is checked first, so a collected entry never shows the collect
        // label, even with enough trophies.
        if (main.player.collectedRewardRank.Contains(reward.id))
        {
            img_collected.gameObject.SetActive(true);
            txt_collect.gameObject.SetActive(false);
            img_btn.sprite = PanelRankRewards.panelRankRewards.btns[0];
            collected = true;
        }
        else
        {            
            img_collected.gameObject.SetActive(false);
            if (main.player.trofeus >= reward.trofeus)
            {
                img_btn.sprite = PanelRankRewards.panelRankRewards.btns[1];
                txt_collect.gameObject.SetActive(true);
            }
            else
            {
                img_btn.sprite = PanelRankRewards.panelRankRewards.btns[0];
                txt_collect.gameObject.SetActive(false);
            }
            collected = false;
        }
    }

    public void Click()
    {
        // Blocks a new claim while comprar is set; this method and Logic.OnPurchaseSuccess both
        // set it to true.
        if (!UIManager.manager.comprar && !collected)
        {
            if (main.player.trofeus >= reward.trofeus)
            {
                // The name built here, for example rewardRank4, and the single ItemLoot describe
                // what is granted. PurchaseItem itself receives only the reward id as a string,
                // with the type RewardTrofeus.
                UIManager.manager.item_shop = new ItemShop();
                UIManager.manager.item_shop.nome = "rewardRank" + reward.id;
                UIManager.manager.item_shop.items = new List<ItemLoot>();
                UIManager.manager.item_shop.items.Add(new ItemLoot(reward.item.qtd, main.player.GetItemTipo(reward.item.tipo), reward.item.id_token));
                UIManager.manager.shopCallback = "RankReward";
                AldeTra.Core.main.moss.PurchaseItem(reward.id.ToString(), "RewardTrofeus");
                UIManager.manager.comprar = true;
            }
            else
            {
                UIManager.manager.CriarNotification("<color=#ff0000>You need " + reward.trofeus + " trophies");
            }
        }
    }
}
