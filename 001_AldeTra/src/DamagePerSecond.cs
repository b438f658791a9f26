/*
 * Opens a collider in pulses: every waitTime seconds, starting immediately, it is enabled for
 * openTime seconds.
 */
using UnityEngine;

public class DamagePerSecond : MonoBehaviour
{
    public Collider col;
    public float openTime;
    public float waitTime;
    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("EnableCollider", 0,waitTime);
    }

    void FixedUpdate()
    {
        
    }

    public void EnableCollider()
    {
        col.enabled = true;
        Invoke("DisableCollider", openTime);
    }

    public void DisableCollider()
    {
        col.enabled = false;
    }
}
