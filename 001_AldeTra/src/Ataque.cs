/*
 * Handles what an attack object does when its trigger touches tiles, scenery or characters.
 * FixedUpdate counts down a short window during which wall contacts are ignored. Tile and scenery
 * hits can damage or destroy tiles, shake the camera and end the attack. Character hits branch on
 * whether the struck character is another player or the local player. Online hits are reported
 * through Core.main.helper.game, while offline hits apply damage directly. Destruir, FXHit and
 * FXHitCollider do nothing here, so a derived type must override them to supply removal and
 * effects.
 */
using UnityEngine;
using AldeTra;

public class Ataque : MonoBehaviour
{

    public TipoAtaque tipo;
    public long playerID;
    public long playerHitID;
    public CharacterBase player;
    public CharacterBase playerHit;
    public int bulletID;

    public bool online = true;

    public bool liveAmmunition;
    public Vector3 end_pos;

    public bool explode;
    public bool pierce;
    public bool special;
    public bool destroyOnCollision;

    protected bool destroyed = false;

    /// <summary>
    /// Seconds during which tile and scenery contacts are ignored; with a 0.02 s physics step it
    /// runs out after about five steps.
    /// </summary>
    private float ignoreWallTime = 0.1f;

    void FixedUpdate()
    {
        // Counting stops once the value goes negative, so it settles just below zero.
        if (ignoreWallTime >= 0)
        {
            ignoreWallTime -= Time.fixedDeltaTime;

        }
    }

    void OnTriggerStay(Collider col)
    {

        // Stay also catches walls that were already overlapped when the window ran out, since
        // Enter fires only at first contact.
        if (col.gameObject.tag == "Tiles" && ignoreWallTime <= 0)
        {
            Tiles(col);
        }

        if (col.gameObject.tag == "Cenário" && ignoreWallTime <= 0)
        {
            Cenario(col);
        }
    }
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Tiles" && ignoreWallTime < 0)
        {
            Tiles(col);
        }

        if (col.gameObject.tag == "Cenário" && ignoreWallTime < 0)
        {
            Cenario(col);
        }

        // Characters are checked only on enter, so each overlap is handled once.
        if (col.gameObject.tag == "Player")
        {
            Player(col);
        }
    }

    public virtual void Destruir()
    {


    }

    public virtual void Tiles(Collider col)
    {
        // Attacks of type Arco have no effect on tiles.
        if (tipo == TipoAtaque.Arco)
        {
            return;
        }
        // Only non-explosive attacks touch the tile here. Every object tagged Tiles must carry
        // TileLife. Tiles marked specialOnly fall only to special attacks.
        if (!explode)
        {
            TileLife tile = col.gameObject.GetComponent<TileLife>();
            tile.TakeDamage(0);
            if (special || !tile.specialOnly)
            {
                col.gameObject.GetComponent<TileLife>().Destruir();
            }
        }

        if (special)
        {
            Camera.main.GetComponent<Animator>().Play("Shake");
        }

        if (destroyOnCollision)
        {
            Destruir();
        }
    }

    public virtual void Cenario(Collider col)
    {
        if (tipo == TipoAtaque.Arco)
        {
            return;
        }
        if (destroyOnCollision)
        {
            Destruir();
        }

        if (special)
        {
            Camera.main.GetComponent<Animator>().Play("Shake");
        }
    }

    public virtual void Player(Collider col)
    {

        // Holds the local player's id, or 0 when offline with no local player. Online play needs
        // Core.main.player to be set.
        long myUser = 0;

        if (online)
        {
            myUser = Core.main.player.id;
        }
        else if (Core.main.player != null)
        {
            myUser = Core.main.player.id;
        }
        else
        {
            myUser = 0;
        }

        if (tipo == TipoAtaque.Arco)
        {
            return;
        }

        // An owner id of -1 skips all character handling.
        if (playerID != -1)
        {
            playerHit = col.gameObject.GetComponent<CharacterBase>();

            // Opponent characters are skipped while dead or respawning and are identified by their
            // user id.
            if (playerHit.oppo)
            {
                if (!playerHit.alive || playerHit.respawning)
                {
                    return;
                }

                playerHitID = playerHit.user.id;

                if (playerID != playerHitID)
                {

                    // Only live, non-explosive attacks deal damage. Piercing and removal below
                    // apply either way.
                    if (liveAmmunition && !explode)
                    {

                        if (online)
                        {
                            // Online hits are sent with the attack's x and z position, and the
                            // damage is applied elsewhere.
                            Core.main.helper.game.BulletHitPlayer(bulletID, playerID, playerHitID, transform.position.x, transform.position.z, special);
                        }
                        else
                        {
                            playerHit.lastHitBy = playerID;
                            // The first argument is the resulting health. For example, health 100
                            // and damage 25 on a normal hit gives TakeDamage(75, 25, 0).
                            playerHit.TakeDamage(playerHit.currentHealth - (special ? player.user.special_damage : player.user.damage), (special ? player.user.special_damage : player.user.damage), special ? 1 : 0);

                        }


                        if (!special)
                        {
                            player.HitOther();
                        }


                    }

                    // A non-piercing attack ends on the first character it hits, while a piercing
                    // one plays FXHit and keeps going.
                    if (!pierce)
                    {
                        Destruir();

                    }
                    else
                    {

                        FXHit();
                    }

                    FXHitCollider(playerHit.transform.position);

                    if (special)
                    {
                        Camera.main.GetComponent<Animator>().Play("Shake");

                    }
                }
            }
            else
            {
                // Only attacks fired by someone else affect the local player, and the report names
                // the local id as the target.
                if (playerID != myUser)
                {
                    PlayerController p = col.gameObject.GetComponent<PlayerController>();

                    if (!explode)
                    {

                        if (p.alive && !p.respawning)
                        {
                            if (online)
                            {
                                p.lastHitBy = playerID;
                                Core.main.helper.game.BulletHitPlayer(bulletID, playerID, Core.main.player.id, transform.position.x, transform.position.z, special);
                            }
                            else
                            {
                                p.lastHitBy = playerID;
                                p.TakeDamage(p.currentHealth - (special ? player.user.special_damage : player.user.damage), (special ? player.user.special_damage : player.user.damage), special ? 1 : 0);
                            }

                            if (!pierce)
                            {
                                Destruir();

                            }
                            else
                            {
                                FXHit();
                            }

                            FXHitCollider(p.transform.position);
                        }
                    }
                    else
                    {
                        // Explosive attacks deal no damage here and are only removed.
                        if (!pierce)
                        {

                            Destruir();
                        }

                    }

                    if (special)
                    {
                        Camera.main.GetComponent<Animator>().Play("Shake");

                    }
                }
            }
        }


    }

    public virtual void FXHit()
    {

    }

    public virtual void FXHitCollider(Vector3 pos)
    {

    }
}
