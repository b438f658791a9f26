/*
 * Drives one skin entry in the animal panel. SetBtn fills it from an AnimalSkins record and marks
 * it owned or for sale. Click then either buys the skin or selects it, depending on that owned
 * flag. Ownership is read from and written to the per-animal skins list on Core.main.player.
 */
using UnityEngine;
using TMPro;
using AldeTra;
using UnityEngine.UI;
public class SkinBtn : MonoBehaviour {
    public AnimalSkins skin;

    //skin info
    public TextMeshProUGUI txt_cost;
    public Image btn;
    public GameObject content;
    public GameObject buy;
    public GameObject select;

    public bool comprada;

    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }

    public void SetBtn (AnimalSkins skin) {
        this.skin = skin;
        
        GameObject modelo = Instantiate (Core.main.moss.GetSkinModel (skin.id_skin, skin.id_animal), content.transform, false);
        modelo.GetComponent<MudarOutline> ().OutlineFino ();

        // A skin counts as owned when its id is in the animal's skins list or when the id is zero
        // or less, so such ids never show a price. Owned entries get btns[1] and unowned ones
        // btns[3].
        if (Core.main.player.animals[skin.id_animal].skins.Contains(skin.id_skin) || skin.id_skin <= 0) {
            buy.SetActive(false);
            select.SetActive(true);
            comprada = true;
            btn.sprite = Panel_Animal.panel_animal.btns[1];
        } else {
            // Only "Gems" and "Gold" write a price; any other cost type leaves txt_cost as it was.
            if(skin.tipo_custo == "Gems") {
                txt_cost.text = "<sprite=1>" + skin.custo;
            }
            if (skin.tipo_custo == "Gold") {
                txt_cost.text = "<sprite=0>" + skin.custo;
            }

            btn.sprite = Panel_Animal.panel_animal.btns[3];

            comprada = false;
        }
    }

    public void Click() {
        if (!comprada) {
            // The balance checked defaults to gems and switches to credits only for "Gold", so any
            // other cost type is compared against gems.
            int custo = Core.main.player.gems;
            if (skin.tipo_custo == "Gold") {
                custo = Core.main.player.credits;
            }
            if (custo >= skin.custo) {
                // shopCallback "Skin" makes UIManager.ComprarItem refresh the skin list instead of
                // opening loot on a "1" reply. The balance and ownership below change locally
                // right away, without waiting for that reply.
                UIManager.manager.shopCallback = "Skin"; 
                Core.main.moss.PurchaseItem (skin.id_skin + "", "Skin");
                UIManager.manager.comprar = true;
                if (skin.tipo_custo == "Gems") {
                    Core.main.player.gems -= skin.custo;
                }
                if (skin.tipo_custo == "Gold") {
                    Core.main.player.credits -= skin.custo;
                }
                
                Core.main.player.animals[skin.id_animal].skins.Add(skin.id_skin);
                comprada = true;
            } else {
                UIManager.manager.CriarNotification("<color=#ff0000>Insufficient funds.");
            }
            
        } else {
            // Selecting both informs moss and writes selec_skin on the local player.
            Core.main.moss.UpdateSkin (skin.id_skin, skin.id_animal);
            Core.main.player.animals[skin.id_animal].selec_skin = skin.id_skin;
            UIManager.manager.CriarNotification("<color=#00ff00>Skin selected!");
            AudioManager.audio.PlaySoundOpenChest();
        }
    }
}
