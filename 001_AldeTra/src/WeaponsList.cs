using UnityEngine;

/// <summary>
/// The attack and the special of each character, indexed by character.
/// </summary>
[CreateAssetMenu(fileName = "WeaponsList", menuName = "Weapons/List", order = 3)]
public class WeaponsList : ScriptableObject
{
    public WeaponSettings[] list;
    public WeaponSettings[] special_list;
}

[System.Serializable]
public class WeaponSettings
{
    public TipoAtaque tipo;
    public float larg_linha;
    public float area;
    public float larg_cone;
    public float comp_cone;
    public bool shotgun;
    public float speedBuff;
    public float duration;
}
