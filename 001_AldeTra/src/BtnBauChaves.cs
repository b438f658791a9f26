/*
 * Shows the player's progress toward a purchase paid in keys, and spends the keys when the button
 * is pressed. Atualizar reads either the ordinary or the win key count, as chosen by win, and the
 * cost of the matching shop item. It then fills the bar, swaps the button sprite and shows how
 * many purchases the keys cover. Click calls PurchaseItem, subtracts the cost locally and
 * refreshes; with too few keys it only raises a notification.
 */
using static AldeTra.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BtnBauChaves : MonoBehaviour {
    public TextMeshProUGUI txt_chaves,txt_qtd;
    public Image btn, barra;
    public Sprite[] btns;
    /// <summary>
    /// Cached by Atualizar and read by Click, so Atualizar must run first; Start does this.
    /// </summary>
    int custo, currency;
    public bool win;

    // Use this for initialization
    void Start() {
        Atualizar();
    }

    // Update is called once per frame
    void Update() {       
    }

    public void Atualizar(){                            
        if (win)
        {
            currency = main.player.chaves_bau_win;
            custo = main.player.shopItems.Find(i => i.nome == "bau_chaves_win").custo;
            txt_chaves.text = "<sprite=" + 13 +">" + currency.ToString() + "/" + custo.ToString();
        }
        else
        {
            currency = main.player.chaves_bau;
            custo = main.player.shopItems.Find(i => i.nome == "bau_chaves").custo;
            txt_chaves.text = "<sprite=" + 12 + ">" + currency.ToString() + "/" + custo.ToString();
        }

        // The ratio can exceed 1 when keys pile up: 25 keys at cost 10 gives 2.5, and the image
        // clamps that to a full bar.
        barra.fillAmount = (float)currency / custo;

        if (currency >= custo)
        {
            btn.sprite = btns[1];
            txt_qtd.transform.parent.gameObject.SetActive(true);
            // Integer division gives the number of whole purchases available: 25 keys at cost 10
            // shows 2.
            txt_qtd.text = (currency / custo).ToString();
        }
        else
        {
            btn.sprite = btns[0];            
            txt_qtd.transform.parent.gameObject.SetActive(false);
        }
    }

    public void Click(){
        if (currency >= custo)
        {
            // Tags the pending purchase as "Brawl" before PurchaseItem runs.
            UIManager.manager.shopCallback = "Brawl";
            if (!win)
            {
                main.moss.PurchaseItem("bau_chaves", "Item");
                main.player.chaves_bau -= custo;
            }
            else
            {
                main.moss.PurchaseItem("bau_chaves_win", "Item");
                main.player.chaves_bau_win -= custo;
            }            
            Atualizar();
        }
        else
        {
            if (!win)
            {
                UIManager.manager.CriarNotification("<color=#ff0000>You need " + custo + " keys");
            }
            else
            {
                UIManager.manager.CriarNotification("<color=#ff0000>You need " + custo + " victory keys");
            }
        }

    }
}
