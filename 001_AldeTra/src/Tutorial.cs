/*
 * Runs a scripted tutorial as a step counter i that indexes textos, showing each step's text and
 * switching joysticks, targets and the opponent on or off. Start shows step 0, hides the controls
 * and targets, and schedules Next after three seconds. After that, FixedUpdate checks the goal for
 * the current step and calls Next once it is met. Steps 5 and 8 move on by timer instead. Step 8
 * schedules Fim, which loads the Intro scene; player.alive gates when the player can act.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Needs at least nine entries, since i reaches 8 and Next reads textos[i] before its switch; a
    /// shorter array throws IndexOutOfRangeException.
    /// </summary>
    public string[] textos;
	public Text txt_tutorial;
    public int i;
    public PlayerController player;
    public OpponentController oppo;
    public GameController game;

    public bool destroy;
    public bool attack;
    public bool special;
    public bool finish;

    public GameObject target1;
    public GameObject target2;
    public GameObject target3;
    public GameObject attackTarget;

    public TileLife[] tiles;

    public Animator anim;

	// Use this for initialization
	void Start()
    {
        player.alive = false;
		player.left_joystick.gameObject.SetActive (false);
		player.right_joystick.gameObject.SetActive (false);
		player.btn_special.gameObject.SetActive (false);
        
        anim.Play("open", 0, 0);

        txt_tutorial.text = textos[0];
        Invoke("Next", 3f);

        target1.SetActive(false);
        target2.SetActive(false);
        target3.SetActive(false);
        attackTarget.SetActive(false);

        // Step 7 only advances once this health falls to 0 or below.
        oppo.currentHealth = 1000;

        game.camera_anim.Play("Camera Zoom Out", 0, 1);
	}

    public void Next()
    {
        i++;
        txt_tutorial.text = textos[i];
        anim.Play("open", 0, 0);
        AudioManager.audio.PlaySoundFechar();

        // Steps 0 and 7 have no case here; at step 7 the text is shown while FixedUpdate waits for
        // the opponent's health.
        switch (i)
        {
            case 1:
                player.left_joystick.gameObject.SetActive(true);
                target1.SetActive(true);
                player.alive = true;
                game.camera_anim.Play("Camera Zoom In", 0, 0);
                break;
            case 2:
                target2.SetActive(true);
                target1.SetActive(false);
                break;
            case 3:
                target2.SetActive(false);
                target3.SetActive(true);
                break;
            case 4:
                target3.SetActive(false);
                player.right_joystick.gameObject.SetActive(true);
                player.btn_special.gameObject.SetActive(true);
                attackTarget.SetActive(true);
                break;
            case 5:
                player.alive = false;
                player.anim.Play("Idle");
                player.part_dirt_emission.enabled = false;
                attackTarget.SetActive(false);
                oppo.gameObject.SetActive(true);
                // Step 5 has no check in FixedUpdate, so this timer is the only thing that moves
                // the tutorial on to step 6.
                Invoke("Next", 3f);
                break;
            case 6:
                player.alive = true;
                break;
            case 8:
                player.alive = false;
                player.part_dirt_emission.enabled = false;
                player.anim.Play("Idle");
                Invoke("Fim", 3f);
                game.camera_anim.Play("Camera Zoom Out", 0, 0);
                break;
        }
    }

    /// <summary>
    /// Only reached through the Invoke scheduled at step 8.
    /// </summary>
    public void Fim()
    {
        AudioManager.audio.PlayMusicaMenu();
        SceneManager.LoadScene("Intro");
    }
    void FixedUpdate()
    {
        // Each branch calls Next, which raises i, so a met goal is not checked again on the next
        // physics tick. For example, at i = 1 with the player 0.8 units from target1, Next sets i
        // to 2 and target2 is checked from then on.
        switch (i)
        {
            case 1:
                if (Vector3.Distance(player.transform.position, target1.transform.position) < 1)
                {
                    Next();
                    AudioManager.audio.PlaySoundLoot();
                }
                break;
            case 2:
                if (Vector3.Distance(player.transform.position, target2.transform.position) < 1)
                {
                    Next();
                    AudioManager.audio.PlaySoundLoot();
                }
                break;
            case 3:
                if (Vector3.Distance(player.transform.position, target3.transform.position) < 1)
                {
                    Next();
                    AudioManager.audio.PlaySoundLoot();
                }
                break;
            case 4:
                
                // Counts tiles with health at 0 or below, so one broken tile is enough. With three
                // tiles and one at 0, sum is 1 and the tutorial goes to step 5.
                int sum = 0;
                foreach(TileLife tile in tiles)
                {
                    if(tile.currentHealth <= 0)
                    {
                        sum += 1;
                    }
                }
                if(sum >= 1)
                {
                    Next();
                    AudioManager.audio.PlaySoundLoot();
                }
                break;
            case 6:
                if(player.attackEnergy >= 100)
                {
                    Next();
                    AudioManager.audio.PlaySoundLoot();
                }
                break;
            case 7:
                if(oppo.currentHealth <= 0)
                {
                    Next();
                    AudioManager.audio.PlaySoundLoot();
                }
                break;
        }      
    }
}
