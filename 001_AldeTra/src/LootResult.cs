/*
 * Shows one loot reward: SetItem spawns the reward's prefab under one of two holders and writes
 * the quantity as "x" plus the amount, e.g. x5.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LootResult : MonoBehaviour
{

    public TextMeshProUGUI txt_qtd;
    public GameObject animal;
    public GameObject currency;

    public ItemLoot item;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetItem(GameObject prefab, ItemLoot item)
    {
        // Any item other than Tokens goes under the currency holder unchanged; Tokens use the
        // animal holder and get a thin outline on every renderer's material.
        if(item.item != Item.Tokens)
        {
            currency.SetActive(true);
            animal.SetActive(false);

            Instantiate(prefab, currency.transform, false);
        }
        else
        {
            currency.SetActive(false);
            animal.SetActive(true);

            GameObject modelo = Instantiate(prefab, animal.transform, false);
            List<Renderer> rends = new List<Renderer>(modelo.transform.GetComponentsInChildren<Renderer>());
            foreach (Renderer rend in rends)
            {
                rend.material.SetFloat("_Outline", 0.00035f);
            }
        }

        txt_qtd.text = "x" + item.qtd;
    }
}
