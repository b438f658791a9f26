/*
 * Fills the rank panel once at start with the player's name, rank, rank icon, and trophy count
 * against the rank's maximum, then sets the trophy progress bar.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BtnRankMenu : MonoBehaviour
{
    public TextMeshProUGUI txt_nome, txt_rank, txt_trofeus;
    public Image img_rank, barra_trofeus;

    // Use this for initialization
    void Start()
    {
        txt_nome.text = AldeTra.Core.main.player.name;
        txt_rank.text = AldeTra.Core.main.player.rank.ToString();
        txt_trofeus.text = "<sprite=9>" + AldeTra.Core.main.player.trofeus + "/" + Manager.manager.GetTrofeusMax(AldeTra.Core.main.player.rank);
        img_rank.sprite = Manager.manager.GetIconRank(AldeTra.Core.main.player.rank);        

        // Above rank 1, the bar measures progress inside the current band. For example, 150
        // trophies with a previous maximum of 100 and a current maximum of 200 gives
        // (150-100)/(200-100) = 0.5. Rank 1 has no lower band, so it divides by the maximum alone.
        if (AldeTra.Core.main.player.rank > 1)
        {
            barra_trofeus.fillAmount = (float)(AldeTra.Core.main.player.trofeus - Manager.manager.GetTrofeusMax(AldeTra.Core.main.player.rank - 1)) / (float)(Manager.manager.GetTrofeusMax(AldeTra.Core.main.player.rank) - Manager.manager.GetTrofeusMax(AldeTra.Core.main.player.rank - 1));
        }
        else
        {
            barra_trofeus.fillAmount = (float)AldeTra.Core.main.player.trofeus / Manager.manager.GetTrofeusMax(AldeTra.Core.main.player.rank);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
