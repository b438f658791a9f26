/// <summary>
/// The shape of an attack.
/// </summary>
public enum TipoAtaque
{
    Bala,
    Arco,
    Linha,
    Circle,
    Cone
}
