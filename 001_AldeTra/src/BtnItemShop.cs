/*
 * A shop button that fills its labels and icons from the player's shop or daily-offer data on
 * Start, then routes taps through a confirm panel to a purchase. SetItem overwrites the
 * inspector-configured ItemShop with the server entry found by nome. It then chooses between a
 * currency, chest or animal-token display, formats the price, sets collected, and ends with
 * SetDesc building the description from tipo. Click opens the confirmation on the first tap. While
 * the panel is open, a tap either plays a video for the free "daily0" chest or calls
 * CheckCurrency. CheckCurrency charges gold or gems locally or hands real-money purchases to a
 * store; Comprar then closes the panel and opens the loot view.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using AldeTra;

public class BtnItemShop : MonoBehaviour
{
    /// <summary>
    /// Key for finding the matching entry in shopItems or itemDailies, and the product ID passed to
    /// the store for real-money items.
    /// </summary>
    public string nome;
    /// <summary>
    /// Starts with inspector values; SetItem overwrites its cost, cost type and first loot entry
    /// when a server entry matches nome.
    /// </summary>
    public ItemShop item;
    public TextMeshProUGUI txt_custo;
    public TextMeshProUGUI txt_qtd;
    public Image img_barra;

    public Image fundo_animal;
    public GameObject animal;
    public Image icone;
    public Image icone_animal;
    public Image icone_video;
    public TextMeshProUGUI txt_xp_barra;

    /// <summary>
    /// Chooses the itemDailies lookup over shopItems, and the "Daily" purchase category over
    /// "Item".
    /// </summary>
    public bool daily;
    string custo;
    string qtd;

    /// <summary>
    /// While true, Click only shows a notification. SetItem recomputes it from the chest timer or
    /// the daily entry's collected flag.
    /// </summary>
    public bool collected;

    /// <summary>
    /// tipo comes from the server entry, or is forced to "Bau" for multi-entry bundles; SetDesc
    /// switches on it.
    /// </summary>
    public string desc, tipo;
    // Start is called before the first frame update
    void Start()
    {
        // Runs on Start, so Core.main.player and UIManager.manager must already hold their data
        // when the button becomes active.
        SetItem();
    }

    static Dictionary<string, int> bt; 

    // Update is called once per frame
    void Update()
    {
    }

    public void Click()
    {
        if (!collected)
        {
            // A free "daily0" chest is ignored without any message while hora_bau is above zero,
            // even if collected was not set.
            if(item.nome == "daily0")
            {
                if(UIManager.manager.hora_bau > 0)
                {
                    return;
                }
            }

            // CheckCurrency sets comprar to true after sending a gold or gem purchase, so further
            // taps do nothing while that flag stays set.
            if (!UIManager.manager.comprar)
            {
                // Two-step flow: the first tap opens the confirm panel for this button, and a tap
                // while the panel is active carries out the purchase.
                if (!UIManager.manager.Panel_ConfirmPurchase.activeSelf)
                {
                    UIManager.manager.AbrirConfirmPurchase(this);
                }
                else
                {
                    if (item.nome == "daily0")
                    {
                        // The free daily chest is paid for by watching a video rather than with
                        // currency.
                        VideoAds.video.VerVideoBau();
                    }
                    else
                    {
                        CheckCurrency();
                    }
                }
                    
            }
        }
        else
        {
            if (item.nome != "daily0")
            {
                UIManager.manager.CriarNotification("<color=#ff0000>Already Collected");
            }
            else
            {
                UIManager.manager.CriarNotification("<color=#ff0000>Need to wait before collecting again");
            }
            

        }
        
    }


    public void CheckCurrency()
    {
        int moneyPlayer = 0;
        // Real-money items (Item.Dinheiro) match neither case, so moneyPlayer stays 0. The
        // condition below therefore lets Dinheiro through on cost type alone.
        switch (item.tipoCusto)
        {
            case Item.Gold:
                moneyPlayer = Core.main.player.credits;
                break;

            case Item.Gems:
                moneyPlayer = Core.main.player.gems;
                break;
        }

        //PARA COMPRAR COM GOLD/GEMAS
        if (moneyPlayer >= item.custo || item.tipoCusto == Item.Dinheiro)
        {
            if(item.tipoCusto == Item.Dinheiro)
            {
                // The aptoide flag picks which store path handles the real-money product.
                if (!Core.Instance.aptoide)
                {
                    PurchaserUnity.purchaser.BuyProductID(nome);

                }
                else
                {
                    Logic.logic.BuyProduct(nome);
                }
            }
            else
            {
                // Records that the purchase came from the shop before the request is sent.
                UIManager.manager.shopCallback = "Shop";
                if (!daily)
                {
                    Core.main.moss.PurchaseItem(nome, "Item");
                }
                else
                {
                    Core.main.moss.PurchaseItem(nome, "Daily");
                }

                // The balance is reduced locally in the same call that sends the request. Example:
                // 500 credits and custo 200 leaves 300 credits.
                UIManager.manager.comprar = true;
                switch (item.tipoCusto)
                {
                    case Item.Gold:
                        Core.main.player.credits -= item.custo;
                        break;

                    case Item.Gems:
                        Core.main.player.gems -= item.custo;
                        break;
                }
            }
          
        }
        else
        {
            UIManager.manager.CriarNotification("<color=#ff0000>Insufficient funds.");


        }
    }

    public void Comprar()
    {
        UIManager.manager.FecharConfirmPurchase();
        // Opens the loot view with a chest built from every ItemLoot in item.items.
        UIManager.manager.AbrirLoot(new Bau(0, item.items));
    }

    public void SetItem()
    {
        ShopItem shopItem;
        if (!daily)
        {
            shopItem = Core.main.player.shopItems.Find(x => x.nome == nome);
        }
        else
        {
            // Daily entries wrap their ShopItem, so the match is made on the wrapped item's nome.
            shopItem = Core.main.player.itemDailies.Find(x => x.item.nome == nome).item;
        }
        

        // With no match the inspector values (and tipo) stay.
        if(shopItem != null)
        {
            // Only the first loot entry is refreshed from the server, so bundles with more entries
            // keep the rest as set in the inspector.
            item.items[0].qtd = shopItem.qtd;
            item.custo = shopItem.custo;
            // GetItemTipo turns the server's type strings into Item values for both the price
            // currency and the reward.
            item.tipoCusto = Core.main.player.GetItemTipo(shopItem.tipo_custo);
            item.items[0].item = Core.main.player.GetItemTipo(shopItem.tipo);
            item.items[0].id = shopItem.id_token;
            tipo = shopItem.tipo;
        }
        

        // A single entry shows as currency or animal tokens; several entries show as a bundle
        // labelled with item.nome.
        if(item.items.Count == 1)
        {
            if (item.items[0].item != Item.Tokens)
            {
                animal.SetActive(false);

                if(tipo != "Bau")
                {
                    // The Item value is used both as the TextMesh Pro sprite index and as the
                    // index into cor_txt_currency. The label reads that sprite followed by the
                    // quantity.
                    txt_qtd.text = "<sprite="+(int)item.items[0].item +">" + item.items[0].qtd;
                    txt_qtd.color = UIManager.manager.playerSettings.cor_txt_currency[(int)item.items[0].item];
                }
                else
                {
                    txt_qtd.text = "BRAWL BOX";
                    txt_qtd.color = Color.white;
                }
                

                if (daily)
                {
                    switch (shopItem.tipo)
                    {
                        case "Vida":
                            icone.sprite = UIManager.manager.playerSettings.spr_shop[0];
                            break;

                        case "Attack":
                            icone.sprite = UIManager.manager.playerSettings.spr_shop[1];
                            break;

                        case "Special":
                            icone.sprite = UIManager.manager.playerSettings.spr_shop[2];
                            break;

                        case "Gold":
                            icone.sprite = UIManager.manager.playerSettings.spr_shop[3];
                            break;

                        case "Gems":
                            icone.sprite = UIManager.manager.playerSettings.spr_shop[4];
                            break;

                        case "Bau":
                            // The chest icon grows with quantity. For example, qtd 2 uses
                            // spr_shop[5], 4 uses spr_shop[6] and 6 uses spr_shop[7].
                            if(shopItem.qtd < 3)
                            {
                                icone.sprite = UIManager.manager.playerSettings.spr_shop[5];
                            }
                            if(shopItem.qtd >= 3 && shopItem.qtd <= 5)
                            {
                                icone.sprite = UIManager.manager.playerSettings.spr_shop[6];
                            }
                            if(shopItem.qtd > 5)
                            {
                                icone.sprite = UIManager.manager.playerSettings.spr_shop[7];
                            }
                            break;
                    }
                }

            }
            else
            {
                animal.SetActive(true);

                // Rarity maps to 5–8, and any unmatched string stays at 5. The value is the sprite
                // index, and value minus 5 indexes the colour and background tables; "epic" gives
                // sprite 7 and index 2.
                int raridade = 5;
                switch (Core.main.player.animalStats[item.items[0].id].rarity)
                {
                    case "common":
                        raridade = 5;
                        break;

                    case "rare":
                        raridade = 6;
                        break;

                    case "epic":
                        raridade = 7;
                        break;

                    case "lendary":
                        raridade = 8;
                        break;
                }

                txt_qtd.text = "<sprite=" + raridade + ">" + item.items[0].qtd;
                txt_qtd.color = UIManager.manager.playerSettings.cor_txt_rarity[raridade-5];

                // Shows owned tokens over the amount needed for the animal's current level. For
                // example, 30 tokens with 60 required gives "30/60" and a half-filled bar.
                txt_xp_barra.text = "" + Core.main.player.animals[item.items[0].id].tokens + "/" + Manager.manager.GetTokensReq(Core.main.player.animals[item.items[0].id].level);
                img_barra.fillAmount = (Core.main.player.animals[item.items[0].id].tokens * 1f) / (Manager.manager.GetTokensReq(Core.main.player.animals[item.items[0].id].level) * 1f);
                
                icone_animal.sprite = UIManager.manager.playerSettings.icones[item.items[0].id];
                fundo_animal.sprite = UIManager.manager.playerSettings.fundo_animal[raridade-5];

            }
            
        }
        else
        {
            // Multi-entry bundles are always described as chests.
            tipo = "Bau";

            animal.SetActive(false);
            txt_qtd.text = item.nome;
            txt_qtd.color = Color.white;

        }

        

        txt_custo.color = Color.white;
        // The default price is the cost-currency sprite plus custo. Real-money items replace it
        // with the store's localized price and ISO currency code.
        txt_custo.text = "<sprite=" + (int)item.tipoCusto + ">" + item.custo;
        if (item.tipoCusto == Item.Dinheiro)
        {
            txt_custo.text = PurchaserUnity.m_StoreController.products.WithID(nome).metadata.localizedPrice.ToString() + " " + PurchaserUnity.m_StoreController.products.WithID(nome).metadata.isoCurrencyCode;
            
        }
        // Zero or negative cost shows FREE. For "daily0" this also reveals the video icon and,
        // while the chest timer runs, marks the button collected.
        if (item.custo <= 0)
        {
            txt_custo.text = "<color=#ffffff>FREE";
            if (item.nome == "daily0")
            {
                if (icone_video != null)
                {
                    icone_video.gameObject.SetActive(true);
                }
            }

            if (UIManager.manager.hora_bau > 0)
            {
                
                collected = true;
            }
        }
        // The video icon is hidden on every item other than "daily0".
        if(item.nome != "daily0")
        {
            if (icone_video != null)
            {
                icone_video.gameObject.SetActive(false);
            }
        }
        
        // Only non-"daily0" dailies read the server's collected flag (1 = taken); the free
        // "daily0" keeps the collected value set above from the chest timer.
        if(daily && shopItem.nome != "daily0")
        {
            if (Core.main.player.itemDailies.Find(x => x.item.nome == nome).collected == 1)
            {
                collected = true;
                txt_custo.text = "<sprite=11>COLLECTED";
            }
            else
            {
                collected = false;
            }
        }
        else if (item.nome != "daily0" || UIManager.manager.hora_bau <= 0)
        {
            collected = false;
        }

        // Called last because it reads tipo and the quantities refreshed above.
        SetDesc();
    }

    public void SetDesc() 
    {
        // An unmatched tipo leaves desc unchanged from its previous value.
        switch (tipo)
        {
            case "Gold":
                desc = "CONTAINS <color=#FFDD52> "+item.items[0].qtd+" COINS</color>. USE COINS TO UPGRADE YOUR ANIMALS AND PURCHASE ITEMS.";
                break;

            case "Gems":
                desc = "CONTAINS <color=#EB65FF> " + item.items[0].qtd + " GEMS</color>. USE GEMS TO PURCHASE ITEMS AND SKINS.";
                break;

            case "Vida":
                desc = "CONTAINS <color=#FF8D7B> " + item.items[0].qtd + " HEALTH TOKENS</color>. USE HEALTH TOKENS TO UPGRADE YOUR ANIMAL HEALTH.";
                break;

            case "Attack":
                desc = "CONTAINS <color=#60CDFF> " + item.items[0].qtd + " DAMAGE TOKENS</color>. USE DAMAGE TOKENS TO UPGRADE YOUR ANIMAL ATTACK.";
                break;

            case "Special":
                desc = "CONTAINS <color=#FFDA00> " + item.items[0].qtd + " SPECIAL TOKENS</color>. USE SPECIAL TOKENS TO UPGRADE YOUR ANIMAL SPECIAL ATTACK.";
                break;

            case "Tokens":
                // Animal tokens take the animal's name from animalStats using the loot entry's id.
                desc = "CONTAINS <color=#FFDD52> " + item.items[0].qtd + " "+ Core.main.player.animalStats[item.items[0].id].name+" TOKENS</color>. USE TOKENS TO UPGRADE "+ Core.main.player.animalStats[item.items[0].id].name+" LEVEL.";
                break;

            case "Bau":
                // For chests, the first entry's quantity is shown as a value multiplier.
                desc = "CONTAINS GOLD, UPGRADE TOKENS AND ANIMAL TOKENS.<color=#FFDD52> x"+item.items[0].qtd+" VALUE.";
                break;
        }
        
    }
}

/// <summary>
/// Serializable so the loot list, cost, name and cost currency can be set in the inspector on each
/// button.
/// </summary>
[System.Serializable]
public class ItemShop
{
    public List<ItemLoot> items;
    public int custo;
    public string nome;
    public Item tipoCusto;
    
}
