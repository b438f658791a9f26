// The host's part of the engine: the battle's scenes built in code (the scenes themselves are not
// written): the battle lobby (a panel of the Menu scene), the Game scene with its map, camera,
// characters and the prefabs they are made from, and the Results scene.
using System;
using AldeTra;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The battle lobby, a panel of the Menu scene: the LobbyManager that UIManager.lobby names.
    /// </summary>
    public static LobbyManager Lobby()
    {
        return Create<LobbyManager>(l => l.txt_starting.gameObject.SetActive(false));
    }

    /// <summary>
    /// The match: GameController, the map with eight spawn points on a ring, the main camera that
    /// follows the local player (in the scene, inactive until the match spawns him), the opponent
    /// prefab, the kill board, the notices and the attack button; wire sets what an offline scene sets.
    /// </summary>
    public static GameController Game(Action<GameController> wire = null)
    {
        Animais();
        Mapa mapa = Create<Mapa>(m =>
        {
            m.spawnPoints = new GameObject[8];
            for (int i = 0; i < 8; i++)
            {
                m.spawnPoints[i] = Child(m, "spawn" + i);
                m.spawnPoints[i].transform.position = Quaternion.Euler(0, i * 45, 0) * new Vector3(0, 0, 3);
            }
            m.lim_pos = new Vector2(10, 10);
            m.lim_neg = new Vector2(-10, -10);
        });
        PlayerController player = Jogador<PlayerController>("Player", p => p.joystick_attack = true);

        GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(Animator)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 12, 0);
        cam.AddComponent<CameraFollow>().target = player.gameObject;

        GameObject canvas = new GameObject("Canvas");
        Create<BtnAttack>(b => { b.joystick = player.right_joystick; b.click = true; }, canvas.transform);

        return Create<GameController>(g =>
        {
            g.mapa = mapa;
            g.playerController = player;
            g.camera_anim = cam.GetComponent<Animator>();
            g.emojis = Blanks(8);
            g.canvas = canvas.transform;
            g.content_rank = Child(canvas.transform, "content_rank").transform;
            g.panel_started.SetActive(false);
            g.prefab_oponente = Prefab("Match/Opponent", () => Jogador<OpponentController>("Opponent", o =>
            {
                o.oppo = true;
                o.lerp_step = 10;
                o.nav = o.gameObject.AddComponent<NavMeshAgent>();
            }).gameObject);
            g.floatingDamage = Prefab("Match/FloatingDamage", () => Efeito("FloatingDamage", 1, typeof(Animator), typeof(TextMeshProUGUI)));
            g.prefab_heal = Prefab("Match/Heal", () => Efeito("Heal", 1));
            g.prefab_notification = Prefab("Match/Notification", () =>
            {
                GameObject n = Efeito("Notification", 2);
                Fill(n.AddComponent<NotificationUITxt>());
                return n;
            });
            g.prefab_rank = Prefab("Match/RankRow", () => Modelo<BtnRankResults>("RankRow").gameObject);
            wire?.Invoke(g);
        });
    }

    /// <summary>
    /// A character as the Game scene and the opponent prefab hold it, inactive until the match
    /// builds it: a box the projectiles meet, the health bar under an animated parent, the model's
    /// parent, the name and health texts, and the effects it leaves.
    /// </summary>
    public static T Jogador<T>(string name, Action<T> wire) where T : CharacterBase
    {
        T c = Modelo<T>(name, wire);
        c.gameObject.tag = "Player";
        c.gameObject.AddComponent<Collider>().size = new Vector3(1, 3, 1);
        c.playerSettings = Settings();
        c.weaponsList = Armas();
        c.barras.AddComponent<Animator>();
        c.healthBar.transform.SetParent(c.barras.transform, false);
        c.healthBarRed.transform.SetParent(c.barras.transform, false);
        c.model_parent.gameObject.AddComponent<Animator>();
        c.emoji.AddComponent<Animator>();
        c.emoji.SetActive(false);
        c.crown.SetActive(false);
        c.prefab_bolha_respawn = Prefab("Match/Bubble", () => Efeito("Bubble", 5, typeof(FollowPlayer)));
        c.prefab_part_die = c.prefab_die_part = c.prefab_poeira_spawn = Prefab("Match/Dust", () => Efeito("Dust", 1));
        if (c is PlayerController p)
        {
            p.player = true;
            p.spr_linha.transform.SetParent(p.linha.transform, false);
            p.grayScale.enabled = false;
            p.ui_spawn.SetActive(false);
            p.barraEnergia = Child(p, "barraEnergia").AddComponent<BarraEnergia>();
            Fill(p.barraEnergia);
        }
        return c;
    }

    /// <summary>
    /// The attack and special of every animal: a line to aim along, a wider one for the special.
    /// </summary>
    public static WeaponsList Armas()
    {
        WeaponsList armas = ScriptableObject.CreateInstance<WeaponsList>();
        armas.list = new WeaponSettings[5];
        armas.special_list = new WeaponSettings[5];
        for (int i = 0; i < 5; i++)
        {
            armas.list[i] = new WeaponSettings { tipo = TipoAtaque.Linha, larg_linha = 1 };
            armas.special_list[i] = new WeaponSettings { tipo = TipoAtaque.Linha, larg_linha = 2 };
        }
        return armas;
    }

    /// <summary>
    /// The models Resources.Load("Animals/&lt;name&gt;_&lt;index&gt;") serves (MossBA.GetSkinModel, CharacterBase's
    /// offline load): one per animal of the logged-in player and per skin.
    /// </summary>
    public static void Animais()
    {
        if (Core.main == null || Core.main.player == null)
            return;
        for (int a = 0; a < Core.main.player.animalStats.Count; a++)
            for (int i = 0; i <= Core.main.player.animalSkins.FindAll(s => s.id_animal == a).Count; i++)
                Animal(Core.main.player.animalStats[a].name, i);
    }

    /// <summary>
    /// An animal's model: its animator, its attacks (a bullet, and a special that pierces), its
    /// parts and outline, and a skinned mesh as its first child.
    /// </summary>
    public static GameObject Animal(string name, int index)
    {
        return Prefab("Animals/" + name + "_" + index, () =>
        {
            GameObject m = Novo(name + "_" + index);
            new GameObject("mesh", typeof(SkinnedMeshRenderer)).transform.SetParent(m.transform, false);
            m.AddComponent<Animator>();
            m.AddComponent<MudarOutline>();
            m.AddComponent<DisableParts>().parts = new[] { Child(m.transform, "parts") };
            Ataques ataques = m.AddComponent<Ataques>();
            ataques.normal = Prefab("Match/Bullet", () => Bala("Bullet", 15, false));
            ataques.special = Prefab("Match/Special", () => Bala("Special", 20, true));
            return m;
        });
    }

    static GameObject Bala(string name, float speed, bool pierce)
    {
        GameObject b = Novo(name);
        b.AddComponent<Animator>();
        b.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        Projectil p = b.AddComponent<Projectil>();
        p.tipo = TipoAtaque.Bala;
        p.speed = speed;
        p.pierce = pierce;
        p.destroyOnCollision = true;
        return b;
    }

    /// <summary>
    /// The results: PanelGameResults with its PlayerResults and BtnGameReward rows, its counting
    /// texts and bars, and the Manager whose formulas it reads.
    /// </summary>
    public static PanelGameResults Results()
    {
        Animais();
        Create<Manager>();
        return Create<PanelGameResults>(p =>
        {
            p.playerSettings = Settings();
            p.btns = Blanks(2);
            p.results.SetActive(true);
            p.rewards.SetActive(false);
            p.prefab_playerResult = Prefab("Results/PlayerResults", () => Modelo<PlayerResults>("PlayerResults").gameObject);
            p.prefab_reward = Prefab("Results/Reward", () => Modelo<BtnGameReward>("Reward").gameObject);
            Contador(p.txt_xp, p.barra_xp, p.txt_nivel);
            Contador(p.txt_trofeus, p.barra_trofeus, p.txt_rank_trofeus);
            Contador(p.txt_xp_extra, null, null);
            Contador(p.txt_trofeus_extra, null, null);
        });
    }

    static void Contador(TextMeshProUGUI txt, Image barra, TextMeshProUGUI nivel)
    {
        LerpText l = txt.gameObject.AddComponent<LerpText>();
        l.txt_valor = txt;
        l.img_barra = barra;
        l.txt_nivel = nivel;
        Fill(l);
    }

    // A prefab kept out of the scene as the engine keeps assets, made once and served by Resources.Load.
    static GameObject Prefab(string path, Func<GameObject> make)
    {
        GameObject go = Resources.Load<GameObject>(path);
        if (go == null)
        {
            go = make();
            EngineHost.RegisterPrefab(path, go);
            go.SetActive(true);
        }
        return go;
    }

    static GameObject Novo(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // An inactive object with the script, the fields wire sets, and every other one filled.
    static T Modelo<T>(string name, Action<T> wire = null) where T : MonoBehaviour
    {
        T c = Novo(name).AddComponent<T>();
        wire?.Invoke(c);
        Fill(c);
        return c;
    }

    // An effect that removes itself after its time; a text effect's text is its first child.
    static GameObject Efeito(string name, float time, params Type[] parts)
    {
        GameObject e = Novo(name);
        e.AddComponent<TimeDestroy>().time = time;
        foreach (Type t in parts)
        {
            if (t == typeof(TextMeshProUGUI))
                Child(e.transform, "txt").AddComponent<TextMeshProUGUI>();
            else
                e.AddComponent(t);
        }
        return e;
    }
}
