/*
 * Opens a chest (Bau) one item at a time and credits each item to the player as it is shown.
 * SetPainel resets state and either plays the chest intro or, for a single item, shows it
 * directly; Update turns left clicks into the next step, guarded by the chest_wait and next_item
 * flags. NextItem displays bau.items[id_loot], adds its quantity to the matching currency or
 * animal tokens, advances id_loot and re-enables clicks 0.2 seconds later. After the last item a
 * multi-item chest shows a summary, and Fechar tears the panel down, refreshes the account header
 * and returns to the screen named by UIManager.manager.shopCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using AldeTra;

public class Panel_Loot : MonoBehaviour
{
    /// <summary>
    /// True when the chest holds other than exactly one item; decides whether the chest animation
    /// and the final summary are used.
    /// </summary>
    public bool mostrar_bau = true;
    public Animator anim_loot;
    public Animator anim_chest;
    public GameObject obj_animal, obj_currency, own_animal, own_currency, obj_count;
    /// <summary>
    /// Models of the item currently on display; both are destroyed before the next item or the
    /// summary is shown.
    /// </summary>
    private GameObject animal, currency;
    public GameObject resumo;
    public GameObject contentResumo, prefab_LootResumo;
    public Image img_lvl_animal, img_currency, img_barra_xp;
    public SkinnedMeshRenderer mat_chest;
    public GameObject new_animal, img_hand;
    public TextMeshProUGUI txt_name, txt_qtd, txt_count, txt_own_currency, txt_xp_animal, txt_type, txt_level_animal;
    /// <summary>
    /// Index of the next item in bau.items to show, which is also the count of items already shown
    /// and credited.
    /// </summary>
    public int id_loot;
    /// <summary>
    /// chest_wait lets a click open the chest; next_item lets a click advance, and stays false
    /// while an item's reveal is starting.
    /// </summary>
    public bool chest_wait, next_item;
    public Image fundo, fundo_icones;
    public Bau bau;
    public Texture[] chests;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // After SetPainel, next_item is still false when the chest is clicked, and ClickBau only
        // schedules NextItem, so that click does not also advance.
        if (Input.GetMouseButtonDown(0) && this.gameObject.activeSelf)
        {
            if (chest_wait)
            {
                chest_wait = false;
                ClickBau();
            }

            if (next_item)
            {
                // Items remain while id_loot is below the count: with 3 items, the clicks after
                // the first and second reveal show the next one, and the click after the third
                // goes to the summary or closes.
                if (bau.items.Count - id_loot > 0)
                {
                    NextItem();
                }
                else
                {
                    if (mostrar_bau)
                    {
                        // Once the summary is showing, further clicks here do nothing.
                        if (!resumo.activeSelf)
                        {
                            MostrarResumo();
                        }
                    }
                    else
                    {
                        Fechar();
                    }
                }
            }
        }
    }

    public void SetPainel (Bau bau)
    {
        id_loot = 0;
        resumo.SetActive(false);

        next_item = false;
        chest_wait = false;
        this.bau = bau;

        // A single-item loot skips the chest and the summary and closes on the click after its
        // item.
        mostrar_bau = bau.items.Count != 1;

        
        if (mostrar_bau)
        {
            // tipo below 3 uses chests[1], 3 to 5 chests[2], above 5 chests[3]; for example tipo 4
            // gives chests[2]. Index 0 is never chosen here.
            int id_chest = 0;
            if (bau.tipo < 3)
                id_chest = 1;
            if (bau.tipo >= 3 && bau.tipo <= 5)
                id_chest = 2;
            if (bau.tipo > 5)
                id_chest = 3;
            mat_chest.materials[0].mainTexture = chests[id_chest];
            anim_chest.transform.parent.gameObject.SetActive(true);
            anim_loot.Play("Idle", 0, 0);
            anim_chest.Play("Intro", 0, 0);
            chest_wait = true;
            obj_count.SetActive(true);
            // The hint hand appears after 3 seconds unless NextItem cancels it first.
            Invoke("ShowHand", 3f);
        }
        else
        {
            NextItem();
            obj_count.SetActive(false);
            anim_chest.transform.parent.gameObject.SetActive(false);
            chest_wait = false;
        }
    }

    public void ShowHand ()
    {
        img_hand.SetActive(true);
    }

    public void ChestWait ()
    {
        chest_wait = true;
    }

    public void ClickBau ()
    {
        anim_chest.Play("Open", 0, 0);
        AudioManager.audio.PlaySoundOpenChest();

        // The delay lets the open animation start before the first item appears.
        Invoke("NextItem", 0.5f);
    }

    public void NextItem ()
    {
        CancelInvoke("ShowHand");
        img_hand.SetActive(false);
        AudioManager.audio.lerp.Stop();
        AudioManager.audio.PlaySoundLoot();
        // Clicks are ignored until NextWait runs 0.2 seconds later, so a fast double click cannot
        // skip an item.
        next_item = false;
        anim_loot.Play("Loot", 0, 0);
        new_animal.SetActive(false);
        Destroy(animal);
        Destroy(currency);

        // Looked up before the branch because both the currency and the animal paths instantiate
        // it.
        GameObject prefab = GetPrefabItem(bau.items[id_loot]);

        if (bau.items[id_loot].item != Item.Tokens)
        {

            obj_currency.SetActive(true);
            obj_animal.SetActive(false);

            own_currency.SetActive(true);
            own_animal.SetActive(false);

            // fundos[0] with fundo_icones[1] is the backdrop for consumables; animals use fundos
            // from index 1 on.
            fundo.sprite = UIManager.manager.playerSettings.fundos[0];
            fundo_icones.sprite = UIManager.manager.playerSettings.fundo_icones[1];

           



            txt_type.text = "CONSUMABLE";
            txt_type.color = new Color32(124, 191, 255, 255);

            // Each balance is raised after SetLerp has read the old value, so the counter animates
            // from old to new total. Dinheiro and Bau have no case, so no model is made and
            // nothing is credited.
            switch (bau.items[id_loot].item)
            {
                case Item.Vida:
                    currency = Instantiate(prefab, obj_currency.transform, false);
                    txt_name.text = "HEALTH TOKENS";
                    img_currency.sprite = UIManager.manager.playerSettings.spr_currency[0];
                    txt_own_currency.GetComponent<LerpText>().SetLerp(Core.main.player.currency_vida, Core.main.player.currency_vida + bau.items[id_loot].qtd, 0.7f);
                    Core.main.player.currency_vida += bau.items[id_loot].qtd;
                    break;
                case Item.Attack:
                    currency = Instantiate(prefab, obj_currency.transform, false);
                    txt_name.text = "DAMAGE TOKENS";
                    img_currency.sprite = UIManager.manager.playerSettings.spr_currency[1];
                    txt_own_currency.GetComponent<LerpText>().SetLerp(Core.main.player.currency_attack, Core.main.player.currency_attack + bau.items[id_loot].qtd, 0.7f);
                    Core.main.player.currency_attack += bau.items[id_loot].qtd;
                    break;
                case Item.Special:
                    currency = Instantiate(prefab, obj_currency.transform, false);
                    txt_name.text = "ABILITY TOKENS";
                    img_currency.sprite = UIManager.manager.playerSettings.spr_currency[2];
                    txt_own_currency.GetComponent<LerpText>().SetLerp(Core.main.player.currency_special, Core.main.player.currency_special + bau.items[id_loot].qtd, 0.7f);
                    Core.main.player.currency_special += bau.items[id_loot].qtd;
                    break;
                case Item.Gold:
                    currency = Instantiate(prefab, obj_currency.transform, false);
                    txt_name.text = "COINS";
                    img_currency.sprite = UIManager.manager.playerSettings.spr_currency[3];
                    txt_own_currency.GetComponent<LerpText>().SetLerp(Core.main.player.credits, Core.main.player.credits + bau.items[id_loot].qtd, 0.7f);
                    Core.main.player.credits += bau.items[id_loot].qtd;
                    break;
                case Item.Gems:
                    currency = Instantiate(prefab, obj_currency.transform, false);
                    txt_name.text = "GEMS";
                    img_currency.sprite = UIManager.manager.playerSettings.spr_currency[4];
                    txt_own_currency.GetComponent<LerpText>().SetLerp(Core.main.player.gems, Core.main.player.gems + bau.items[id_loot].qtd, 0.7f);
                    Core.main.player.gems += bau.items[id_loot].qtd;
                    break;

            }
        }
        else
        {
            obj_animal.SetActive(true);
            obj_currency.SetActive(false);

            own_currency.SetActive(false);
            own_animal.SetActive(true);

            // For Tokens, the item's id indexes the player's animalStats and animals lists.
            txt_name.text = Core.main.player.animalStats[bau.items[id_loot].id].name.ToUpper();

            img_lvl_animal.sprite = UIManager.manager.playerSettings.lvl_rarity[(int)Core.main.player.animalStats[bau.items[id_loot].id].GetRarity()];

            // fundos is offset by one because index 0 is the consumable backdrop; a rarity of
            // value 0 uses fundos[1].
            fundo.sprite = UIManager.manager.playerSettings.fundos[(int)Core.main.player.animalStats[bau.items[id_loot].id].GetRarity() + 1];
            fundo_icones.sprite = UIManager.manager.playerSettings.fundo_icones[0];
            txt_type.text = Core.main.player.animalStats[bau.items[id_loot].id].GetRarity().ToString();
            txt_type.color = UIManager.manager.playerSettings.cor_txt_rarity[(int)Core.main.player.animalStats[bau.items[id_loot].id].GetRarity()];


            animal = Instantiate(prefab, obj_animal.transform, false);
            obj_animal.transform.localRotation = Quaternion.Euler(0, -180, 0);
            
            List<Renderer> rends = new List<Renderer>(animal.transform.GetComponentsInChildren<Renderer>());
            // The tokens text animates against the requirement of the animal's current level, read
            // before its tokens are increased.
            txt_xp_animal.GetComponent<LerpText>().SetLerp(Core.main.player.animals[bau.items[id_loot].id].tokens, Core.main.player.animals[bau.items[id_loot].id].tokens + bau.items[id_loot].qtd, Manager.manager.GetTokensReq(Core.main.player.animals[bau.items[id_loot].id].level), 0.7f);
            Core.main.player.animals[bau.items[id_loot].id].tokens += bau.items[id_loot].qtd;

           
            // A level of 0 or below means the animal was not yet owned; receiving its tokens
            // unlocks it at level 1 and shows the new-animal banner.
            if (Core.main.player.animals[bau.items[id_loot].id].level <= 0)
            {
                Core.main.player.animals[bau.items[id_loot].id].level = 1;
                new_animal.SetActive(true);
                new_animal.GetComponent<Animator>().Play("New Animal Intro", 0, 0);
                AudioManager.audio.PlaySoundOpenChest();
            }

            txt_level_animal.text = Core.main.player.animals[bau.items[id_loot].id].level + string.Empty;
            foreach (Renderer rend in rends)
            {
                rend.material.SetFloat("_Outline", 0.00035f);
            }
        }

        txt_qtd.text = "x" + bau.items[id_loot].qtd;

        // Incremented after the item is shown, so txt_count shows how many remain: with 5 items,
        // after the first it shows 4.
        id_loot++;

        txt_count.text = bau.items.Count - id_loot + string.Empty;

        Invoke("NextWait", 0.2f);
    }

    /// <summary>
    /// Lists every item of the chest, including those already shown; they were credited during
    /// NextItem, so the summary changes no balances.
    /// </summary>
    public void MostrarResumo ()
    {
        AudioManager.audio.lerp.Stop();
        new_animal.SetActive(false);
        Destroy(animal);
        Destroy(currency);
        anim_loot.Play("Idle", 0, 0);
        resumo.SetActive(true);

        for (int i = 0; i < bau.items.Count; i++)
        {
            GameObject child = Instantiate(prefab_LootResumo, contentResumo.transform, false);
            child.GetComponent<LootResult>().SetItem(GetPrefabItem(bau.items[i]), bau.items[i]);
        }

        fundo.sprite = UIManager.manager.playerSettings.fundos[0];
        fundo_icones.sprite = UIManager.manager.playerSettings.fundo_icones[0];
    }

    public void Fechar ()
    {
        AudioManager.audio.lerp.Stop();

        // Summary rows are destroyed here so the next chest starts with an empty list.
        foreach (Transform child in contentResumo.transform)
        {
            Destroy(child.gameObject);
        }

        id_loot = 0;
        next_item = false;
        resumo.SetActive(false);
        fundo.sprite = UIManager.manager.playerSettings.fundos[0];
        fundo_icones.sprite = UIManager.manager.playerSettings.fundo_icones[0];
        // Refreshes the account header so it shows the balances credited during the reveal.
        UIManager.manager.panelConta.Atualizar();

        // "Brawl" and "Shop" reopen their panel and select tab 1 or 0, "RankReward" reopens rank
        // progress; any other value only closes this panel.
        if (UIManager.manager.shopCallback == "Brawl")
        {
            UIManager.manager.OpenBrawl();
            UIManager.manager.Panel_Tabs.GetComponent<PanelTabs>().Click(1);

        }

        if (UIManager.manager.shopCallback == "Shop")
        {
            UIManager.manager.AbrirShop();
            UIManager.manager.Panel_Tabs.GetComponent<PanelTabs>().Click(0);
        }

        if (UIManager.manager.shopCallback == "RankReward")
        {
            UIManager.manager.AbrirRankProgress();
        }

        new_animal.SetActive(false);
        this.gameObject.SetActive(false);

        UIManager.manager.AtualizarNotificationAnimals();
    }

    public void NextWait ()
    {
        next_item = true;
    }

    /// <summary>
    /// Currency models follow the same order as the sprites in NextItem (health, attack, special,
    /// gold, gems); Tokens use skin 0 of the animal with the item's id, and any other kind gives
    /// null.
    /// </summary>
    public GameObject GetPrefabItem (ItemLoot item)
    {
        switch (item.item)
        {
            case Item.Vida:
                return UIManager.manager.playerSettings.currency[0];
            case Item.Attack:
                return UIManager.manager.playerSettings.currency[1];
            case Item.Special:
                return UIManager.manager.playerSettings.currency[2];
            case Item.Gold:
                return UIManager.manager.playerSettings.currency[3];
            case Item.Gems:
                return UIManager.manager.playerSettings.currency[4];
            case Item.Tokens:
                return Core.main.moss.GetSkinModel(0, item.id);
        }
        return null;
    }
}

[System.Serializable]
public class Bau
{
    /// <summary>
    /// Chest type; SetPainel maps it to one of three chest textures.
    /// </summary>
    public int tipo;
    /// <summary>
    /// Items in reveal order; NextItem and MostrarResumo index it directly.
    /// </summary>
    public List<ItemLoot> items;

    public Bau (int tipo, List<ItemLoot> items)
    {
        this.tipo = tipo;
        this.items = items;
    }
}

[System.Serializable]
public class ItemLoot
{
    public int qtd;
    public Item item;
    /// <summary>
    /// For Tokens, the index of the animal that receives the tokens.
    /// </summary>
    public int id;

    public ItemLoot(int qtd, Item item, int id)
    {
        this.qtd = qtd;
        this.item = item;
        this.id = id;
    }

    /// <summary>
    /// Maps an item name to Item; a string with no matching case leaves item at the enum's default
    /// value.
    /// </summary>
    public ItemLoot (int qtd, string item, int id)
    {
        this.qtd = qtd;
        switch (item)
        {
            case "Gold":
                this.item = Item.Gold;
                break;

            case "Gems":
                this.item = Item.Gems;
                break;

            case "Vida":
                this.item = Item.Vida;
                break;

            case "Attack":
                this.item = Item.Attack;
                break;

            case "Special":
                this.item = Item.Special;
                break;

            case "Tokens":
                this.item = Item.Tokens;
                break;

            case "Dinheiro":
                this.item = Item.Dinheiro;
                break;

            case "Bau":
                this.item = Item.Bau;
                break;
        }

        this.id = id;
    }
}
