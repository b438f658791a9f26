using UnityEngine;

/// <summary>
/// The art and tuning the scenes hand in: sprites and colours indexed by rarity, currency or
/// animal, and the delay between shots.
/// </summary>
[CreateAssetMenu(fileName = "PlayerSettings", menuName = "Player/Settings", order = 1)]
public class PlayerSettings : ScriptableObject
{
    public float shoot_delay;

    public Sprite[] icones;
    public Sprite[] fundo_animal;
    public Sprite[] lvl_rarity;
    public Sprite[] fundos;
    public Sprite[] fundo_icones;
    public Sprite[] spr_shop;
    public Sprite[] spr_currency;
    public Sprite[] rank_icons;

    public Color[] cor_txt_rarity;
    public Color[] cor_txt_currency;

    public string[] desc_animals;

    public GameObject[] currency;
}
