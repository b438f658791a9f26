using AldeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the leaderboards. A tap on the row opens that player's profile.
/// </summary>
public class JogadorRank : MonoBehaviour
{
    public TextMeshProUGUI txt_posicao;
    public TextMeshProUGUI txt_nome;
    public TextMeshProUGUI txt_valor;

    public Image img_icon;
    public Image img_fundo;

    public long id;

    /// <summary>
    /// posicao -1 marks a player who is not listed; tipo "nivel" shows the level, else the trophies.
    /// </summary>
    public void SetPanel(int posicao, PlayerRank jogador, string tipo, Color cor)
    {
        id = jogador.id;
        txt_posicao.text = posicao == -1 ? "-" : posicao.ToString();
        txt_nome.text = jogador.nome;
        txt_valor.text = tipo == "nivel" ? jogador.nivel.ToString() : "<sprite=9>" + jogador.trofeus;
        img_icon.sprite = UIManager.manager.profileIconList.list[jogador.id_logo].icon;
        img_fundo.color = cor;
    }

    public void Click()
    {
        UIManager.manager.GetProfile(id);
    }
}
