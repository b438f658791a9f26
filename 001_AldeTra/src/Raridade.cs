/// <summary>
/// An animal's rarity, 0–3 as the arrays indexed by rarity read it.
/// </summary>
public enum Raridade
{
    COMMON,
    RARE,
    EPIC,
    LEGENDARY
}
