/*
 * Moves an attack projectile each frame and ends it by range, timer or hit. Arco projectiles slide
 * toward end_pos while their height follows a sine arc, and explode after `time` seconds. Other
 * types fly along `forward` at `speed`. Bala projectiles fade out once they pass the owner's
 * range, or, when boomerang is set, turn back and home on the owner first. CriarExplosion hands
 * the attack's owner, special and online fields to the spawned explosion's ColliderDano.
 */
using UnityEngine;

public class Projectil : Ataque
{
    public bool ignoreCollider;
    public float speed;
    public float angle;

    public Vector3 forward;
    public GameObject particle;
    public GameObject explosion_prefab;

    float dist;
    public float time;
    public bool boomerang;
    bool seguirJogador;
    public Vector3 start_pos;
    float t;
    float t_temp;

    void Start()
    {
        if (ignoreCollider)
        {
            GetComponent<Collider>().enabled = false;
        }

        forward = transform.forward;

        if (tipo == TipoAtaque.Arco)
        {
            forward = Vector3.Normalize(end_pos - transform.position);
            // The extra unit makes the step speed (dist / time) reach end_pos slightly before
            // `time` runs out. Example: 8 units away and time 2 gives 4.5 units/s, arriving after
            // about 1.78 s.
            dist = Vector3.Distance(transform.position, end_pos) + 1f;
        }

        start_pos = transform.position;
    }

    void Update()
    {
        if (tipo == TipoAtaque.Arco)
        {
            transform.position = Vector3.MoveTowards(transform.position, end_pos, dist * Time.deltaTime / time);
            // Height is 1.5 + 3·sin(t), and t grows by 3.5 radians over `time`. The arc therefore
            // peaks at 4.5 and ends near 1.5 + 3·sin(3.5) ≈ 0.45.
            transform.position = new Vector3(transform.position.x, 1.5f + (Mathf.Sin(t) * 3), transform.position.z);

            if (t_temp >= time)
            {
                CriarExplosion();
            }

            t_temp += Time.deltaTime;
            t += Time.deltaTime * (3.5f / time);
        }

        else
        {
            if(!seguirJogador){
                transform.position += forward * Time.deltaTime * speed;
            }else{
                transform.position = Vector3.MoveTowards(transform.position, player.transform.position, Time.deltaTime * speed);
            }
        }

        if (tipo == TipoAtaque.Bala)
        {
            int distance = player.user.range;

            if (special)
            {
                distance = player.user.range_special;
            }

            // Range is measured in a straight line from the spawn point, not along the path
            // travelled.
            if (Vector3.Distance(start_pos, transform.position) > distance)
            {
                // For a boomerang this only switches movement to homing from the next frame on.
                if(boomerang){
                    seguirJogador = true;
                }else{
                    GetComponent<Animator>().Play("FadeOut");
                    GetComponent<Collider>().enabled = false;
                    // The 0.2 s delay lets FadeOut play, and the collider is disabled first so
                    // that no hits land meanwhile.
                    Destroy(gameObject, 0.2f);
                }
            }

            if (seguirJogador && Vector3.Distance(transform.position, player.transform.position) < 2)
            {
                GetComponent<Animator>().Play("FadeOut");
                GetComponent<Collider>().enabled = false;
                Destroy(gameObject, 0.2f);
            }
        }
    }

    public void CriarExplosion()
    {
        Vector3 pos = end_pos;

        // An Arco projectile explodes at its target; every other type explodes below its current
        // position.
        if (tipo != TipoAtaque.Arco)
        {
            pos = new Vector3(transform.position.x, 0, transform.position.z);
        }

        GameObject explosion = Instantiate(explosion_prefab, pos, Quaternion.identity);
        explosion.transform.position = new Vector3(explosion.transform.position.x, 0, explosion.transform.position.z);
        var colliderDano = explosion.GetComponent<ColliderDano>();
        colliderDano.player = player;
        colliderDano.playerID = playerID;
        colliderDano.special = special;
        colliderDano.online = online;

        // Online, only projectiles fired by the local player get live damage. Offline, every
        // explosion gets it.
        if (online)
        {
            if (playerID == AldeTra.Core.main.player.id)
            {
                colliderDano.liveAmmunition = true;
            }
            else
            {
                colliderDano.liveAmmunition = false;
            }
        }

        else
        {
            colliderDano.liveAmmunition = true;
        }

        colliderDano.bulletID = bulletID;
        Destroy(gameObject);
    }

    public override void Destruir()
    {
        if (!explode)
        {
            // The destroyed flag keeps the hit effect from spawning twice if Destruir is called
            // again before removal.
            if (!destroyed)
            {
                FXHit();
            }

            destroyed = true;
            Destroy(gameObject);
        }

        else
        {
            CriarExplosion();
        }
    }

    public override void FXHit()
    {
        if (particle != null)
        {
            // The particle is spawned with the prefab's own rotation, not the projectile's.
            Instantiate(particle, transform.position, particle.transform.rotation);
        }
    }
}
