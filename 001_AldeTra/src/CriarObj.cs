using UnityEngine;

/// <summary>
/// Creates obj at this spot once, after time seconds.
/// </summary>
public class CriarObj : MonoBehaviour
{
    public GameObject obj;
    public float time;

    // Start is called before the first frame update
    void Start()
    {
        Invoke("Criar", time);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Criar()
    {
        Instantiate(obj, transform.position, obj.transform.rotation);
    }
}
