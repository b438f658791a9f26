/*
 * Spawns qtd copies of a projectile fanned around the shooter's facing. It copies this attack's
 * player, bullet and mode fields onto each copy, then removes its own object.
 */
using UnityEngine;

public class MultipleAttack : Ataque
{
    public GameObject prefabProjectil;
    public int qtd;
    public float angle;

    void Start()
    {
        float rot = 0f;
        // Centres the fan: qtd 3 with angle 15 gives -15, 0 and 15, and qtd 1 gives 0.
        if (qtd > 1)
            rot = -angle * (0.5f * (qtd - 1));

        for (int i = 0; i < qtd; i++)
        {
            CriarProjectil(rot);
            rot += angle;
        }
    }

    public void CriarProjectil(float rot)
    {
        Vector3 spawnPos = end_pos;
        if (tipo != TipoAtaque.Arco)
            spawnPos = new Vector3(transform.position.x, 1f, transform.position.z);

        GameObject projectil = Instantiate(prefabProjectil, spawnPos, Quaternion.Euler(0f, rot + transform.localEulerAngles.y, 0f));
        projectil.transform.position = new Vector3(projectil.transform.position.x, 1f, projectil.transform.position.z);

        Ataque ataque = projectil.GetComponent<Ataque>();
        ataque.player = player;
        ataque.playerID = playerID;
        ataque.special = special;
        ataque.liveAmmunition = liveAmmunition;
        ataque.bulletID = bulletID;
        ataque.online = online;

        // Destroy is deferred to the end of the frame, so calling it for every projectile still
        // lets Start spawn all qtd.
        Destroy(gameObject);
    }
}
