/// <summary>
/// The kinds of item and currency. Gold to Vida are 0–4: the &lt;sprite=N&gt; texts and the
/// currency colour arrays index by them.
/// </summary>
public enum Item
{
    Gold,
    Gems,
    Special,
    Attack,
    Vida,
    Tokens,
    Bau,
    Dinheiro
}
