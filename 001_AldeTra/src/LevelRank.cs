using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A rank mark on the trophy road.
/// </summary>
public class LevelRank : MonoBehaviour
{
    public TextMeshProUGUI txt_rank;
    public Image img_rank;

    public void SetLevel(int rank)
    {
        txt_rank.text = rank.ToString();
        img_rank.sprite = Manager.manager.GetIconRank(rank);
    }
}
