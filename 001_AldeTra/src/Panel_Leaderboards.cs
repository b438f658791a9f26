/*
 * Fills the leaderboard list from a LeaderBoard response and switches between the trophy and level
 * rankings. Switching sends a request through Core.main.moss and recolours the buttons at once.
 * tipo itself changes only when the response reaches SetLeaderboards.
 */
using AldeTra;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Leaderboards : MonoBehaviour
{
    public GameObject content;
    public GameObject prefab_rank;
    public JogadorRank self_player;

    public Image btn_trofeus;
    public Image btn_nivel;
    public Image btn_global;
    public Image btn_local;

    /// <summary>
    /// Needs at least three colours: 0 marks the active button and the player's own row, 1 the
    /// inactive button, and 2 every other row.
    /// </summary>
    public Color[] cor_btn;

    public string tipo = "trofeus";

    public void SetLeaderboards(LeaderBoard board)
    {
        tipo = board.tipo;
        UpdateBtns();

        // Destroy is deferred, so the old rows disappear at the end of the frame.
        foreach (Transform child in content.transform)
            Destroy(child.gameObject);

        for (int i = 0; i < board.leaderboard.Count; i++)
        {
            if (board.leaderboard[i].trofeus > 0)
            {
                GameObject rankObj = Instantiate(prefab_rank, content.transform, false);
                // Rank comes from list position, so skipped zero-trophy entries still use a
                // number. If index 1 has no trophies, index 2 shows rank 3.
                rankObj.GetComponent<JogadorRank>().SetPanel(i + 1, board.leaderboard[i], tipo, cor_btn[2]);
                if (board.leaderboard[i].id == Core.main.player.id)
                {
                    rankObj.GetComponent<JogadorRank>().img_fundo.color = cor_btn[0];
                    self_player.SetPanel(i + 1, board.leaderboard[i], tipo, cor_btn[0]);
                }
            }
            else if (board.leaderboard[i].id == Core.main.player.id)
            {
                // The player's own entry with zero trophies gets no row and shows rank -1 in the
                // self panel.
                self_player.SetPanel(-1, board.leaderboard[i], tipo, cor_btn[0]);
            }
        }
    }

    public void UpdateBtns()
    {
        // Any other tipo leaves both button colours unchanged.
        if (tipo == "trofeus")
        {
            btn_trofeus.color = cor_btn[0];
            btn_nivel.color = cor_btn[1];
        }
        if (tipo == "nivel")
        {
            btn_trofeus.color = cor_btn[1];
            btn_nivel.color = cor_btn[0];
        }
    }

    public void Trofeus()
    {
        if (tipo != "trofeus")
        {
            Core.main.moss.GetLeaderboards("trofeus");
            btn_trofeus.color = cor_btn[0];
            btn_nivel.color = cor_btn[1];
        }
    }

    public void Nivel()
    {
        if (tipo != "nivel")
        {
            Core.main.moss.GetLeaderboards("nivel");
            btn_trofeus.color = cor_btn[1];
            btn_nivel.color = cor_btn[0];
        }
    }

    public void Global()
    {
        UIManager.manager.CriarNotification("<color=#ff0000>Coming soon");
    }

    public void Local()
    {
        UIManager.manager.CriarNotification("<color=#ff0000>Coming soon");
    }
}
