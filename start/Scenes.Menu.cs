// The host's part of the engine: the Menu scene built in code (the scene itself is not written).
using AldeTra;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The menu's hub: UIManager and Manager, the account panel and the free chest's button.
    /// </summary>
    public static UIManager Menu()
    {
        Create<Manager>();
        PanelConta conta = Create<PanelConta>();
        BtnItemShop bau_video = Create<BtnItemShop>(b => { b.nome = "daily0"; b.daily = true; b.item.items.Add(new ItemLoot(1, Item.Bau, 0)); });
        return Create<UIManager>(ui =>
        {
            ui.panelConta = conta;
            ui.bau_video = bau_video;
            ui.dailies_shop = new[] { bau_video };
            ui.playerSettings = Settings();
            ui.profileIconList = Icons();
        });
    }

    /// <summary>
    /// The art and tuning asset: every array as long as its callers index, with blank sprites.
    /// </summary>
    public static PlayerSettings Settings()
    {
        PlayerSettings s = ScriptableObject.CreateInstance<PlayerSettings>();
        s.shoot_delay = 0.5f;
        s.icones = Blanks(8);
        s.fundo_animal = Blanks(4);
        s.lvl_rarity = Blanks(4);
        s.fundos = Blanks(5);
        s.fundo_icones = Blanks(2);
        s.spr_shop = Blanks(8);
        s.spr_currency = Blanks(5);
        s.rank_icons = Blanks(6);
        s.cor_txt_rarity = new[] { Color.white, Color.green, Color.red, Color.yellow };
        s.cor_txt_currency = new[] { Color.yellow, Color.green, Color.white, Color.red, Color.white };
        s.desc_animals = new string[8];
        s.currency = new GameObject[5];
        for (int i = 0; i < 8; i++)
            s.desc_animals[i] = "Animal " + i;
        for (int i = 0; i < 5; i++)
            s.currency[i] = new GameObject("currency" + i);
        return s;
    }

    /// <summary>
    /// The profile icons: the first free, the others locked by animal, level, trophies and rank.
    /// </summary>
    public static ProfileIconList Icons()
    {
        ProfileIconList icons = ScriptableObject.CreateInstance<ProfileIconList>();
        TipoReqIcon[] reqs = { TipoReqIcon.Nivel, TipoReqIcon.Animal, TipoReqIcon.Nivel, TipoReqIcon.Trofeus, TipoReqIcon.Rank };
        int[] valores = { 1, 2, 5, 100, 3 };
        for (int i = 0; i < reqs.Length; i++)
            icons.list.Add(new ProfileIconSettings { id = i, icon = Blank(), req = reqs[i], valor_req = valores[i] });
        return icons;
    }
}
