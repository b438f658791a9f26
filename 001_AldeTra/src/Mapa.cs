using UnityEngine;

public class Mapa : MonoBehaviour
{
    public GameObject[] spawnPoints;
    public Vector2 lim_pos;
    public Vector2 lim_neg;


    // Start is called before the first frame update
    void Start()
    {
        // Passes this map's bounds to the main camera's follow script on start, so the camera
        // limits change with the loaded map.
        Camera.main.gameObject.GetComponent<CameraFollow>().SetLimites(lim_pos, lim_neg);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
