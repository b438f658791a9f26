/*
 * Drives the locally controlled character. Each FixedUpdate reads the left joystick or the WASD
 * keys to move and animate it. Each Update reads touches or the right joystick to aim, and places
 * a line, circle or cone preview at a point clamped to the weapon range. Releasing the aiming
 * touch, or calling AttackJoystick or AutoAttack, fires through Shoot. Shoot spends energia for a
 * normal attack or the whole special charge for a special one, then either sends a request through
 * gameHelper or spawns the projectile locally. Online, the server's shooting, special, hit, death
 * and respawn messages return through the handler overrides. The attacking and shoot_cooldown
 * flags block the shooting entry points until EndAttack and ShootCooldown clear them through
 * Invoke.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerController : CharacterBase {
    /// <summary>
    /// Gates input: FixedUpdate moves and Update aims only while this is true and the character is
    /// alive.
    /// </summary>
    public bool player;
    public bool walking;
    /// <summary>
    /// Start forces this to true, so FixedUpdate uses the left joystick; the WASD branch runs only
    /// if something later sets it false.
    /// </summary>
    public bool joystick;
    /// <summary>
    /// Chooses the aiming input in Update: false reads touches through TouchCenas, true reads the
    /// right joystick. Start and Respawn also use it to decide whether the right joystick is shown.
    /// </summary>
    public bool joystick_attack;
    public LeftJoystick left_joystick;
    public RightJoystick right_joystick;
    public Vector3 health_bar_offset;
    public Image img_barra_energia;
    public Image img_barra_energiaCheio;
    /// <summary>
    /// True while the right joystick is past its dead zone, so Update hides the preview once, on
    /// the frame the stick returns.
    /// </summary>
    public bool drag;
    public LayerMask layermask;
    public GameObject linha;
    public SpriteRenderer spr_linha;
    public SpriteRenderer spr_cone;
    public GameObject cone;
    public MonoBehaviour grayScale;
    /// <summary>
    /// Yaw captured at the moment a shot is triggered; Attack, AttackMultiplo and Special send or
    /// spawn with it, so turning while moving during a burst does not change the shot direction.
    /// </summary>
    public Quaternion rotation_attack;
    
    [Header("GUI")]
    public GameObject ui_spawn;
    public TMPro.TextMeshProUGUI txt_killed;
    public TMPro.TextMeshProUGUI txt_spawn;
    public Image img_fillAttack;
    public Image img_btnAttack;
    public Image img_fillAttackLerp;
    public Animator btn_special;
    /// <summary>
    /// Blocks new shots until ShootCooldown clears it; set by Attack and by the special path of
    /// Shoot.
    /// </summary>
    public bool shoot_cooldown;
    /// <summary>
    /// Special charge from 0 to 100, raised by HitOther and reset to 0 when a special is fired; at
    /// 100 SpecialAttack can arm the special.
    /// </summary>
    public float attackEnergy;
    /// <summary>
    /// Armed-special flag. While true, aiming uses range_special and the special weapon preview,
    /// and the next Shoot fires a special.
    /// </summary>
    public bool special;
    public SpriteRenderer circle;
    /// <summary>
    /// Aim target sent as the projectile's end position, kept within range by DragRaycast, the
    /// joystick path or AutoAttack.
    /// </summary>
    public Vector3 last_hit_point;
    public Animator ui_glow;
    public BarraEnergia barraEnergia;
    /// <summary>
    /// Seconds spent waiting for the server to answer a shot; TestarPing accumulates it while ping
    /// is true, and the shooting and special handlers reset it.
    /// </summary>
    public float time_ping;
    public bool ping;
    /// <summary>
    /// Index in Input.touches of the touch that is aiming, or -1 when none is claimed; it is the
    /// array index, not the fingerId.
    /// </summary>
    public int touchID = -1;
    public Text txt_touchID;

    WeaponSettings weapon;
    public bool dentro;
    /// <summary>
    /// Id attached to the next spawned projectile: GameController's nextBulletID when online, 0
    /// offline.
    /// </summary>
    int currentBulletID;
    Ataque projectileScript;

    void Start () {
        // Initial energy setup; offline, the energy bar is sized to user.charge when oppo is
        // false, and the camera starts following.
        Iniciar();
        UpdateEnergia();

        if(!online)
        {

            if(!oppo)
            {
                barraEnergia.SetBarra(user.charge);
            }
            Camera.main.gameObject.GetComponent<CameraFollow>().follow = true;
        }

        // Overrides any inspector value so movement always starts on the left joystick; the right
        // joystick is shown only in joystick_attack mode.
        joystick = true;
        left_joystick.gameObject.SetActive(true);
        right_joystick.gameObject.SetActive(joystick_attack);
    }

    public override void EndGame()
    {
        base.EndGame();
    }

    /// <summary>
    /// Response fields by index: 0 is the projectile type, 2 the id of the player hit, and 7 to 9
    /// go to TakeDamage as novaVida, damage and special.
    /// </summary>
    public override void OnBulletHit_Handler(long shooterID, string[] response)
    {
        bulletHitRespPlayerID = shooterID;
        bulletProjectileTypeID = int.Parse(response[0]);
        bulletHitHitRespPlayerID = int.Parse(response[2]);

        // Damage applies only when the local player is the one hit and is not also the shooter.
        // For example, with local id 5, a hit on 5 fired by 5 is ignored.
        if (AldeTra.Core.main.player.id == bulletHitHitRespPlayerID && AldeTra.Core.main.player.id != bulletHitRespPlayerID)
        {
            TakeDamage(int.Parse(response[7]), int.Parse(response[8]), int.Parse(response[9]));
        }
    }

    //Sent from the Host to the player when he dies
    public override void OnDie_Handler(long playerID, string[] response)
    {
        // Only the local player's death runs Morrer. The five-second countdown only updates text;
        // the actual revival waits for OnRespawn_Handler.
        if (AldeTra.Core.main.player.id == playerID)
        {
            Morrer();
            StartCoroutine(StartRespawnTimer(5));
        }
        else
        {
            //Outros jogadores mortos
        }
    }

    public override void OnRespawn_Handler(long playerID, string respawnPoint)
    {
        if (AldeTra.Core.main.player.id == playerID)
        {
            Respawn();
            // respawnPoint is parsed as an index into the map's spawnPoints; a non-numeric string
            // throws FormatException and an out-of-range index throws as well.
            transform.position = GameController.gameController.mapa.spawnPoints[int.Parse(respawnPoint)].transform.position;
            // Sent at once because FixedUpdate only sends positions while walking, so the teleport
            // would otherwise go unreported.
            if (online) gameHelper.SendPlayerPosition(transform.position, transform.rotation);
            Camera.main.gameObject.GetComponent<CameraFollow>().StartLerp();

            Instantiate(prefab_poeira_spawn, transform.position, Quaternion.identity);
        }
    }

    void FixedUpdate() {
        // Nothing moves and energy does not update while the game is inactive.
        if (!GameController.gameController.gameActive)
        {
            return;
        }

        if (player && alive)
        {
            if (joystick)
            {
                if (left_joystick.GetInputDirection().magnitude > 0f)
                {
                    // The Walk animation starts only when not attacking. Movement still applies
                    // during an attack, and EndAttack resumes Walk later if the player is still
                    // moving.
                    if (!walking && !attacking)
                    {
                        walking = true;
                        if (anim != null)
                        {
                            anim.CrossFade("Walk", 0.1f);
                        }
                        //Iniciar animação
                    }

                    // Input is normalized, so any stick deflection gives full speed. The speed per
                    // second is user.movement * speed_buff / 10; for example, movement 50 with
                    // speed_buff 1 gives 5 units per second, or 0.1 per 0.02 s tick.
                    Vector3 dir = new Vector3(left_joystick.GetInputDirection().x, 0, left_joystick.GetInputDirection().y).normalized * ((user.movement * speed_buff) / 10) * Time.fixedDeltaTime;
                    Move(dir);
                }
                else
                {
                    if (walking)
                    {
                        walking = false;
                        if (anim != null)
                        {
                            anim.CrossFade("Idle", 0.1f);
                        }
                        //Parar Animação
                    }
                }
            }
            else
            {
                // Direction comes from the Horizontal and Vertical axes and is normalized, so
                // diagonals are not faster. If opposite keys cancel out, the vector is zero and
                // Move leaves the facing unchanged.
                if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D))
                {
                    if (!walking && !attacking)
                    {
                        walking = true;
                        if (anim != null)
                        {
                            anim.CrossFade("Walk", 0.1f);
                        }
                        //Iniciar animação
                    }

                    Vector3 dir = new Vector3(Input.GetAxisRaw("Horizontal"), 0, Input.GetAxisRaw("Vertical")).normalized * ((user.movement * speed_buff) / 10) * Time.fixedDeltaTime;
                    Move(dir);
                }
                else
                {
                    if (walking)
                    {
                        walking = false;
                        if (anim)
                        {
                            anim.CrossFade("Idle", 0.1f);
                        }
                        //Parar Animação
                    }
                }
            }

            // Online, the position is sent every physics tick while walking; no final position is
            // sent on the tick the player stops.
            if (walking)
            {
                if (online)
                {
                    gameHelper.SendPlayerPosition(transform.position, transform.rotation);
                }
                part_dirt_emission.enabled = true;
            }
            else
            {
                
                part_dirt_emission.enabled = false;
            }
        }

        // Runs for every character and even while dead, as long as the game is active.
        UpdateEnergia();
        UpdateEnergiaUI();
    }

    public void DragRaycast(Vector3 input)
    {
        // Converts the screen point into a ground point by casting only against the GroundRaycast
        // layer, up to 100 units. On a miss nothing changes and the preview keeps its last state.
        Ray ray = Camera.main.ScreenPointToRay(input);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100, (1 << LayerMask.NameToLayer("GroundRaycast"))))
        {
            last_hit_point = hit.point;

            Vector3 posicaoFinita = hit.point - linha.transform.position;
            Vector3 posicaoFinitaP = hit.point - transform.position;

            // Only the yaw is kept, so the preview lies flat even when the ground point is higher
            // or lower than linha.
            Quaternion rotFinita = Quaternion.LookRotation(posicaoFinita);
            rotFinita = Quaternion.Euler(0, rotFinita.eulerAngles.y, 0);

            int range = user.range;
            if (special)
            {
                range = user.range_special;
            }

            // Clamp example: with range 6 and a hit 10 units away, the aim point moves to 6 units
            // from the character along the same direction.
            if (Vector3.Distance(transform.position, last_hit_point) > range)
            {
                last_hit_point = transform.position + posicaoFinitaP.normalized * range;
            }

            linha.transform.rotation = rotFinita;
            cone.transform.rotation = rotFinita;
            // The circle is held at height 0.1 so it sits just above the ground at the aim point.
            circle.transform.position = new Vector3(last_hit_point.x, 0.1f, last_hit_point.z);
           
            //Toggle Linha
            ToggleLinha(special);

            if (special)
            {
                ToggleLinha(true);
            }
            else
            {
                ToggleLinha(false);
            }
        }
    }

    /// <summary>
    /// Selects the normal or special WeaponSettings for user.character and stores it in weapon,
    /// which Attack later checks for shotgun. Colours are yellow for a special, white with at least
    /// one energia, and red when empty, all at half alpha, so an empty shot is visible before
    /// firing.
    /// </summary>
    public void ToggleLinha(bool special)
    {
        if (special)
        {
            weapon = weaponsList.special_list[user.character];
            linha.GetComponentInChildren<SpriteRenderer>(true).color = new Color(1, 1, 0, 0.5f);
            circle.color = new Color(1, 1, 0, 0.5f);
            spr_cone.color = new Color(1, 1, 0, 0.5f);
        }
        else
        {
            weapon = weaponsList.list[user.character];
            if (energia >= 1)
            {
                linha.GetComponentInChildren<SpriteRenderer>(true).color = new Color(1, 1, 1, 0.5f);
                circle.color = new Color(1, 1, 1, 0.5f);
                spr_cone.color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                linha.GetComponentInChildren<SpriteRenderer>(true).color = new Color(1, 0.0f, 0.0f, 0.5f);
                circle.color = new Color(1, 0.0f, 0.0f, 0.5f);
                spr_cone.color = new Color(1, 0.0f, 0.0f, 0.5f);
            }
        }
        
        // All previews are hidden first, then only the one matching weapon.tipo is shown; any
        // other tipo leaves them all hidden.
        DesativarPreview();
        if (weapon.tipo == TipoAtaque.Linha)
        {
            linha.SetActive(true);
            
            if (!special)
            {
                // Line length is the range times 1.55 and its width is 0.6 times larg_linha; for
                // example, range 6 gives an x scale of 9.3.
                spr_linha.transform.localScale = new Vector3(user.range * 1.55f, 0.6f * weapon.larg_linha, transform.localScale.z);
            }
            else
            {
                spr_linha.transform.localScale = new Vector3(user.range_special * 1.55f, 0.6f * weapon.larg_linha, transform.localScale.z);
            }
        }
        else if (weapon.tipo == TipoAtaque.Circle)
        {
            // The circle is scaled uniformly to weapon.area; its position is set by the caller.
            circle.transform.localScale = new Vector3(weapon.area, weapon.area, weapon.area);
            circle.gameObject.SetActive(true);
        }
        else if (weapon.tipo == TipoAtaque.Cone)
        {
            cone.gameObject.SetActive(true);
            
            if (!special)
            {
                // Cone size comes from the weapon's larg_cone and comp_cone, not from the range.
                cone.transform.localScale = new Vector3(weapon.larg_cone, transform.localScale.y, weapon.comp_cone);
            }
            else
            {
                cone.transform.localScale = new Vector3(weapon.larg_cone, transform.localScale.y, weapon.comp_cone);
            }
            
        }
    }

    void Update () {
        if (!GameController.gameController.gameActive)
        {
            return;
        }

        // Runs before the alive and cooldown checks, so the connection indicator keeps updating
        // while dead or reloading.
        TestarPing();

        if (player && alive && !shoot_cooldown && !attacking)
        {
            if (!joystick_attack)
            {
                //Touch
                TouchCenas();
            }
            else
            {
                //Joystick
                if (right_joystick.GetInputDirection().magnitude > 0.15f)
                {
                    drag = true;
                    Vector3 posicaoFinita = new Vector3(right_joystick.GetInputDirection().x, 0, right_joystick.GetInputDirection().y);
                    Quaternion rotFinita = Quaternion.LookRotation(posicaoFinita);
                    rotFinita = Quaternion.Euler(0, rotFinita.eulerAngles.y, 0);

                    int range = user.range;
                    if (special)
                    {
                        range = user.range_special;
                    }

                    // The stick vector is not normalized, so partial deflection shortens the aim.
                    // For example, a 0.5 deflection with range 6 puts the point 3 units away.
                    last_hit_point = transform.position + posicaoFinita * range;
                    
                    if (Vector3.Distance(transform.position, last_hit_point) > range)
                    {
                        last_hit_point = transform.position + posicaoFinita * range;
                    }

                    linha.transform.rotation = rotFinita;
                    cone.transform.rotation = rotFinita;
                    circle.transform.position = new Vector3(last_hit_point.x, 0.1f, last_hit_point.z);

                    //Toggle Linha
                    ToggleLinha(special);

                    if (special)
                    {
                        ToggleLinha(true);
                    }
                    else
                    {
                        ToggleLinha(false);
                    }
                }
                else
                {
                    // Releasing the stick only hides the preview; firing in joystick mode comes
                    // from AttackJoystick.
                    if (drag)
                    {
                        drag = false;
                        DesativarPreview();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the bad-connection indicator once a shot request has waited more than 0.5 s for the
    /// server, and hides it when the reply arrives or when offline waiting ends. The activeSelf
    /// checks keep Internet from being called again every frame.
    /// </summary>
    public void TestarPing()
    {
        if (online)
        {
            if (ping)
            {
                time_ping += Time.deltaTime;
                if (time_ping > 0.5f)
                {
                    if (!AldeTra.Core.Instance.internetBad.activeSelf)
                    {
                        AldeTra.Core.Instance.Internet(true);
                    }
                }
                else
                {
                    if (AldeTra.Core.Instance.internetBad.activeSelf)
                    {
                        AldeTra.Core.Instance.Internet(false);
                    }
                }
            }
            else
            {
                if (AldeTra.Core.Instance.internetBad.activeSelf)
                {
                    AldeTra.Core.Instance.Internet(false);
                }
            }
        }
    }

    public void AttackJoystick()
    {
        if (player && alive && !shoot_cooldown && !attacking)
        {
            // Fires toward the yaw the line preview was given in Update, snapping the character to
            // face it.
            transform.rotation = Quaternion.Euler(0f, linha.transform.rotation.eulerAngles.y, 0f);
            rotation_attack = transform.rotation;
            Shoot(special);
            DesativarPreview();
        }
    }

    public void TouchCenas()
    {
        // Debug readout, refreshed every frame while touch aiming is active.
        txt_touchID.text = "touchID: " + touchID + "touch Count : " + Input.touchCount + " dentro: " + dentro;

        if (Input.touchCount > 0)
        {
            Touch[] myTouches = Input.touches;
            int _mouseID = -1;
            for (int i = 0; i < myTouches.Length; i++)
            {
                // Touches over UI elements are ignored for aiming, so pressing on-screen buttons
                // does not move the preview.
                if (!EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId))
                {
                    dentro = false;

                    // A new touch claims aiming only when no touch is claimed, and it aims at
                    // once.
                    if (myTouches[i].phase == TouchPhase.Began && touchID == -1)
                    {
                        touchID = i;
                        DragRaycast(myTouches[i].position);
                    }
                    if (i == touchID)
                    {
                        if (myTouches[i].phase == TouchPhase.Moved || myTouches[i].phase == TouchPhase.Stationary)
                        {
                            DragRaycast(myTouches[i].position);
                        }
                    }
                    if (i == touchID)
                    {
                        if (myTouches[i].phase == TouchPhase.Ended || myTouches[i].phase == TouchPhase.Canceled)
                        {
                            //MouseUP - Interações clique / Interactions
                            if (_mouseID == i)
                            {
                                //Se estava sobre UI e continua sobre ou deixou de estar / If the touch started on UI and continues on it or he has just let go of it
                                _mouseID = -1;
                                return;
                            }

                            // Release fires at the last_hit_point set by the latest DragRaycast,
                            // after clearing the claim and facing the line's direction.
                            touchID = -1;
                            DesativarPreview();
                            transform.rotation = Quaternion.Euler(0f, linha.transform.rotation.eulerAngles.y, 0f);
                            rotation_attack = transform.rotation;
                            Shoot(special);
                        }
                    }
                }
                else
                {
                    dentro = true;
                    _mouseID = i;
                }
            }
        }
        else
        {
            // With no touches left, the claim and the preview are cleared, so a touch lost without
            // an Ended phase does not stay claimed.
            touchID = -1;
            DesativarPreview();
        }
    }

    public void DesativarPreview()
    {
        linha.SetActive(false);
        circle.gameObject.SetActive(false);
        cone.gameObject.SetActive(false);
    }

    public void BeginDragJoystick()
    {
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed calls in Attack,
    /// AttackMultiplo and Shoot.
    /// </summary>
    public void ShootCooldown()
    {
        shoot_cooldown = false;
    }

    public void Shoot(bool special)
    {
        // Normal shots leave energy, cooldown and timers to Attack. A special empties the charge
        // and the lagging fill bar, then ends the attack and the cooldown after one second each.
        if (!special)
        {
            Attack();
        }
        else
        {
            attackEnergy = 0f;
            img_fillAttackLerp.fillAmount = 0f;
            Special();

            Invoke("EndAttack", 1f);
            shoot_cooldown = true;
            Invoke("ShootCooldown", 1f);
        }
    }

    /// <summary>
    /// With time 5, the text shows 5 down to 1 one second apart and then "Respawning Now"; it does
    /// not respawn the character itself.
    /// </summary>
    public IEnumerator StartRespawnTimer(int time)
    {
        txt_spawn.gameObject.SetActive(true);
        while (time > 0)
        {
            txt_spawn.text = time + " seconds to Respawn";
            yield return new WaitForSeconds(1);
            time--;
        }

        txt_spawn.text = "Respawning Now";
    }

    /// <summary>
    /// Invoked by name after each attack; it restores the Walk animation if the player kept moving.
    /// </summary>
    public void EndAttack()
    {
        attacking = false;
        if (walking && anim != null && alive)
        {
            anim.CrossFade("Walk", 0.1f);
        }
    }

    public void Move(Vector3 dir)
    {
        // Moves the transform directly rather than through physics.
        transform.position += dir;

        if (!attacking && dir != Vector3.zero)
        {
            // While attacking, the player keeps facing the attack direction instead of the
            // direction of movement; standing still keeps the facing.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir), Time.fixedDeltaTime * 20);
        }
    }

    public void AutoAttack()
    {
        if(player && alive && !shoot_cooldown && !attacking)
        {            
            // Starting at 9999 lets any enemy within range qualify. Because the comparison uses
            // <=, the later of two equally distant enemies wins.
            float nearest_dist = 9999f;
            float range = user.range;
            weapon = weaponsList.list[user.character];
            if (special)
            {
                range = user.range_special;
                weapon = weaponsList.special_list[user.character];
            }

            // With no range there is nothing to search, so the shot fires at the existing aim.
            if (range <= 0f)
            {
                Shoot(special);
                return;
            }

            Transform target = null;

            List<Transform> lis = new List<Transform>(GameController.gameController.enemies.Values);

            foreach (Transform _enemy in lis)
            {
                // Dead enemies are skipped so the shot never locks onto a corpse.
                if (!_enemy.GetComponent<CharacterBase>().alive)
                {
                    continue;
                } 

                float _dist = Vector3.Distance(transform.position, _enemy.position);
                if (_dist <= nearest_dist && _dist <= range)
                {
                    nearest_dist = _dist;
                    target = _enemy;
                }
            }

            if (target != null)
            {
                // The aim goes to the target's own position; it needs no clamping because the
                // target was found within range.
                last_hit_point = target.position;

                Vector3 posicaoFinita = target.position - transform.position;
                Quaternion rotFinita = Quaternion.LookRotation(posicaoFinita);
                rotation_attack = Quaternion.Euler(0f, rotFinita.eulerAngles.y, 0f);
                transform.rotation = Quaternion.Euler(0f, rotFinita.eulerAngles.y, 0f);
                Shoot(special);
            }
            else
            {
                // No shot and no cooldown happen when nothing is in range.
                GameController.gameController.SetNotification("<color=#ffff00>No target for Auto-Fire!");
            }
        }
    }

    public void Attack()
    {
        if (!alive)
        {
            return;
        }

        // Each normal attack costs one energia; below 1 it only shows a notification, and the
        // flags stay unset.
        if (energia >= 1f)
        {
            energia--;
            UpdateEnergia();
            attacking = true;
            shoot_cooldown = true;

            if (online)
            {
                ping = true;
            }

            // Weapons with several projectiles fire as a timed burst, except shotgun weapons,
            // which send a single request. weapon holds whatever ToggleLinha or AutoAttack last
            // chose.
            if (user.projecteis > 1 && !weapon.shotgun)
            {
                StartCoroutine("AttackMultiplo");
            }
            else
            {
                //Instantiated on the server when the player sends the server a attack request.
                if (online)
                {
                    currentBulletID = GameController.gameController.nextBulletID;
                }
                else
                {
                    currentBulletID = 0;
                }

                if (online)
                {
                    // Online, only the request is sent; the projectile is spawned when
                    // OnShooting_Handler receives the server's reply. Offline it spawns right away
                    // at height 1.
                    gameHelper.PlayerShoot(currentBulletID, 0, transform.position, rotation_attack.eulerAngles, last_hit_point);
                }
                else
                {
                    InstantiateProjectile(0, new Vector3(transform.position.x, 1, transform.position.z), Quaternion.Euler(rotation_attack.eulerAngles), last_hit_point, false);
                }

                if (anim != null && alive)
                {
                    anim.Play("Attack", 0, 0f);
                }

                // Movement turns the character again after 0.25 s, while the next shot waits for
                // playerSettings.shoot_delay.
                Invoke("EndAttack", 0.25f);
                Invoke("ShootCooldown", playerSettings.shoot_delay);
            }
        }
        else
        {
            GameController.gameController.SetNotification("<color=#ffff00>No ammo!");
        }
    }

    /// <summary>
    /// Fires user.projecteis shots 0.15 s apart. For example, three shots go out at 0, 0.15 and
    /// 0.30 s. Each shot uses the current position, but rotation_attack and last_hit_point stay as
    /// captured, because Update does not aim while attacking.
    /// </summary>
    public IEnumerator AttackMultiplo()
    {
        int count = 0;

        while (count < user.projecteis)
        {
            //Instantiated on the server when the player sends the server a attack request.
            if (online)
            {
                currentBulletID = GameController.gameController.nextBulletID;
            }
            else
            {
                currentBulletID = 0;
            }

            if (online)
            {
                gameHelper.PlayerShoot(currentBulletID, 0, transform.position, rotation_attack.eulerAngles, last_hit_point);
            }
            else
            {
                InstantiateProjectile(0, new Vector3(transform.position.x, 1, transform.position.z), Quaternion.Euler(rotation_attack.eulerAngles), last_hit_point, false);
            }

            if (anim != null && alive)
            {
                anim.Play("Attack", 0, 0f);
            }
            count++;

            //Threat delay between projectiles
            yield return new WaitForSeconds(0.15f);
        }

        attacking = false;
        AtualizarUISpecial();
        Invoke("EndAttack", 0.25f);
        // The cooldown starts only after the whole burst, so a longer burst delays the next shot.
        Invoke("ShootCooldown", playerSettings.shoot_delay);
    }

    /// <summary>
    /// Costs no energy itself, since Shoot already emptied attackEnergy. Afterwards it disarms the
    /// special and refreshes the glow and the button.
    /// </summary>
    public void Special()
    {
        if (!alive)
        {
            return;
        }

        attacking = true;
        //Instantiated on the server when the player sends the server a special attack request.
        if (online)
        {
            currentBulletID = GameController.gameController.nextBulletID;
        }
        else
        {
            currentBulletID = 0;
        }

        if (online)
        {
            ping = true;
        }

        if (online)
        {
            gameHelper.PlayerSpecial(currentBulletID, 0, transform.position, rotation_attack.eulerAngles, last_hit_point);
        }
        else
        {
            InstantiateProjectile(0, new Vector3(transform.position.x, 1, transform.position.z), Quaternion.Euler(rotation_attack.eulerAngles), last_hit_point, true);
        }
        
        if (anim != null && alive)
        {
            anim.Play("Special", 0, 0f);
        }

        special = false;
        TestarUIGlow();
        AtualizarUISpecial();
    }

    public override void OnShooting_Handler(long playerID, string[] response)
    {
        // Replies about other players are ignored here.
        if (AldeTra.Core.main.player.id != playerID)
        {
            return;
        }

        respProjectileID = int.Parse(response[1]);
        respProjectileType = int.Parse(response[2]);
        // Positions arrive as integers scaled by StepScale and are divided back, with y fixed at
        // 1. Field 5 is the yaw in degrees.
        respShootPosition = new Vector3(int.Parse(response[3]) / gameHelper.StepScale, 1, int.Parse(response[4]) / gameHelper.StepScale);
        respShootRotation = Quaternion.Euler(0, int.Parse(response[5]) * 1f, 0);
        respEndShootPosition = new Vector3(int.Parse(response[6]) / gameHelper.StepScale, 1, int.Parse(response[7]) / gameHelper.StepScale);
        
        ping = false;
        // Logs the round-trip time measured by TestarPing, then clears the wait so the indicator
        // hides.
        Debug.Log("ping: " + time_ping);
        time_ping = 0f;
        
        InstantiateProjectile(respProjectileID, respShootPosition, respShootRotation, respEndShootPosition, false);

    }

    public override void OnSpecial_Handler(long playerID, string[] response)
    {
        if (AldeTra.Core.main.player.id != playerID)
        {
            return;
        }

        respProjectileID = int.Parse(response[1]);
        respProjectileType = int.Parse(response[2]);
        respShootPosition = new Vector3(int.Parse(response[3]) / gameHelper.StepScale, 1, int.Parse(response[4]) / gameHelper.StepScale);
        respShootRotation = Quaternion.Euler(0, int.Parse(response[5]) * 1f, 0);
        respEndShootPosition = new Vector3(int.Parse(response[6]) / gameHelper.StepScale, 1, int.Parse(response[7]) / gameHelper.StepScale);
        
        // A special with a positive speedBuff changes the movement multiplier used in FixedUpdate,
        // and EndSpeedBuff is invoked after the weapon's duration.
        if (weaponsList.special_list[user.character].speedBuff > 0f)
        {
            speed_buff = weaponsList.special_list[user.character].speedBuff;
            Invoke("EndSpeedBuff", weaponsList.special_list[user.character].duration);
        }

        ping = false;
        Debug.Log("ping: " + time_ping);
        time_ping = 0f;
        InstantiateProjectile(respProjectileID, respShootPosition, respShootRotation, respEndShootPosition, true);
    }

    public void InstantiateProjectile(int projID, Vector3 pos, Quaternion rot, Vector3 end_pos, bool special)
    {
        GameObject instantiated;
        if (!special)
        {
            // Normal attacks clone the GameObject of ataques.normal; specials clone
            // ataques.special directly.
            instantiated = Instantiate(ataques.normal.gameObject, pos, rot);
        }
        else
        {
            instantiated = Instantiate(ataques.special, pos, rot);
        }

        projectileScript = instantiated.GetComponent<Ataque>();
        projectileScript.player = this;
        
        if (online)
        {
            // Ownership is the online account id from Core, or user.id offline.
            projectileScript.playerID = AldeTra.Core.main.player.id;
        }
        else
        {
            projectileScript.playerID = user.id;
        }
        projectileScript.liveAmmunition = true;
        projectileScript.online = online;
        // bulletID is taken from currentBulletID as it stands when this runs.
        projectileScript.bulletID = currentBulletID;
        projectileScript.end_pos = end_pos;
        projectileScript.special = special;

    }

    /// <summary>
    /// Each hit on another character adds special_charge_rate, capped at 100; for example, a rate
    /// of 25 fills the bar in four hits.
    /// </summary>
    public override void HitOther()
    {
        attackEnergy += user.special_charge_rate;
        if (attackEnergy >= 100f)
        {
            attackEnergy = 100f;
        }

        AtualizarUISpecial();

        // Started and stopped by name, because StopCoroutine with a string only stops coroutines
        // started with that same string. This restarts the bar animation from its current fill.
        StopCoroutine("LerpSpecial");
        StartCoroutine("LerpSpecial");
    }

    public void SpecialAttack()
    {
        // Disarming keeps attackEnergy, so the special can be armed again without recharging;
        // arming needs a full 100.
        if (special)
        {
            special = false;
            AtualizarUISpecial();
            TestarUIGlow();
        }
        else
        {
            if (attackEnergy >= 100)
            {
                special = true;
                btn_special.Play("Pressed");
                TestarUIGlow();
            }
        }
    }

    /// <summary>
    /// Sends three PlayerShoot requests 0.15 s apart using the current facing and last_hit_point,
    /// and disarms the special before the first one.
    /// </summary>
    public IEnumerator Special1()
    {
        int count = 0;
        attacking = true;
        special = false;
        TestarUIGlow();
        circle.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.6f);

        while(count < 3)
        {
            currentBulletID = GameController.gameController.nextBulletID;
            gameHelper.PlayerShoot(currentBulletID, 0, transform.position, transform.rotation.eulerAngles, last_hit_point);
            
            if (anim != null && alive)
            {
                anim.Play("Attack", 0, 0f);
            }
            count++;

            //Threat delay between projectiles
            yield return new WaitForSeconds(0.15f);
        }
        attacking = false;
        AtualizarUISpecial();
        Invoke("EndAttack", 0.25f);
    }

    public void AtualizarUISpecial()
    {
        // For example, attackEnergy 40 gives a fill of 0.4 and the Normal state; at 100 the fill
        // image is hidden and Ready plays.
        img_fillAttack.fillAmount = attackEnergy / 100f;
        if(attackEnergy >= 100f)
        {
            btn_special.Play("Ready");
            img_fillAttack.enabled = false;
        }
        else
        {
            btn_special.Play("Normal");
            img_fillAttack.enabled = true;
        }
        
    }

    /// <summary>
    /// Moves the lagging bar from its starting value to the main fill over about 1 / 1.5 ≈ 0.67 s.
    /// Mathf.Lerp clamps t at 1, so the values become equal and the loop ends.
    /// </summary>
    public IEnumerator LerpSpecial()
    {
        float lerp = 0f;
        float speed = 1.5f;
        float fill = img_fillAttackLerp.fillAmount;
        while (img_fillAttackLerp.fillAmount != img_fillAttack.fillAmount)
        {
            img_fillAttackLerp.fillAmount = Mathf.Lerp(fill, img_fillAttack.fillAmount, lerp);

            lerp += Time.fixedDeltaTime * speed;
            yield return new WaitForFixedUpdate();
        }

        img_fillAttackLerp.fillAmount = img_fillAttack.fillAmount;
    }

    public override void TakeDamage(int novaVida, int damage, int special)
    {
        base.TakeDamage(novaVida, damage, special);
        // Refreshed after damage so the Dying glow appears once health drops low enough.
        TestarUIGlow();
    }

    /// <summary>
    /// Priority: dead hides the glow, an armed special shows Special, and otherwise health at or
    /// below 25 % shows Dying. For example, with maxHealth 200 the glow shows at 50 or less.
    /// </summary>
    public override void TestarUIGlow()
    {
        if (alive)
        {
            if (special)
            {
                ui_glow.gameObject.SetActive(true);
                ui_glow.Play("Special");
            }
            else
            {
                if (currentHealth <= (maxHealth * 0.25f))
                {
                    ui_glow.gameObject.SetActive(true);
                    ui_glow.Play("Dying");
                }
                else
                {
                    ui_glow.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            ui_glow.gameObject.SetActive(false);
        }
    }

    public void Morrer()
    {
        // Releasing the left joystick first keeps its input from staying held while the player is
        // dead and the joystick is hidden.
        left_joystick.OnPointerUp(null);
        barras.SetActive(false);
        crown.SetActive(false);
        grayScale.enabled = true;
        ui_spawn.SetActive(true);
        txt_spawn.gameObject.SetActive(false);
        circle_marker.SetActive(false);
        DesativarPreview();
        Camera.main.gameObject.GetComponent<CameraFollow>().follow = false;
        drag = false;
        // The special is disarmed but attackEnergy is kept across death.
        special = false;
        //Kill UI
        txt_killed.text = GameController.gameController.GetPlayerNameByID(lastHitBy) + "<color=#ffffff> killed you!";

        // Setting alive to false stops movement, aiming and shooting in FixedUpdate, Update and
        // the attack methods.
        alive = false;
        anim.Play("Die", 0, 0f);

        // The mesh stays visible for 1.5 s so the Die animation can play before the particles
        // replace it.
        Invoke("DisableMesh", 1.5f);
        GameController.gameController.camera_anim.Play("Camera Zoom Out", 0, 0f);
        part_dirt_emission.enabled = false;
        btn_special.gameObject.SetActive(false);
        left_joystick.gameObject.SetActive(false);
        right_joystick.gameObject.SetActive(false);
        TestarUIGlow();
        GameController.gameController.panel_started.SetActive(true);
        GameController.gameController.anim_start.Play("You Died", 0, 0f);
    }

    public void DisableMesh()
    {
        Instantiate(prefab_die_part, transform.position, Quaternion.identity);
        player_mesh.SetActive(false);
    }

    /// <summary>
    /// Restores full health and the UI. The position is set by OnRespawn_Handler after this call,
    /// and the start panel is hidden 0.5 s later.
    /// </summary>
    public void Respawn()
    {
        grayScale.enabled = false;
        ui_spawn.SetActive(false);
        alive = true;
        currentHealth = maxHealth;
        UpdatePlayerLife();
        UpdateEnergia();
        player_mesh.SetActive(true);
        circle_marker.SetActive(true);
        anim.Play("Idle", 0, 0f);
        Respawning();

        GameController.gameController.camera_anim.Play("Camera Zoom In", 0, 0f);
        model_parent.GetComponent<Animator>().Play("Model Spawn", 0, 0f);
        btn_special.gameObject.SetActive(true);
        AtualizarUISpecial();
        TestarUIGlow();

        left_joystick.gameObject.SetActive(true);
        right_joystick.gameObject.SetActive(joystick_attack);

        emoji.SetActive(false);
        barras.SetActive(true);
        GameController.gameController.UpdateKills();
        GameController.gameController.anim_start.Play("Respawn", 0, 0f);
        Invoke("DisablePanelStart", 0.5f);
    }

    public void DisablePanelStart()
    {
        GameController.gameController.panel_started.SetActive(false);
    }

    public void UpdateEnergiaUI()
    {
        // The first bar shows the exact fraction of energia out of user.charge.
        img_barra_energia.fillAmount = energia / user.charge;

        // The second bar snaps to the highest whole count i not above energia. For example,
        // energia 2 with charge 3 gives 2/3, so it shows only complete charges.
        for (int i = 0; i <= user.charge; i++)
        {
            if (energia >= i)
            {
                img_barra_energiaCheio.fillAmount = (float)i / (float)user.charge;
            }
        }
    }
}
