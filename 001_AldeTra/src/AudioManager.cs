/*
 * Keeps one shared instance that holds the game's audio sources and plays, stops or switches them
 * when called. Start registers the first instance in the static audio field and destroys later
 * copies, so callers reach the sources through that field. Menu and combat music exclude each
 * other: starting one stops the other.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	
    public static AudioManager audio;
    
    public AudioSource musica_menu,musica_combate,click,close,error,loot,upgrade,upgrade2,lerp,end_lerp, sound_3,sound_2,sound_1,sound_brawl,sound_timesUp;
    public GameObject prefabSom;

    // Use this for initialization
    void Start()
    {
        // The first instance to run Start becomes the shared one; any later copy destroys its own
        // object.
        if (audio == null)
        {
            audio = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlaySoundAbrir()
    {
        // The click is skipped while the close sound is still playing, so the two sounds do not
        // overlap.
        if(!close.isPlaying)
        {
            click.Play();
        }       
    }
    public void PlaySoundFechar()
    {
        close.Play();
        click.Stop();
    }
    public void PlaySoundError()
    { 
            error.Play();    
    }
    public void PlaySoundLoot()
    {        
            loot.Play();      
    }
    public void PlaySoundOpenChest()
    {
            upgrade.Play();     
    }
    public void PlaySoundUpgrade()
    {            
            upgrade.Play();
            upgrade2.Play();        
    }




    public void PlayMusicaCombate()
    {
        musica_menu.Stop();
        musica_combate.Play();
    }
    public void PlayMusicaMenu()
    {
        musica_combate.Stop();

        // The guard keeps the menu music from restarting from the beginning when it is already
        // playing.
        if (!musica_menu.isPlaying)
        {
            musica_menu.Play();
        }
    }

    public void PlayLerp()
    {
        lerp.Play();
    }

    public void StopLerp()
    {
        lerp.Stop();
        end_lerp.Play();
    }

    /// <summary>
    /// Maps i to a clip: 3, 2 and 1 play their numbered sounds, 0 plays sound_brawl and -1 plays
    /// sound_timesUp; any other value plays nothing.
    /// </summary>
    public void PlayCombate(int i)
    {
        if(i == 3)
        {
            sound_3.Play();
        }
        if(i == 2)
        {
            sound_2.Play();
        }
        if(i == 1)
        {
            sound_1.Play();
        }
        if(i == 0)
        {
            sound_brawl.Play();
        }
        if(i == -1)
        {
            sound_timesUp.Play();
        }
    }
}
