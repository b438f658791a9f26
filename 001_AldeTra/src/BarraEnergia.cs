using UnityEngine;

public class BarraEnergia : MonoBehaviour
{
    public GameObject prefab_barra;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Draws charges-1 dividers across a 100-unit bar; with 4 charges they sit at 25, 50 and 75.
    /// </summary>
    public void SetBarra(int charges)
    {
        for (int i = 0; i < charges - 1; i++)
        {
            GameObject divider = Instantiate(prefab_barra, transform, false);
            divider.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f / charges * (i + 1), 0);
        }
    }
}
