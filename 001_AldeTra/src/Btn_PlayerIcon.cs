/*
 * Shows one selectable profile icon and locks it when the player does not meet its requirement.
 * SetIcon loads the icon entry by id from UIManager's list and checks one kind of requirement: an
 * unlocked animal, a level, a trophy count or a rank. A failed check dims the image and stores a
 * message, which Click then shows instead of calling ChangeIcon.
 */
using static AldeTra.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Btn_PlayerIcon : MonoBehaviour
{
    public Image img_icon;
    public ProfileIconSettings icon;
    public int id;
    public string msg;
    /// <summary>
    /// Only Bloquear sets this and nothing here clears it, so a locked instance stays locked if
    /// SetIcon runs again.
    /// </summary>
    public bool bloqueado;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetIcon(int id)
    {
        this.id = id;
        icon = UIManager.manager.profileIconList.list[id];
        img_icon.sprite = icon.icon;

        switch (icon.req)
        {
            case TipoReqIcon.Animal:
                // An animal counts as unlocked when its level is above 0; valor_req serves as the
                // animal index.
                if (main.player.animals[icon.valor_req].level <= 0)
                {
                    Bloquear("<color=#ff0000>You need to unlock " + main.player.animalStats[icon.valor_req].name);
                }
                break;
            case TipoReqIcon.Nivel:
                if (main.player.nivel < icon.valor_req)
                {
                    Bloquear("<color=#ff0000>You need to be level " + icon.valor_req);
                }
                break;
            case TipoReqIcon.Trofeus:
                if (main.player.trofeus < icon.valor_req)
                {
                    Bloquear("<color=#ff0000>You need to have " + icon.valor_req + " trophies");
                }
                break;
            case TipoReqIcon.Rank:
                if (main.player.rank < icon.valor_req)
                {
                    Bloquear("<color=#ff0000>You need to be rank " + icon.valor_req);
                }
                break;
        }
    }

    public void Bloquear(string msg)
    {
        this.msg = msg;
        // Dims the icon to 30% gray to show it is locked.
        img_icon.color = new Color(.3f, .3f, .3f);
        this.bloqueado = true;
    }

    public void Click()
    {
        if (!bloqueado)
        {
            main.moss.ChangeIcon(id);
        }
        else
        {
            UIManager.manager.CriarNotification(msg);
        }
    }
}
