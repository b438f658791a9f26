using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AldeTra;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The match: the players, the map, the kill board and the match events of the game's server.
/// tutorial, bots and training are set by the scene for the offline matches.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController gameController;

    public bool tutorial;
    public bool bots;
    public bool training;

    public bool gameActive;

    public Mapa mapa;
    public PlayerController playerController;
    public Dictionary<long, Transform> enemies = new Dictionary<long, Transform>();

    public GameObject floatingDamage;
    public GameObject prefab_heal;
    public GameObject panel_started;
    public Sprite[] emojis;
    public Animator camera_anim;
    public Animator anim_start;

    // Each opponent is made from prefab_oponente; notices and kill board rows go under the canvas.
    public GameObject prefab_oponente;
    public GameObject prefab_notification;
    public Transform canvas;
    public GameObject prefab_rank;
    public Transform content_rank;
    public string cena_resultados = "Results";
    public int n_bots = 3;

    public Dictionary<long, int> kills = new Dictionary<long, int>();

    private MossBA moss;
    private int bulletID;

    /// <summary>
    /// A new, increasing id for each bullet this client sends.
    /// </summary>
    public int nextBulletID
    {
        get { return ++bulletID; }
    }

    void Awake()
    {
        gameController = this;

        // Online (none of the offline flags), the match is run by the server's events, which
        // MossBA calls without a null check: they are listened to as soon as the scene is up.
        if (!tutorial && !bots && !training)
        {
            moss = Core.main.moss;
            moss.gameStarting_Evt += OnGameStarting;
            moss.gameStarted_Evt += OnGameStarted;
            moss.playerDie_Evt += OnPlayerDieHandler;
            moss.gameFinished_Evt += OnGameFinished;
        }
        else
        {
            // Offline (the tutorial and training) there is no countdown: the match runs from the start.
            gameActive = true;
        }
    }

    void Start()
    {
        if (bots)
        {
            CriarTreino();
        }
    }

    /// <summary>
    /// Training: the local player from the animal UIManager.OpenTraining saved under "training"
    /// (its stats by Manager.GetStatAnimal from his level and upgrades, its selected skin), and
    /// n_bots bots from the animals' plain stats, spread over the map, chasing him.
    /// </summary>
    public void CriarTreino()
    {
        GenericPlayer jogador = Core.main.player;
        int animal = PlayerPrefs.GetInt("training");
        AnimalProgress progress = jogador.animals[animal];
        AnimalStats stats = jogador.animalStats[animal];
        Manager manager = Manager.manager;
        Entrar(playerController, new BAGameStartUser(jogador.id, jogador.name, 0, animal, progress.selec_skin,
            manager.GetStatAnimal(progress.level, stats.vida, progress.upgrade_vida), manager.GetStatAnimal(progress.level, stats.damage, progress.upgrade_attack), stats.charge, stats.charge_rate,
            manager.GetStatAnimal(progress.level, stats.special, progress.upgrade_special), stats.special_charge_rate, stats.range, stats.range_special, stats.movement, stats.damage_count), false);

        for (int i = 0; i < n_bots; i++)
        {
            int botAnimal = i % jogador.animalStats.Count;
            AnimalStats botStats = jogador.animalStats[botAnimal];
            OpponentController bot = Instantiate(prefab_oponente, Vector3.zero, Quaternion.identity).GetComponent<OpponentController>();
            bot.target = playerController.gameObject;
            Entrar(bot, new BAGameStartUser(jogador.id + 1 + i, botStats.name, (i + 1) * mapa.spawnPoints.Length / (n_bots + 1), botAnimal, 0,
                botStats.vida, botStats.damage, botStats.charge, botStats.charge_rate, botStats.special, botStats.special_charge_rate, botStats.range, botStats.range_special, botStats.movement, botStats.damage_count), true);
            enemies[bot.user.id] = bot.transform;
        }
        UpdateKills();
    }

    /// <summary>
    /// An offline character at its spawn point, built by Init under its own id before its Start runs.
    /// </summary>
    public void Entrar(CharacterBase personagem, BAGameStartUser user, bool bot)
    {
        personagem.transform.position = mapa.spawnPoints[user.spawnPoint].transform.position;
        personagem.id_offline = user.id;
        personagem.Init(user, bot);
        personagem.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        if (moss != null)
        {
            moss.gameStarting_Evt -= OnGameStarting;
            moss.gameStarted_Evt -= OnGameStarted;
            moss.playerDie_Evt -= OnPlayerDieHandler;
            moss.gameFinished_Evt -= OnGameFinished;
        }
    }

    /// <summary>
    /// The local player (in the scene, waiting inactive) and an opponent for every other user, each
    /// at its spawn point and built by Init before its Start runs; then the countdown.
    /// </summary>
    public void OnGameStarting(BAGameStartingVO starting)
    {
        foreach (BAGameStartUser user in starting.users)
        {
            Transform spawn = mapa.spawnPoints[user.spawnPoint].transform;
            CharacterBase personagem = playerController;
            if (user.id != Core.main.player.id)
            {
                personagem = Instantiate(prefab_oponente, spawn.position, spawn.rotation).GetComponent<OpponentController>();
                enemies[user.id] = personagem.transform;
            }
            personagem.transform.position = spawn.position;
            personagem.Init(user, false);
            personagem.gameObject.SetActive(true);
        }

        Camera.main.GetComponent<CameraFollow>().StartLerp();
        UpdateKills();
        StartCoroutine(Contagem(starting.gameStartCountdown));
    }

    public IEnumerator Contagem(int segundos)
    {
        panel_started.SetActive(true);
        for (int i = segundos; i > 0; i--)
        {
            anim_start.Play(i.ToString(), 0, 0f);
            AudioManager.audio.PlayCombate(i);
            yield return new WaitForSeconds(1f);
        }
    }

    public void OnGameStarted(string msg)
    {
        StopAllCoroutines();
        gameActive = true;
        anim_start.Play("Start", 0, 0f);
        AudioManager.audio.PlayCombate(0);
        AudioManager.audio.PlayMusicaCombate();
        Invoke("FecharPanelStarted", 1f);
    }

    public void FecharPanelStarted()
    {
        panel_started.SetActive(false);
    }

    /// <summary>
    /// The match is over: every character stops, and the results PanelGameResults reads are saved
    /// before the results scene loads.
    /// </summary>
    public void OnGameFinished(GameResultVO results)
    {
        gameActive = false;
        foreach (CharacterBase personagem in Personagens())
        {
            personagem.EndGame();
        }
        AudioManager.audio.PlayCombate(-1);
        panel_started.SetActive(true);
        anim_start.Play("Times Up", 0, 0f);
        PlayerPrefs.SetString("gameResults", JsonUtility.ToJson(results));
        Invoke("AbrirResultados", 2f);
    }

    public void AbrirResultados()
    {
        SceneManager.LoadScene(cena_resultados);
    }

    /// <summary>
    /// An emote button: sends the emoji's index to the match, which shows it over the character.
    /// </summary>
    public void Emote(int emoji)
    {
        Core.main.moss.Emote(emoji.ToString());
    }

    public void SetNotification(string text)
    {
        GameObject notification = Instantiate(prefab_notification, canvas);
        notification.transform.SetAsLastSibling();
        notification.GetComponent<NotificationUITxt>().SetText(text);
    }

    public string GetPlayerNameByID(long id)
    {
        CharacterBase personagem = Personagem(id);
        return personagem != null ? personagem.user.name : "";
    }

    public int GetRandomSpawn()
    {
        return Random.Range(0, mapa.spawnPoints.Length);
    }

    /// <summary>
    /// args[1] is the killer: the kill is counted for him, unless there is none (0, unknown, or the
    /// player himself).
    /// </summary>
    public void OnPlayerDieHandler(long id, string[] args)
    {
        long killer;
        long.TryParse(args[1], out killer);
        if (killer != id && Personagem(killer) != null)
        {
            kills[killer] = Contar(killer) + 1;
            if (Personagem(id) != null)
            {
                Personagem(id).lastHitBy = killer;
            }
        }
        UpdateKills();
    }

    /// <summary>
    /// One row a player, most kills first, and the crown on the living leader once he has a kill.
    /// </summary>
    public void UpdateKills()
    {
        foreach (Transform row in content_rank)
        {
            Destroy(row.gameObject);
        }

        List<CharacterBase> ordem = Personagens().OrderByDescending(p => Contar(p.user.id)).ToList();
        for (int i = 0; i < ordem.Count; i++)
        {
            BAGameStartUser user = ordem[i].user;
            Instantiate(prefab_rank, content_rank).GetComponent<BtnRankResults>().SetBtn((int)user.id, user.name, user.character, i, Contar(user.id));
            ordem[i].crown.SetActive(i == 0 && Contar(user.id) > 0 && ordem[i].alive);
        }
    }

    /// <summary>
    /// A player's kills, 0 before his first.
    /// </summary>
    public int Contar(long id)
    {
        int n;
        kills.TryGetValue(id, out n);
        return n;
    }

    /// <summary>
    /// The local player and the opponents built so far.
    /// </summary>
    public List<CharacterBase> Personagens()
    {
        List<CharacterBase> lista = enemies.Values.Select(t => t.GetComponent<CharacterBase>()).ToList();
        if (playerController != null)
        {
            lista.Insert(0, playerController);
        }
        return lista;
    }

    public CharacterBase Personagem(long id)
    {
        return Personagens().Find(p => p.user.id == id);
    }
}
