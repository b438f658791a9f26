/*
 * Builds a horizontal trophy road. SetPainel sizes a bar at three units per trophy up to 50 past
 * the last reward. It fills the bar to the player's trophies and places a marker, one button per
 * rank reward and one marker per rank threshold along it. Atualizar refreshes the existing reward
 * buttons, or builds the panel if none exist yet. MudarPosition scrolls the content so the
 * player's marker sits near the left edge. Other code reaches the panel through the static
 * reference set in Awake.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AldeTra;

public class PanelRankRewards : MonoBehaviour
{
    public GameObject prefab_reward, prefab_nivel, content;
    public Image img_barra, img_barra_fill;
    public TextMeshProUGUI trofeus_atuais;
    public int max_trofeus;

    public Sprite[] btns;

    public List<BtnRankReward> btns_reward;

    public static PanelRankRewards panelRankRewards;

    /// <summary>
    /// Horizontal units per trophy, used for the bar length and every marker position.
    /// </summary>
    private int x_trofeu = 3;
    public int n_premios = 5;
    // Use this for initialization

    void Awake()
    {
        panelRankRewards = this;
    }
    void Start()
    {
        SetPainel();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        MudarPosition();
    }

    public void SetPainel()
    {
        n_premios = Core.main.player.rewardsRank.Count;

        // The list must not be empty. For example, a last reward at 600 trophies gives a maximum
        // of 650 and a bar 1950 units wide.
        max_trofeus = Core.main.player.rewardsRank[Core.main.player.rewardsRank.Count - 1].trofeus + 50;

        int atual = Core.main.player.trofeus;
        // Trophies are clamped so the fill and marker stay within the bar.
        if (atual >= max_trofeus)
        {
            atual = max_trofeus;
        }
        //tamanho da barra
        img_barra.rectTransform.sizeDelta = new Vector2(max_trofeus * x_trofeu, img_barra.rectTransform.sizeDelta.y);

        // The fill matches the bar's width, so fillAmount alone shows progress.
        img_barra_fill.rectTransform.sizeDelta = new Vector2(img_barra.rectTransform.sizeDelta.x, img_barra_fill.rectTransform.sizeDelta.y);

        //tamanho do content
        content.GetComponent<RectTransform>().sizeDelta
        = new Vector2(img_barra.rectTransform.sizeDelta.x + img_barra.rectTransform.anchoredPosition.x * 2, content.GetComponent<RectTransform>().sizeDelta.y);

        //barra de progresso
        img_barra_fill.fillAmount = (float)atual / max_trofeus;

        //trofeus atuais position
        trofeus_atuais.rectTransform.anchoredPosition = new Vector2(img_barra.rectTransform.anchoredPosition.x + (float)atual / max_trofeus * img_barra.rectTransform.sizeDelta.x,
        trofeus_atuais.rectTransform.anchoredPosition.y);
        // The text keeps the real trophy count even when the marker is clamped.
        trofeus_atuais.text = "<sprite=9>" + Core.main.player.trofeus;

        //reward btn
        btns_reward = new List<BtnRankReward>();
        for (int i = 0; i < Core.main.player.rewardsRank.Count; i++)
        {
            GameObject btn = Instantiate(prefab_reward, content.transform, false);
            btn.GetComponent<RectTransform>().anchoredPosition
            = new Vector2(img_barra.rectTransform.anchoredPosition.x + x_trofeu * Core.main.player.rewardsRank[i].trofeus, btn.GetComponent<RectTransform>().anchoredPosition.y);
            btn.GetComponent<BtnRankReward>().SetBtn(Core.main.player.rewardsRank[i]);
            btns_reward.Add(btn.GetComponent<BtnRankReward>());

        }

        // Positions must be set before scrolling, because MudarPosition reads the marker's x.
        MudarPosition();

        // rank CD
        for (int i = 0; i < 100; i++)
        {
            // Rank levels are walked from 1 and stop at the first threshold beyond the bar, with
            // at most 100 markers.
            int rank_max = Manager.manager.GetTrofeusMax(i + 1);
            if (rank_max > max_trofeus)
            {
                break;
            }

            GameObject barra = Instantiate(prefab_nivel, content.transform, false);
            barra.GetComponent<RectTransform>().anchoredPosition
            = new Vector2(img_barra.rectTransform.anchoredPosition.x + x_trofeu * rank_max, barra.GetComponent<RectTransform>().anchoredPosition.y);
            barra.GetComponent<LevelRank>().SetLevel(i + 1);
        }


    }

    public void Atualizar()
    {
        if (btns_reward.Count > 0)
        {
            //atualizar lvl rewards
            for (int i = 0; i < Core.main.player.rewardsRank.Count; i++)
            {
                // Assumes btns_reward still has one button per reward, in the same order.
                btns_reward[i].SetBtn(Core.main.player.rewardsRank[i]);
            }
        }
        else
        {
            SetPainel();
        }

    }

    public void MudarPosition()
    {
        // At 150 trophies or fewer the content keeps its position. Above that, it shifts so the
        // marker lands 400 units from the left.
        if (Core.main.player.trofeus > 150)
        {
            content.GetComponent<RectTransform>().anchoredPosition
             = new Vector2(-trofeus_atuais.rectTransform.anchoredPosition.x + 400, content.GetComponent<RectTransform>().anchoredPosition.y);
        }

    }
}
