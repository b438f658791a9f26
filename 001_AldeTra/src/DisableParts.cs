using UnityEngine;

/// <summary>
/// Turns every listed object on or off together.
/// </summary>
public class DisableParts : MonoBehaviour
{
    public GameObject[] parts;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void EnableParts(bool enable)
    {
        for(int i=0; i < parts.Length; i++)
        {
            parts[i].SetActive(enable);
        }
    }
}
