using UnityEngine;

public class PandaStormAnim : MonoBehaviour
{
    public float time;
    // Start is called before the first frame update
    void Start()
    {
        // Plays the exit animation after time seconds from Start.
        Invoke("Anim", time);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Anim()
    {
        GetComponent<Animator>().Play("Tornado Out", 0, 0f);
    }
}
