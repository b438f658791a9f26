// The host's part of the engine: the Menu scene built in code (the scene itself is not written),
// with the prefabs its screens instantiate kept out of the live scene.
using System;
using AldeTra;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The menu's hub: UIManager and Manager, the account panel, the lobby's buttons, the store, ads
    /// and the shop, the screens UIManager opens, and the art asset and icon list.
    /// </summary>
    public static UIManager Menu()
    {
        GenericPlayer p = Core.main.player;
        Animais();
        Create<Manager>();
        Create<FacebookLogin>();
        PanelConta conta = Create<PanelConta>();
        GameObject btnAnimal = Prefab<Btn_Animal>(b => b.cor_barra = Color.yellow);

        Panel_Animal animal = Create<Panel_Animal>(a =>
        {
            a.panel_desc.AddComponent<Animator>();
            a.glow.AddComponent<Animator>();
            Lerp(a.txt_vida); Lerp(a.txt_attack); Lerp(a.txt_special);
            a.btns = Blanks(5);
            // Upgrade(i) marks btns_upgrade[i], the level up (3) too.
            a.btns_upgrade = new[] { Child(a, "vida").AddComponent<Image>(), Child(a, "attack").AddComponent<Image>(), Child(a, "special").AddComponent<Image>(), a.btn_levelUp };
            a.prefab_skin_btn = Prefab<SkinBtn>();
            a.panel_skins.SetActive(false);
        });
        Panel_Animals animals = Create<Panel_Animals>(a => a.prefab_btn = btnAnimal);
        Panel_Profile profile = Create<Panel_Profile>(a => { a.prefab_animal = btnAnimal; a.prefab_icon = Prefab<Btn_PlayerIcon>(); a.chooseIcon.SetActive(false); });
        Panel_Leaderboards boards = Create<Panel_Leaderboards>(l =>
        {
            l.prefab_rank = Prefab<JogadorRank>();
            l.self_player = Create<JogadorRank>(null, l.transform);
            l.cor_btn = new[] { Color.yellow, Color.grey, Color.white };
        });
        PanelRankRewards road = Create<PanelRankRewards>(r => { r.prefab_reward = Prefab<BtnRankReward>(); r.prefab_nivel = Prefab<LevelRank>(); r.btns = Blanks(2); });
        Panel_Settings settings = Create<Panel_Settings>(a => a.panel_facebookOther.SetActive(false));
        Panel_Loot loot = Create<Panel_Loot>(l =>
        {
            // The chest's holder is shown and hidden around it.
            l.anim_chest.transform.SetParent(Child(l, "chest").transform, false);
            l.new_animal.AddComponent<Animator>();
            Lerp(l.txt_own_currency); Lerp(l.txt_xp_animal);
            l.chests = new Texture[4];
            l.prefab_LootResumo = Prefab<LootResult>();
        });
        loot.gameObject.SetActive(false);

        // The lobby: the rank button, the two key chests and the next rank reward.
        GameObject brawl = new GameObject("Panel_Brawl");
        Create<BtnRankMenu>(null, brawl.transform);
        Create<BtnBauChaves>(b => Keys(b, false), brawl.transform);
        Create<BtnBauChaves>(b => Keys(b, true), brawl.transform);
        Create<BtnNextRewardRank>(b => b.panelRewards = road, brawl.transform);

        // The store (its prices before the shop's buttons draw them), the video chest's ads and the
        // AppCoins purchaser, which starts whether or not Core.aptoide sends purchases to it.
        Create<PurchaserUnity>();
        Create<VideoAds>();
        Create<Logic>();

        // The shop: a button per coin, gem and real-money item (key chests are bought in the lobby),
        // one per daily, and the confirm panel's button.
        GameObject shop = new GameObject("Panel_Shop");
        foreach (ShopItem i in p.shopItems)
            if (i.tipo_custo != "Chaves")
                ShopButton(i.nome, false, shop.transform);
        BtnItemShop[] dailies = p.itemDailies.ConvertAll(d => ShopButton(d.item.nome, true, shop.transform)).ToArray();
        GameObject confirm = new GameObject("Panel_ConfirmPurchase");
        Create<BtnItemShop>(null, confirm.transform);
        confirm.SetActive(false);

        PanelTabs tabs = Create<PanelTabs>(t =>
        {
            t.size_selec = 200;
            t.size_normal = 150;
            t.btns = new Button[5];
            for (int i = 0; i < t.btns.Length; i++)
            {
                GameObject b = Child(t, "tab" + i);
                b.AddComponent<Image>();
                b.AddComponent<Animator>();
                t.btns[i] = b.AddComponent<Button>();
            }
        });

        LobbyManager lobby = Lobby();
        return Create<UIManager>(ui =>
        {
            ui.lobby = lobby;
            ui.panelConta = conta;
            ui.Panel_Conta = conta.gameObject;
            ui.Panel_Animal = animal.gameObject;
            ui.Panel_Animals = animals.gameObject;
            ui.Panel_Profile = profile.gameObject;
            ui.Panel_Leaderboards = boards.gameObject;
            ui.Panel_RankProgress = road.gameObject;
            ui.Panel_Settings = settings.gameObject;
            ui.Panel_Loot = loot.gameObject;
            ui.Panel_Brawl = brawl;
            ui.Panel_Shop = shop;
            ui.Panel_ConfirmPurchase = confirm;
            ui.Panel_Tabs = tabs.gameObject;
            ui.PanelNewVersion.SetActive(false);
            ui.bau_video = Array.Find(dailies, d => d.nome == "daily0");
            ui.dailies_shop = dailies;
            ui.prefab_notification = Prefab<NotificationUITxt>();
            // The badge's holder is shown and hidden around the count.
            ui.notification_animals.transform.SetParent(Child(ui, "badge").transform, false);
            ui.playerSettings = Settings();
            ui.profileIconList = Icons();
        });
    }

    static BtnItemShop ShopButton(string nome, bool daily, Transform parent)
    {
        return Create<BtnItemShop>(b =>
        {
            b.nome = b.item.nome = nome;
            b.daily = daily;
            b.item.items.Add(new ItemLoot(0, Item.Gold, 0));
        }, parent);
    }

    static void Keys(BtnBauChaves b, bool win)
    {
        b.win = win;
        b.btns = Blanks(2);
        // The count's holder is shown and hidden around it.
        b.txt_qtd.transform.SetParent(Child(b, "qtd").transform, false);
    }

    /// <summary>
    /// A counting text: LerpText on the text it writes.
    /// </summary>
    static void Lerp(TextMeshProUGUI text)
    {
        LerpText l = text.gameObject.AddComponent<LerpText>();
        l.txt_valor = text;
        Fill(l);
    }

    /// <summary>
    /// A prefab of the script, held out of the live scene.
    /// </summary>
    static GameObject Prefab<T>(Action<T> wire = null) where T : MonoBehaviour
    {
        GameObject go = Create(wire).gameObject;
        EngineHost.RegisterPrefab("Menu/" + typeof(T).Name, go);
        return go;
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
            EngineHost.RegisterPrefab("Currency/" + i, s.currency[i] = new GameObject("currency" + i));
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
