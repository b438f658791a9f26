using System.Collections.Generic;
using UnityEngine;

public class MudarOutline : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OutlineFino()
    {
        List<Renderer> rends = new List<Renderer>(GetComponentsInChildren<Renderer>());

        foreach (Renderer rend in rends)
        {
            // Uses .material, which creates a separate material per renderer.
            rend.material.SetFloat("_Outline", 0.00035f);
        }
    }
}
