/*
 * Shows one animal as a card in a list. SetAnimal takes the progress data and an index into the
 * player's animal stats and icon tables, picks the rarity artwork, then calls Atualizar to draw
 * level, name and token progress. A level of 0 or less draws the card as locked and greyed.
 * SelecAnimal routes a tap either to joining a match, to training, or to the animal detail panel.
 * OnEnable redraws only after SetAnimal has run.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AldeTra;

public class Btn_Animal : MonoBehaviour
{

    /// <summary>
    /// Used as an index into Core.main.player.animalStats and the icon list.
    /// </summary>
    public int id;

    public bool locked = true;
    public TextMeshProUGUI txt_nome, txt_lvl, txt_xp;
    public Image img_fundo, img_barra, img_lvl, img_icon, img_locked;
    public GameObject barra;
    public Raridade raridade;
    public Color cor_barra;


    public bool selectable = true;
    public bool set;

    private bool training;
    /// <summary>
    /// Remembers whether the caller wants the progress bar, so Atualizar can restore it after
    /// unlocking.
    /// </summary>
    private bool mostrarBarra;

    public AnimalProgress animal;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        if (set)
        {
            Atualizar();
        }
    }

    public void SetAnimal(AnimalProgress animal, int id, bool barra, bool selectable, bool training)
    {
        this.id = id;
        this.animal = animal;

        this.selectable = selectable;

        this.training = training;

        // Rarity is cast to int and used to index the background, level and text-colour tables,
        // which must cover every rarity.
        raridade = Core.main.player.animalStats[id].GetRarity();

        img_fundo.color = Color.white;

        img_fundo.sprite = UIManager.manager.playerSettings.fundo_animal[(int)raridade];
        img_lvl.sprite = UIManager.manager.playerSettings.lvl_rarity[(int)raridade];
        img_icon.sprite = UIManager.manager.playerSettings.icones[id];

        Atualizar();

        MostrarBarra(barra);

        set = true;
    }

    public void Atualizar()
    {

        if (animal.level > 0)
        {
            img_lvl.gameObject.SetActive(true);
            txt_nome.color = UIManager.manager.playerSettings.cor_txt_rarity[(int)raridade];
            txt_nome.text = Core.main.player.animalStats[id].name.ToUpper();
            img_fundo.color = Color.white;
            img_icon.color = Color.white;
            img_locked.gameObject.SetActive(false);
            barra.SetActive(mostrarBarra);
            locked = false;
        }
        else
        {
            img_lvl.gameObject.SetActive(false);
            txt_nome.text = "LOCKED";
            txt_nome.color = Color.grey;
            barra.SetActive(false);
            img_locked.gameObject.SetActive(true);
            img_icon.color = new Color(0.5f, 0.5f, 0.5f);
            img_fundo.color = new Color(0.5f, 0.5f, 0.5f);
            locked = true;
        }

        txt_lvl.text = animal.level + string.Empty;

        // Enough tokens for the next level shows UPGRADE on a green bar. Otherwise the count is
        // shown and the bar returns to cor_barra.
        if (animal.tokens >= Manager.manager.GetTokensReq(animal.level))
        {
            txt_xp.text = "UPGRADE";
            img_barra.color = new Color32(40, 255, 40, 180);
        }
        else
        {
            txt_xp.text = animal.tokens + "/" + Manager.manager.GetTokensReq(animal.level);
            if (img_barra.color != cor_barra)
            {
                img_barra.color = cor_barra;
            }

        }


        // For example, 30 tokens against 60 required gives 0.5. Unity clamps fillAmount to the
        // range 0 to 1, so a surplus shows a full bar.
        img_barra.fillAmount = (float)animal.tokens / Manager.manager.GetTokensReq(animal.level);
    }

    public void SelecAnimal()
    {
        if (selectable)
        {
            if (!locked)
            {
                // In pick mode the tap chooses the animal, for a battle royale match or for
                // training. Otherwise it opens the detail panel.
                if (UIManager.manager.pickAnimal)
                {

                    if (!training)
                    {
                        UIManager.manager.lobby.JoinBattleRoyale(id);
                    }
                    else
                    {
                        UIManager.manager.OpenTraining(id);
                    }

                }
                else
                {
                    UIManager.manager.AbrirAnimal();
                    UIManager.manager.Panel_Animal.GetComponent<Panel_Animal>().SetPanel(id, txt_nome.text, raridade);
                }
            }
            else
            {
                UIManager.manager.CriarNotification("<color=#ff0000>You need to unlock this animal first.");
            }
        }


    }

    public void MostrarBarra(bool mostrar)
    {
        mostrarBarra = mostrar;
        barra.SetActive(mostrar);

        // A locked animal never shows the bar, whatever was requested.
        if (animal.level <= 0)
        {
            barra.SetActive(false);
        }
    }
}
