/// <summary>
/// What unlocks a profile icon.
/// </summary>
public enum TipoReqIcon
{
    Animal,
    Nivel,
    Trofeus,
    Rank
}
