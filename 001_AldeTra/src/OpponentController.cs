/*
 * Controls an opponent that is driven either by network messages or, offline, by a NavMesh bot.
 * Online, movement messages set a target that FixedUpdate walks toward at a fixed speed. Shoot,
 * special, hit, die and respawn messages are parsed and applied when they carry this opponent's
 * id. Offline bots chase their target with the NavMeshAgent; when stopped they turn to it and fire
 * through BotShoot, limited by energy and a cooldown. In both modes the resp* shot fields are
 * filled first, then Shoot spawns the projectiles and plays the animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AldeTra;
using UnityEngine;
using UnityEngine.AI;

public class OpponentController : CharacterBase
{
    [Header("Player Stats")]
    private bool _isWalking;
    /// <summary>
    /// Duration used to ease a turn on the spot. Start sets it to movement/10 times fixedDeltaTime,
    /// so movement 50 with a 0.02 step gives 5 × 0.02 = 0.1.
    /// </summary>
    float movementStep;
    /// <summary>
    /// Units per second used to move toward a received position, scaled by speed_buff.
    /// </summary>
    public float lerp_step;
    Vector3 _startPosition;
    Vector3 _endPosition;
    Quaternion _startRotation;
    Vector3 _endEulerRotation;
    float timeSinceStarted;
    float percentageComplete;
    float _timeStartedLerping;
    bool _isLerping;

    public bool tutorial;

    public NavMeshAgent nav;
    public GameObject target;

    private GameObject projectile;
    private Ataque projectileScript;

    private Vector3 movePosition;
    private Vector3 moveEulerRotation;

    private Vector3 relativePos;
    private Quaternion relativeRot;

    /// <summary>
    /// Set when a bot fires and cleared by ShootCooldown.
    /// </summary>
    private bool shoot_cooldown;

    void Start()
    {
        Iniciar();

        // Online opponents take their positions from the network, so the NavMeshAgent is turned
        // off and only the messages move them.
        if (online)
        {
            moss.transformEvent += OnMovement_Handler;
            nav.enabled = false;
        }

        movementStep = user.movement / 10 * Time.fixedDeltaTime;
    }

    public override void EndGame()
    {
        base.EndGame();

        // Removes the movement handler that Start added for online games.
        if (online)
        {
            moss.transformEvent -= OnMovement_Handler;
        }
    }

    public override void OnShooting_Handler(long playerID, string[] response)
    {
        if (this.playerID != playerID)
            return;

        // [1] is the projectile id, [3] and [4] are the start x and z, [5] is the yaw in degrees,
        // and [6] and [7] are the end x and z. Each is parsed as an integer, positions are divided
        // by StepScale and placed at height 1.
        respProjectileID = int.Parse(response[1]);

        respShootPosition = new Vector3(int.Parse(response[3]) / gameHelper.StepScale, 1, int.Parse(response[4]) / gameHelper.StepScale);
        respShootRotation = Quaternion.Euler(0f, int.Parse(response[5]) * 1f, 0f);

        respEndShootPosition = new Vector3(int.Parse(response[6]) / gameHelper.StepScale, 1, int.Parse(response[7]) / gameHelper.StepScale);

        Shoot(false);
    }

    public override void OnSpecial_Handler(long playerID, string[] response)
    {
        if (this.playerID != playerID)
            return;

        respProjectileID = int.Parse(response[1]);

        respShootPosition = new Vector3(int.Parse(response[3]) / gameHelper.StepScale, 1, int.Parse(response[4]) / gameHelper.StepScale);
        respShootRotation = Quaternion.Euler(0f, int.Parse(response[5])*1f, 0f);

        respEndShootPosition = new Vector3(int.Parse(response[6]) / gameHelper.StepScale, 1, int.Parse(response[7]) / gameHelper.StepScale);

        Shoot(true);

        // A special with a speed buff raises speed_buff for the weapon's duration, and
        // EndSpeedBuff is invoked by name when it ends.
        if(weaponsList.special_list[user.character].speedBuff > 0f)
        {
            speed_buff = weaponsList.special_list[user.character].speedBuff;
            Invoke("EndSpeedBuff", weaponsList.special_list[user.character].duration);
        }
    }

    public override void OnBulletHit_Handler(long shooterID, string[] response)
    {   
        bulletHitRespPlayerID = shooterID;
        bulletHitHitRespPlayerID = int.Parse(response[2]);
        bulletProjectileTypeID = int.Parse(response[0]);

        // Damage applies only when this opponent was hit and is not the shooter; [7] to [9] carry
        // the new health, the damage and the special value.
        if (playerID != bulletHitRespPlayerID && playerID == bulletHitHitRespPlayerID)
        {
            TakeDamage(int.Parse(response[7]), int.Parse(response[8]), int.Parse(response[9]));
        }
    }

    public override void OnDie_Handler(long playerID, string[] response)
    {
        if (this.playerID != playerID)
            return;

        Die();
    }

    /// <summary>
    /// Offline respawn reuses the network handler, passing a random spawn index as a string.
    /// </summary>
    private void RespawnBot()
    {
        // Range(int, int) excludes its upper bound, so any spawn point can be chosen.
        OnRespawn_Handler(playerID, UnityEngine.Random.Range(0, GameController.gameController.mapa.spawnPoints.Length).ToString());
    }

    public override void OnRespawn_Handler(long playerID, string spawnPoint)
    {
        if (this.playerID != playerID)
            return;

        // The spawn index must parse as an integer and lie within mapa.spawnPoints.
        transform.position = GameController.gameController.mapa.spawnPoints[int.Parse(spawnPoint)].transform.position;
        playerUI.SetActive(true);
        circle_marker.SetActive(true);
        gameObject.SetActive(true);
        alive = true;
        currentHealth = maxHealth;
        UpdatePlayerLife();
        anim.Play("Idle", 0, 0f);
        Respawning();

        player_mesh.SetActive(true);
        barras.SetActive(true);

        GameController.gameController.UpdateKills();
        model_parent.GetComponent<Animator>().Play("Model Spawn", 0, 0f);
    }

    private void Shoot(bool special)
    {
        transform.rotation = respShootRotation;

        // Only offline bots with more than one projectile and a non-shotgun weapon fire in bursts;
        // in all other cases one projectile is created.
        if (user.projecteis > 1 && !weaponsList.list[user.character].shotgun && bot && !online)
        {
            StartCoroutine("AttackMultiplo");
        }
        else
        {
            attacking = true;

            CriarProj(special);

            if (alive)
            {
                if (!special)
                {
                    anim.Play("Attack", 0, 0f);
                }
                else
                {
                    anim.Play("Special", 0, 0f);
                }
            }

            // Restarting the timer keeps attacking true until 0.25 seconds after the latest shot.
            CancelInvoke("EndShootAnimation");
            Invoke("EndShootAnimation", 0.25f);
        }
    }

    public IEnumerator AttackMultiplo()
    {
        attacking = true;

        int count = 0;
        // Shots are 0.15 seconds apart, so three projectiles take about 0.45 seconds before the
        // cooldown timer is scheduled.
        while (count < user.projecteis)
        {
            CriarProj(false);
            if (anim != null && alive)
            {
                anim.Play("Attack", 0, 0f);
            }
            count++;
            yield return new WaitForSeconds(0.15f);
        }

        attacking = false;
        Invoke("EndShootAnimation", 0.25f);
        Invoke("ShootCooldown",playerSettings.shoot_delay);
    }

    public void CriarProj(bool special)
    {
        if(!special)
            projectile = Instantiate(ataques.normal, respShootPosition, respShootRotation);
        else
            projectile = Instantiate(ataques.special, respShootPosition, respShootRotation);

        // Copies the parsed shot into the projectile (id, owner, end point, mode and online flag)
        // and sets liveAmmunition to false.
        projectileScript = projectile.GetComponent<Ataque>();
        projectileScript.bulletID = respProjectileID;
        projectileScript.playerID = playerID;
        projectileScript.liveAmmunition = false;

        projectileScript.end_pos = respEndShootPosition;

        projectileScript.special = special;

        projectileScript.player = this;
        projectileScript.online = online;
    }

    public void EndShootAnimation()
    {
        attacking = false;

        // If the opponent is still moving, the walk animation resumes after the attack.
        if (_isWalking && alive)
            anim.CrossFade("Walk", 0.1f, 0);
    }

    public override void TakeDamage(int novaVida, int damage, int special)
    {
        base.TakeDamage(novaVida, damage, special);
    }

    private void Die()
    {
        alive = false;

        barras.SetActive(false);
        crown.SetActive(false);

        circle_marker.SetActive(false);
        part_dirt_emission.enabled = false;

        anim.Play("Die", 0, 0f);
        Debug.Log("Player " + playerID + " Dead...");

        // The mesh is hidden after 1.5 seconds, when a death particle is spawned at the body.
        Invoke("DisableMesh", 1.5f);

        // Only offline bots outside the tutorial come back, 5 seconds after dying.
        if(bot && !online && !tutorial)
        {
            Invoke("RespawnBot", 5f);
        }
    }

    private void DisableMesh()
    {
        Instantiate(prefab_part_die, transform.position, Quaternion.identity);
        player_mesh.SetActive(false);
    }

    public void OnMovement_Handler(string[] response)
    {
        // Messages for other players are ignored by comparing the parsed id.
        if (playerID != int.Parse(response[0]))
            return;

        // response[0] is the player id, [1] and [3] are the scaled x and z, and [5] is the yaw.
        // Height is always set to 0.
        Move(new Vector3(int.Parse(response[1]) / gameHelper.StepScale, 0f, int.Parse(response[3]) / gameHelper.StepScale), new Vector3(0f, int.Parse(response[5]) * 1f, 0f), 0);
    }

    public void Move(Vector3 pos, Vector3 rot, int who)
    {
        // Records where and when the move starts; FixedUpdate carries it out from these values.
        _startPosition = transform.position;
        _endPosition = pos;

        _startRotation = transform.rotation;
        _endEulerRotation = rot;

        _timeStartedLerping = Time.time;

        _isLerping = true;
    }

    void FixedUpdate()
    {
        if (_isLerping)
        {
            timeSinceStarted = Time.time - _timeStartedLerping;
            // percentageComplete eases a turn on the spot; the movement below does not use it.
            percentageComplete = timeSinceStarted / (movementStep*speed_buff);

            // The path is measured from the move's start point, so the heading stays the same for
            // the whole move.
            relativePos = _endPosition - _startPosition;
            relativeRot = Quaternion.LookRotation(relativePos);

            // A message with the same position only turns: the rotation eases from the start to
            // the received yaw over movementStep*speed_buff seconds.
            if(relativePos == Vector3.zero)
            {
                transform.rotation = Quaternion.Lerp(_startRotation, Quaternion.Euler(_endEulerRotation), percentageComplete);
            }
            else
            {
                transform.rotation = relativeRot;

                // In every other case the opponent faces the path and advances
                // lerp_step*speed_buff units per second; for example, lerp_step 5 moves 0.1 per
                // 0.02 step.
                transform.position = Vector3.MoveTowards(transform.position, _endPosition, Time.fixedDeltaTime * lerp_step * speed_buff);
            }
            
            // A move ends on arrival, and a turn on the spot ends once the turn is also complete.
            if (transform.position == _endPosition && (relativePos != Vector3.zero || percentageComplete >= 1))
            {
                _isLerping = false;
            }


            // An active move switches to the walk animation once, unless the opponent is attacking
            // or dead.
            if (!_isWalking)
            {
                _isWalking = true;

                CancelInvoke("StopWalking");

                if (!isAttacking && alive)
                    anim.CrossFade("Walk", 0.1f, 0);
            }
        }
        else
        {
            // With no move active, StopWalking runs 0.5 seconds later.
            if (_isWalking)
                Invoke("StopWalking", 0.5f);
        }

        // Offline bot logic runs on every physics step while the game is active.
        if (!online && bot && alive && GameController.gameController.gameActive)
        {
            UpdateEnergia();

            nav.SetDestination(target.transform.position);

            // The agent halts at the bot's attack range from the target.
            nav.stoppingDistance = user.range;

            nav.speed = user.movement/10;

            // The rotation applied here is the one computed on the previous physics step, further
            // down.
            transform.rotation = relativeRot;
            
            if (nav.velocity.magnitude <= 0f)
            {
                if (_isWalking)
                    Invoke("StopWalking", 0.5f);

                relativePos = target.transform.position - transform.position;
                relativeRot = Quaternion.LookRotation(relativePos);

                // A shot costs one unit of energy and blocks further bot shots for three times
                // shoot_delay.
                if (energia >= 1f && !shoot_cooldown)
                {
                    shoot_cooldown = true;
                    energia--;
                    BotShoot();

                    Invoke("ShootCooldown", playerSettings.shoot_delay*3f);
                }
            }
            else
            {
                // While moving, the bot faces along its velocity.
                relativePos = nav.velocity;
                relativeRot = Quaternion.LookRotation(relativePos);

                if (!_isWalking)
                {
                    _isWalking = true;

                    CancelInvoke("StopWalking");

                    if (!isAttacking && alive)
                    {
                        anim.CrossFade("Walk", 0.1f, 0);
                    }
                }
            }
        }
    }

    public void ShootCooldown()
    {
        shoot_cooldown = false;
    }

    public void BotShoot()
    {
        // Aims from the bot's own position at height 1 toward the target's x and z, with the yaw
        // pointing at the target.
        respShootPosition = new Vector3(transform.position.x, 1,transform.position.z);
        respShootRotation = Quaternion.Euler(0f, Quaternion.LookRotation(target.transform.position - transform.position).eulerAngles.y, 0f);

        respEndShootPosition = new Vector3(target.transform.position.x, 1, target.transform.position.z);

        Shoot(false);
    }

    public void StopWalking()
    {
        _isWalking = false;

        if (!isAttacking && alive)
            anim.CrossFade("Idle", 0.1f, 0);
    }

    public bool isWalking { get { return _isWalking; } }
    public bool isAttacking { get { return attacking; } }

    public long playerID { get { return user.id; } }
}
