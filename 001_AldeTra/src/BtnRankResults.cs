using UnityEngine;
using TMPro;
using UnityEngine.UI;
using AldeTra;

public class BtnRankResults : MonoBehaviour
{
    public TextMeshProUGUI txt_rank;
    public TextMeshProUGUI txt_name;
    public TextMeshProUGUI txt_kills;

    public Image img_rank;
    public int playerID;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// rank is zero-based, so rank 0 shows "1."; only the top three keep the medal image.
    /// </summary>
    public void SetBtn(int id, string name, int character, int rank, int kills)
    {
        playerID = id;
        txt_name.text = name;
        txt_rank.text = (rank+1)+ ".";
        txt_kills.text = ""+kills;

        if (rank > 2)
        {
            img_rank.enabled = false;
        }
    }
}
