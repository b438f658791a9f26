using UnityEngine;

/// <summary>
/// A breakable tile of the map.
/// </summary>
public class TileLife : MonoBehaviour
{
    public int currentHealth = 1;
    public bool specialOnly;

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;
    }

    public void Destruir()
    {
        currentHealth = 0;
        gameObject.SetActive(false);
    }
}
