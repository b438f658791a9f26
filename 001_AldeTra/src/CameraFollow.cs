/*
 * Moves the camera to follow a target at a fixed offset, clamped on X and Z and keeping its own
 * height, while follow is true. StartLerp first glides to the clamped spot and turns follow on
 * once within 0.2 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject target;
     Vector3 offset;

    public float limit_x_pos;
    public float limit_x_neg;

    public float limit_z_pos;
    public float limit_z_neg;

    public bool follow;

    // Use this for initialization
    void Start()
    {
        // The offset is taken from the scene placement at Start, so the target must be assigned
        // beforehand.
        offset = transform.position - target.transform.position;
    }

    // Update is called once per frame
    void Update()
    {

        if (follow)
        {
            Vector3 newPos = target.transform.position + offset;
            // Example: with limit_x_neg at -10 and a wanted x of -12, the camera stops at -10.
            if (newPos.x <= limit_x_neg)
            {
                newPos.x = limit_x_neg;
            }
            if (newPos.x >= limit_x_pos)
            {
                newPos.x = limit_x_pos;
            }
            if (newPos.z >= limit_z_pos)
            {
                newPos.z = limit_z_pos;
            }
            if (newPos.z <= limit_z_neg)
            {
                newPos.z = limit_z_neg;
            }

            transform.position = new Vector3(newPos.x, transform.position.y, newPos.z);

        }

    }

    /// <summary>
    /// Each Vector2's y component sets the Z limit, not Y.
    /// </summary>
    public void SetLimites(Vector2 lim_pos, Vector2 lim_neg)
    {
        limit_x_pos = lim_pos.x;
        limit_x_neg = lim_neg.x;

        limit_z_neg = lim_neg.y;
        limit_z_pos = lim_pos.y;
    }

    public void StartLerp()
    {
        // Stopping by name first ensures only one glide runs at a time.
        StopCoroutine("LerpJogador");
        StartCoroutine("LerpJogador");
    }

    public IEnumerator LerpJogador()
    {
        float time = 0;

        Vector3 pos = target.transform.position + offset;
        pos.y = transform.position.y;

        if (pos.x <= limit_x_neg)
        {
            pos.x = limit_x_neg;
        }
        if (pos.x >= limit_x_pos)
        {
            pos.x = limit_x_pos;
        }
        if (pos.z >= limit_z_pos)
        {
            pos.z = limit_z_pos;
        }
        if (pos.z <= limit_z_neg)
        {
            pos.z = limit_z_neg;
        }

        // The lerp factor grows by fixedDeltaTime each physics step from the current position, so
        // the move speeds up. The destination is fixed when the glide starts.
        while (Vector3.Distance(transform.position, pos) > 0.2f)
        {
            transform.position = Vector3.Lerp(transform.position, pos, time);
            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        follow = true;

    }
}
