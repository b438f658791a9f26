/*
 * Base behaviour for in-match characters: model setup, health UI, energy, hit and respawn visuals,
 * and network event handling. Iniciar takes networking objects from Core.main when online, or in
 * the tutorial builds fixed offline profiles through Init. Init loads the model, caches its
 * Animator, material and Ataques, and when online subscribes the handlers that EndGame later
 * removes. TakeDamage and OnRegen set currentHealth and refresh the bars. An offline death
 * triggers OnDie_Handler and a respawn after 5 seconds. The network handlers are virtual and empty
 * here for subclasses to fill in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using AldeTra;

public class CharacterBase : MonoBehaviour
{
    [Header("Data")]
    public PlayerSettings playerSettings;
    public WeaponsList weaponsList;

    [Header("GUI")]
    public TextMeshProUGUI nameTxt;
    public Image healthBar;
    public Image healthBarRed;
    public TextMeshProUGUI healthTxt;
    public GameObject playerUI;
    public GameObject barras;

    protected MossBA moss;
    protected GameHelper gameHelper;

    /// <summary>
    /// Source of the stats and the id that incoming events are matched against.
    /// </summary>
    public BAGameStartUser user;

    public int maxHealth = 200;

    public Animator anim;
    public GameObject prefab_bolha_respawn;
    public GameObject prefab_part_die;
    public GameObject prefab_poeira_spawn;

    public Transform die_pos;
    public GameObject player_mesh;

    public GameObject prefab_die_part;

    public GameObject circle_marker;
    public GameObject crown;
    public Transform model_parent;
    public ParticleSystem part_dirt;
    public ParticleSystem.EmissionModule part_dirt_emission;

    public Material material;
    /// <summary>
    /// When true, damage, deaths and respawns arrive as moss events. When false, TakeDamage runs
    /// death and respawn locally.
    /// </summary>
    public bool online = true;

    public int currentHealth;

    public GameObject emoji;
    public Image emoji_img;

    public bool alive;
    public bool respawning;
    public bool oppo;

    // VARIABLES
    protected long respHitPlayerID;
    protected int respProjectileType;
    protected int respProjectileID;
    protected Vector3 respShootPosition;
    protected Quaternion respShootRotation;
    protected Vector3 respEndShootPosition;

    protected long bulletHitRespPlayerID;
    protected long bulletHitHitRespPlayerID;
    protected int bulletProjectileTypeID;
    protected Vector3 bulletHitPosition;
    protected Quaternion bulletHitRotation;

    protected Ataques ataques;

    public long id_offline;

    public bool imortal;
    public bool attacking;

    /// <summary>
    /// Charge meter filled by UpdateEnergia up to user.charge.
    /// </summary>
    public float energia;

    public bool bot;

    /// <summary>
    /// Reported as the killer when an offline death is passed to GameController.
    /// </summary>
    public long lastHitBy;

    GameObject bolha;

    public float speed_buff = 1f;

    public void Iniciar()
    {
       
        if (online)
        {

            

            moss = Core.main.moss;
            gameHelper = Core.main.helper.game;

            
        }
        else
        {
            if (GameController.gameController.tutorial)
            {
                if (!oppo)
                {
                    // Tutorial characters use fixed profiles instead of server data; the opponent
                    // also gets an immortal variant.
                    Init(new BAGameStartUser(id_offline, "Maya", 0, 0, 0, 1000, 190, 3, 7, 1100, 20, 8, 25, 35, 3), false);
                  
                    playerUI.SetActive(true);
                   
                    
                }
                else
                {
                    if (imortal)
                    {
                        Init(new BAGameStartUser(id_offline, "Benedict", 0, 1, 0, 9999, 190, 3, 7, 1100, 20, 8, 25, 35, 3), false);
                    }
                    else
                    {
                        Init(new BAGameStartUser(id_offline, "Benedict", 0, 1, 0, 1000, 480, 3, 5, 1200, 20, 8, 25, 31, 3), false);
                    }
                    // The tutorial opponent is registered among the enemies under its offline id.
                    GameController.gameController.enemies.Add(id_offline, transform);
                }
               
            }
           
        }
    }

    public void Init(BAGameStartUser user, bool bot)
    {
        this.bot = bot;
        // Bots never use networking, so their model comes from Resources and no events are
        // subscribed.
        if (bot)
        {
            online = false;
        }
        this.user = user;
        nameTxt.text = user.name;
        currentHealth = user.life;
        maxHealth = user.life;
        UpdatePlayerLife();
        alive = true;
        part_dirt_emission = part_dirt.emission;
        if (online)
        {
           
            // Online models come from the skin; offline ones load from "Animals/<name>_0", for
            // example "Animals/Maya_0".
            player_mesh = Instantiate(Core.main.moss.GetSkinModel(user.skin, user.character), new Vector3(0, 0.06f, 0), Quaternion.identity);
            player_mesh.transform.SetParent(model_parent, false);
        }
        else
        {
            player_mesh = Instantiate(Resources.Load<GameObject>("Animals/"+user.name+"_"+0), new Vector3(0, 0.06f, 0), Quaternion.identity);
            player_mesh.transform.SetParent(model_parent, false);
        }

        // In bots mode the model has already been chosen, but online is turned off so the event
        // registration below is skipped.
        if (GameController.gameController.bots)
        {
            online = false;
        }

        if (GameController.gameController.training)
        {
            // In training, player_mesh is reassigned to the trained animal's selected skin, and
            // the components cached below come from this model.
            player_mesh = Instantiate(Core.main.moss.GetSkinModel(Core.main.player.animals[PlayerPrefs.GetInt("training")].selec_skin, PlayerPrefs.GetInt("training")), new Vector3(0, 0.06f, 0), Quaternion.identity);
            player_mesh.transform.SetParent(model_parent, false);
        }

        ataques = player_mesh.GetComponent<Ataques>();

        // Accessing .material gives this renderer its own material instance, so opacity changes
        // affect only this character.
        material = player_mesh.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>().material;
        anim = player_mesh.GetComponent<Animator>();
        model_parent.GetComponent<Animator>().Play("Model Spawn", 0, 0f);
        Instantiate(prefab_poeira_spawn, transform.position, Quaternion.identity);

        // REGISTER EVENTS
        if (online)
        {
            moss = Core.main.moss;
            gameHelper = Core.main.helper.game;
            // The same seven handlers are removed in EndGame, and both lists must stay in step.
            moss.playerBullet_Evt += OnBulletHit_Handler;
            moss.playerRespawn_Evt += OnRespawn_Handler;
            moss.playerDie_Evt += OnDie_Handler;
            moss.playerShoot_Evt += OnShooting_Handler;
            moss.playerSpecial_Evt += OnSpecial_Handler;

            moss.playerRegen_Evt += OnRegen_Handler;

            moss.emote_Evt += OnEmote_Handler;
        }
    }

    public virtual void UpdatePlayerLife()
    {
        healthTxt.text = currentHealth.ToString();
        // Example: 40 of 200 health fills 0.2 of the bar, which is below 0.25 and plays the red
        // warning animation.
        healthBar.fillAmount = (currentHealth*1.0f)/(maxHealth * 1.0f);
        if(healthBar.fillAmount < 0.25f)
        {
            healthBar.transform.parent.GetComponent<Animator>().Play("BarraVidaRed", 0, 0f);
        }
        else
        {
            healthBar.transform.parent.GetComponent<Animator>().Play("Normal", 0, 0f);
        }

    }

    /// <summary>
    /// Uses fixedDeltaTime, so it is meant to be called once per physics step. It adds
    /// charge_time/10 per second while not attacking and caps at user.charge.
    /// </summary>
    protected void UpdateEnergia()
    {
        if (energia < user.charge && !attacking)
        {
            energia += user.charge_time / 10f * Time.fixedDeltaTime;
        }
        if (energia >= user.charge)
        {
            energia = user.charge;
        }
    }

    public void EndSpeedBuff()
    {
        speed_buff = 1;
    }

    public virtual void EndGame()
    {
        if (online)
        {
            moss.playerBullet_Evt -= OnBulletHit_Handler;
            moss.playerRespawn_Evt -= OnRespawn_Handler;
            moss.playerDie_Evt -= OnDie_Handler;
            moss.playerShoot_Evt -= OnShooting_Handler;
            moss.playerSpecial_Evt -= OnSpecial_Handler;

            moss.playerRegen_Evt -= OnRegen_Handler;

            moss.emote_Evt -= OnEmote_Handler;
        }

        anim.CrossFade("Idle", 0.1f, 0);
       
    }

    /// <summary>
    /// novaVida is the new absolute health, not a delta. damage only drives the floating number and
    /// the choice of bar animation.
    /// </summary>
    public virtual void TakeDamage(int novaVida, int damage, int special)
    {
        if (!alive)
        {
            return;
        }
        // An immortal character keeps its health but still plays the hit animation, flash and
        // floating number.
        if (!imortal)
        {
           
            currentHealth = novaVida;
            // A drop to zero or below counts as death.
            if (currentHealth <= 0 )
            {
                currentHealth = 0;
                // Online deaths arrive through events. Offline, the death is reported to
                // GameController and RespawnOffline runs after 5 seconds.
                if (!online)
                {
                    OnDie_Handler(id_offline, null);
                    GameController.gameController.OnPlayerDieHandler(user.id, new string[] { string.Empty, lastHitBy.ToString() });
                    Invoke("RespawnOffline", 5);
                }
            }

            UpdatePlayerLife();
            

            // A negative damage is healing, so the red trail snaps to the new fill; otherwise
            // LerpVida drains it.
            if (damage < 0)
            {
                healthBarRed.fillAmount = healthBar.fillAmount;
            }
            else
            {
                StopCoroutine("LerpVida");
                StartCoroutine("LerpVida");
            }
        }
        
        model_parent.GetComponent<Animator>().Play("Dano", 0, 0f);
        StartCoroutine("FlashDano");
        FloatingDamage(damage, special);
    }

    public void FloatingDamage(int valor, int special)
    {
        GameObject floating = Instantiate(GameController.gameController.floatingDamage, playerUI.transform.position, GameController.gameController.floatingDamage.transform.rotation);
        TextMeshProUGUI txt = floating.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        // Healing shows green as a positive number. A special hit turns yellow, grows 1.3x and
        // plays slower, overriding the green.
        if(valor < 0)
        {
            txt.color = Color.green;
            valor = Mathf.Abs(valor);
        }
        if (special == 1)
        {
            txt.color = Color.yellow;
            floating.transform.localScale *= 1.3f;
            floating.GetComponent<Animator>().speed = 0.75f;
        }
        txt.text = valor.ToString();
    }

    public void RespawnOffline()
    {
        OnRespawn_Handler(user.id, GameController.gameController.GetRandomSpawn().ToString());
    }

    /// <summary>
    /// Shows a follow-along bubble and half opacity for 5 seconds; the bubble is destroyed and
    /// EndRespawning runs at that same delay.
    /// </summary>
    public void Respawning()
    {
        respawning = true;
        bolha = Instantiate(prefab_bolha_respawn, transform.position, Quaternion.identity);
        bolha.GetComponent<FollowPlayer>().SetFollow(transform);
        material.SetFloat("_MainTexOpacity", 0.5f);
        Invoke("EndRespawning", 5);
        Destroy(bolha, 5);
    }
    public void EndRespawning()
    {
        respawning = false;
        material.SetFloat("_MainTexOpacity", 1f);
    }

    /// <summary>
    /// Ramps opacity from 0.2 in steps of 0.05 per frame, reaching about 1 after 16 frames.
    /// </summary>
    public IEnumerator FlashDano()
    {
        float time = 0.2f;

        while (time < 1)
        {
            material.SetFloat("_MainTexOpacity", time);
            time += .05f;
            yield return new WaitForEndOfFrame();
        }

        material.SetFloat("_MainTexOpacity", time);

    }

    /// <summary>
    /// Moves the red bar from its starting fill to the current fill at 1.5 per second of lerp
    /// factor, about 0.67 s. Mathf.Lerp clamps at 1, so the loop ends once the values match.
    /// </summary>
    public IEnumerator LerpVida()
    {
        float lerp = 0;
        float speed = 1.5f;
        float fill = healthBarRed.fillAmount;
        
        while (healthBarRed.fillAmount != healthBar.fillAmount)
        {
            healthBarRed.fillAmount = Mathf.Lerp(fill, healthBar.fillAmount, lerp);
            lerp += Time.fixedDeltaTime * speed;
            yield return new WaitForFixedUpdate();
        }
        healthBarRed.fillAmount = healthBar.fillAmount;
    }

    public virtual void HitOther()
    {
      
    }

    public virtual void OnShooting_Handler(long playerID, string[] response)
    {
        
    }

    public virtual void OnBulletHit_Handler(long shooterID, string[] response)
    {
        
    }

    public virtual void OnDie_Handler(long playerID, string[] response)
    {
    }

    public virtual void OnRespawn_Handler(long playerID, string respawnPoint)
    {
    }

    public virtual void TestarUIGlow()
    {

    }

    public virtual void OnSpecial_Handler(long playerID, string[] response)
    {
        
    }
    public void OnRegen_Handler(long playerID, string[] arg)
    {
        if (user.id == playerID)
        {
            // arg[0] is the new absolute health and arg[1] the amount healed, shown as negative
            // damage so it appears green.
            currentHealth = int.Parse(arg[0]);
            int regen = int.Parse(arg[1]);
            FloatingDamage(-regen,0);
            Instantiate(GameController.gameController.prefab_heal, transform, false) ;
            UpdatePlayerLife();
            healthBarRed.fillAmount = healthBar.fillAmount;
            TestarUIGlow();
        }
    }

    public void OnEmote_Handler(long playerID, string emote)
    {
        if (playerID == user.id)
        {
            Log.doLog(emote);
            emoji.SetActive(true);
            emoji.GetComponent<Animator>().Play("Emoji Anim", 0, 0f);
            // The emote string is parsed as an index into GameController's emoji sprites.
            emoji_img.sprite = GameController.gameController.emojis[int.Parse(emote)];
        }
    }
}
