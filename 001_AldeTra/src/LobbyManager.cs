/*
 * Drives the battle lobby screen: it joins or leaves the lobby through the shared moss client and
 * reacts to its events. The joined event sets the player counts and starts a once-per-second
 * countdown in ReduzirTime. Join and leave events from other users change the count and reset the
 * countdown start. A room update naming a BattleRoyale room fades the screen and loads the game
 * scene. Handlers are attached in Start and removed in OnDestroy, so Core.main.moss must exist by
 * Start.
 */
using AldeTra;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyManager : MonoBehaviour
{
    private MossBA moss;
    public TextMeshProUGUI txt_players;
    public TextMeshProUGUI txt_looking;
    public TextMeshProUGUI txt_starting;
    public GameObject btn_cancel;
    public Animator fundoPreto;

    public int maxPlayers;
    public int players;

    /// <summary>
    /// While this is false, reaching two players shortens the countdown to 10 seconds.
    /// </summary>
    public bool counting2Players;
    public int timeStart = 20;

    void Start()
    {
        moss = Core.main.moss;

        moss.userJoinRoom_Evt += onPlayerJoinRoom;
        moss.userLeaveRoom_Evt += onPlayerLeaveRoom;
        moss.userRoomUpdateEvent += onPlayerUpdateRoom;

        moss.joinedBattleLobby_Evt += onJoinedBattleLobby;
    }

    /// <summary>
    /// Detaches the same handlers Start attached, so the client no longer calls into this destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        moss.userJoinRoom_Evt -= onPlayerJoinRoom;
        moss.userLeaveRoom_Evt -= onPlayerLeaveRoom;
        moss.userRoomUpdateEvent -= onPlayerUpdateRoom;
        moss.joinedBattleLobby_Evt -= onJoinedBattleLobby;
    }

    public void JoinBattleRoyale(int character)
    {
        Debug.Log("Trying to join Room : battle");

        moss.JoinBattleRoyaleLobby(character);

        UIManager.manager.AbrirWaiting();

        txt_looking.text = "Joining...";
        txt_players.text = string.Empty;

        btn_cancel.SetActive(true);
    }

    public void LeaveBattleRoyale()
    {
        moss.LeaveBattleRoyaleLobby();

        UIManager.manager.FecharWaiting();

        // Stops the countdown that was started when the lobby was joined.
        CancelInvoke("ReduzirTime");
    }

    public void onJoinedBattleLobby(string[] args)
    {
        // args[0] is the room capacity and args[1] the number of players already inside; both must
        // parse as integers.
        maxPlayers = int.Parse(args[0]);
        players = int.Parse(args[1]);

        Debug.Log("joined room: battle");

        txt_looking.text = "Looking for Players";
        btn_cancel.SetActive(true);

        txt_players.text = players + "/" + maxPlayers;

        TestarMaxPlayers();

        // Ticks ReduzirTime every second, starting one second from now.
        InvokeRepeating("ReduzirTime", 1f, 1f);

        txt_starting.gameObject.SetActive(false);

        // With two or more players the countdown starts at 10, so the label shows on the first
        // tick; with fewer it starts at 20.
        if (players >= 2 && !counting2Players)
        {
            timeStart = 10;
        }
        else
        {
            timeStart = 20;
        }
    }

    public void TestarMaxPlayers()
    {
        // A full room hides the cancel button and shows Game Starting; the null checks let this
        // run even when those UI objects are unassigned.
        if (players >= maxPlayers)
        {
            if (btn_cancel != null)
            {
                btn_cancel.SetActive(false);
            }

            if (txt_looking != null)
            {
                txt_looking.text = "Game Starting";

                if (txt_players != null)
                {
                    txt_players.text = maxPlayers + "/" + maxPlayers;
                }
            }
        }
    }

    public void onPlayerJoinRoom(Moss<PQMossUserVO>.MossUser user)
    {
        // Events about the local player are only logged; only other users change the count.
        if (user.id == Core.main.player.id)
        {
            Debug.Log("I joined room: " + user.room);
        }
        else
        {
            players++;

            if (txt_players != null)
            {
                txt_players.text = players + "/" + maxPlayers;
            }
            
            TestarMaxPlayers();

            if(players >= 2 && !counting2Players)
            {
                timeStart = 10;
            }
        }
    }

    public void ReduzirTime()
    {
        // Counts down to 0 and stays there. The label shows at 10 seconds or less, so from 20 it
        // appears after 10 ticks.
        if(timeStart>0)
        {
            timeStart--;
        }

        txt_starting.text = "Game starting in " + timeStart + "s...";

        if(timeStart <= 10)
        {
            txt_starting.gameObject.SetActive(true);
        }
        else
        {
            txt_starting.gameObject.SetActive(false);
        }
    }

    public void onPlayerLeaveRoom(Moss<PQMossUserVO>.MossUser user)
    {
        if (user.id == Core.main.player.id)
        {
            Debug.Log("I exited room: " + user.room);
        }
        else
        {
            players--;

            txt_players.text = players + "/" + maxPlayers;

            Debug.Log("Player: " + user.id + ", exited: " + user.room);

            // With one player left the countdown goes back to 20, which hides the label on the
            // next tick.
            if(players <=1)
            {
                timeStart = 20;
            }
        }
    }

    public void onPlayerUpdateRoom(Moss<PQMossUserVO>.MossUser user)
    {
        Debug.Log("Updated room: " + user.room);

        // A room name containing BattleRoyale means the match room is ready: the phone vibrates,
        // the black overlay fades in and the scene loads 0.2 seconds later.
        if (user.room.Contains("BattleRoyale"))
        {
            btn_cancel.SetActive(false);

            Handheld.Vibrate();

            fundoPreto.gameObject.SetActive(true);
            fundoPreto.Play("fadeIn", 0, 0f);

            Invoke("MudarScene", 0.2f);
            
        }
    }

    public void MudarScene()
    {
        SceneManager.LoadScene(Core.Instance.GameScene);
    }

    public void Room()
    {
        
    }
}
