/*
 * Damage collider built on Ataque that can follow its owner each frame and removes itself after
 * destroytime seconds or when that owner dies. FXHitCollider spawns an optional hit effect at the
 * contact point.
 */
using UnityEngine;

public class ColliderDano : Ataque
{
    public float destroytime;
    public bool parentStay;
    public bool ground;
    public GameObject fx_hit;

    // Use this for initialization
    void Start()
    {
        if (parentStay && player != null)
        {
            transform.position = player.transform.position;
        }

       // A destroytime of 0 or less sets no timer; the collider then lasts until its owner dies or
       // something else destroys it.
       if(destroytime > 0)
       {
            Destroy(gameObject, destroytime);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (parentStay && player != null)
        {
            transform.position = player.transform.position;
            if (!ground)
            {
                // Colliders not marked ground ride at a fixed height of 1 instead of the owner's
                // height.
                transform.position = new Vector3(player.transform.position.x, 1f ,player.transform.position.z);
            }
            if (!player.alive)
            {
                Destroy(gameObject);
            }
        }
    }

    public override void FXHitCollider(Vector3 pos)
    {
        if (fx_hit != null)
        {
            // The hit effect is placed at height 1, keeping the prefab's own rotation.
            Instantiate(fx_hit, new Vector3(pos.x, 1f, pos.z), fx_hit.transform.rotation);
        }
    }
}
