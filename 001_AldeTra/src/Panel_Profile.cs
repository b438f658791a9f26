/*
 * Fills the profile panel for any player's profile. It shows name, level, XP and trophy progress
 * within the current rank, wins, kills, favourite animal, play time, and one card for each
 * unlocked animal. The change-icon button appears only when the profile is the local player's.
 * MudarIconProfile swaps to an icon chooser listing every icon in a fixed order, and FecharIcon
 * swaps back. AtualizarIcon redraws the local player's icon both here and on the account panel.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AldeTra;

public class Panel_Profile : MonoBehaviour
{

    public TextMeshProUGUI txt_nome, txt_nivel, txt_xp, txt_rank, txt_trofeus, txt_wins, txt_kills, txt_time_palyed, txt_favorite_animal, txt_animals;

    public Image barra_xp, barra_trofeus, img_icon, img_rank;

    public GameObject content_animals, prefab_animal;

    public GameObject profile;
    public GameObject chooseIcon;
    public GameObject content_icons;
    public GameObject prefab_icon;
    public GameObject btn_changeIcon;

    void Start()
    {

    }
    void Update()
    {
    }
    public void SetPainel(PlayerProfile profile)
    {
        txt_nome.text = profile.name;
        txt_nivel.text = profile.nivel + string.Empty;
        txt_rank.text = profile.rank + string.Empty;
        txt_xp.text = profile.xp + "/" + Manager.manager.GetLevelUpMax(profile.nivel);
        barra_xp.fillAmount = (float)profile.xp / Manager.manager.GetLevelUpMax(profile.nivel);
        txt_trofeus.text = profile.trofeus + "/" + Manager.manager.GetTrofeusMax(profile.rank);

        // id_logo is used as a position in the icon list, not matched against an entry's id.
        img_icon.sprite = UIManager.manager.profileIconList.list[profile.id_logo].icon;
        img_rank.sprite = Manager.manager.GetIconRank(profile.rank);


        if (profile.rank > 1)
        {
            // Progress within the current rank band. For example, band limits of 100 and 250 with
            // 175 trophies give 75 / 150 = 0.5.
            barra_trofeus.fillAmount = (float)(profile.trofeus - Manager.manager.GetTrofeusMax(profile.rank - 1)) / (float)(Manager.manager.GetTrofeusMax(profile.rank) - Manager.manager.GetTrofeusMax(profile.rank - 1));
        }
        else
        {
            barra_trofeus.fillAmount = (float)profile.trofeus / Manager.manager.GetTrofeusMax(profile.rank);
        }

        txt_animals.text = "ANIMALS (" + profile.animals.FindAll(a => a.level > 0).Count + "/" + Core.main.player.animalStats.Count + ")";
        txt_wins.text = "WINS\n<color=#FFEF90>" + profile.wins;
        txt_kills.text = "KILLS\n<color=#FFEF90>" + profile.kills;
        txt_favorite_animal.text = "FAVORITE ANIMAL\n<color=#FFEF90>" + Manager.manager.GetMostPlayedAnimal(profile.animals).ToUpper();

        // Reads time_played as seconds. For example, 7500 gives 2H 5M, and leftover seconds are
        // dropped.
        long horas = profile.time_played / (60 * 60);
        long rest = profile.time_played % (60 * 60);
        long minutes = rest / 60;
        txt_time_palyed.text = "TIME PLAYED\n<color=#FFEF90>" + horas + "H " + minutes + "M ";


        foreach (Transform child in content_animals.transform)
        {
            // Destroy runs at the end of the frame, so old cards stay alongside the new ones until
            // then.
            Destroy(child.gameObject);
        }
        for (int i = 0; i < profile.animals.Count; i++)
        {
            if (profile.animals[i].level > 0)
            {
                GameObject btnAnimal = Instantiate(prefab_animal, content_animals.transform, false);
                // The card gets the loop index as its id, with no bar, no selection and no
                // training.
                btnAnimal.GetComponent<Btn_Animal>().SetAnimal(profile.animals[i], i, false, false, false);
            }
        }

        if (profile.id != Core.main.player.id)
        {
            btn_changeIcon.SetActive(false);
        }
        else
        {
            btn_changeIcon.SetActive(true);
        }
    }

    public void MudarIconProfile()
    {
        profile.SetActive(false);
        chooseIcon.SetActive(true);
        foreach (Transform child in content_icons.transform)
        {
            Destroy(child.gameObject);
        }

        List<ProfileIconSettings> icons = UIManager.manager.profileIconList.list;
        // OrderBy is a stable sort, so the second sort groups icons by requirement type and keeps
        // them ordered by requirement value within each type.
        icons = icons.OrderBy(p => p.valor_req).ToList();
        icons = icons.OrderBy(p => p.req).ToList();

        // The sorted copy has the same count as the source list, so indexing icons stays in range.
        for (int i = 0; i < UIManager.manager.profileIconList.list.Count; i++)
        {
            var btnIcon = Instantiate(prefab_icon, content_icons.transform, false);
            btnIcon.GetComponent<Btn_PlayerIcon>().SetIcon(icons[i].id);
        }
    }

    public void AtualizarIcon()
    {
        img_icon.sprite = UIManager.manager.profileIconList.list[Core.main.player.id_logo].icon;
        UIManager.manager.panelConta.img_icon.sprite = UIManager.manager.profileIconList.list[Core.main.player.id_logo].icon;
    }

    public void FecharIcon()
    {
        profile.SetActive(true);
        chooseIcon.SetActive(false);
    }

}
