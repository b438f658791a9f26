// The host's part of the engine: the scenes the flow reaches, built in code (the scenes themselves
// are not written), with each script's fields wired as the scene would wire them and blank
// placeholders for the art.
using System;
using System.Collections.Generic;
using System.Reflection;
using AldeTra;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Registers a builder for each scene that the flow loads by name.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("CoreSetup", () => CoreSetup());
        EngineHost.RegisterScene("Intro", () => Intro());
        EngineHost.RegisterScene("Menu", () => Menu());
    }

    /// <summary>
    /// The first scene: Core with MainController, and the loading and internetBad objects.
    /// </summary>
    public static Core CoreSetup()
    {
        return Create<Core>();
    }

    /// <summary>
    /// The login screen, with the music and the Facebook sign-in.
    /// </summary>
    public static TestLoginUI Intro()
    {
        Create<AudioManager>();
        Create<FacebookLogin>();
        return Create<TestLoginUI>();
    }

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

    /// <summary>
    /// A new object with the script, its fields wired before it wakes; wire sets what the scene
    /// sets by hand.
    /// </summary>
    public static T Create<T>(Action<T> wire = null, Transform parent = null) where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent, false);
        T script = go.AddComponent<T>();
        Fill(script);
        wire?.Invoke(script);
        go.SetActive(true);
        return script;
    }

    /// <summary>
    /// Gives every engine object field that the scene leaves empty a child object of its own (a
    /// panel, a text, an image, a sound…) and every sprite field a blank sprite.
    /// </summary>
    public static void Fill(Component script)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            Type t = f.FieldType;
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || (f.GetValue(script) as UnityEngine.Object) != null)
                continue;
            if (t == typeof(GameObject))
                f.SetValue(script, Child(script, f.Name));
            else if (t == typeof(Transform) || t == typeof(RectTransform))
                f.SetValue(script, Child(script, f.Name).transform);
            else if (t == typeof(Sprite))
                f.SetValue(script, Blank());
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly && !t.IsAbstract)
                f.SetValue(script, Child(script, f.Name).AddComponent(t));
        }
    }

    public static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static Sprite Blank()
    {
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
    }

    public static Sprite[] Blanks(int n)
    {
        Sprite[] sprites = new Sprite[n];
        for (int i = 0; i < n; i++)
            sprites[i] = Blank();
        return sprites;
    }
}
