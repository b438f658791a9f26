/*
 * Serializable records for a chest: a count plus loot items, each with a type, quantity and token
 * id.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class LootItemVO
{
    public string tipo;
    public int qtd;
    public int id_token;

}

[Serializable]
public class BauVO
{
    public int qtd;
    public List<LootItemVO> items;

}
