using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match: the players, the map, the kill board and the match events of the game's server.
/// tutorial, bots and training are set by the scene for the offline matches.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController gameController;

    public bool tutorial;
    public bool bots;
    public bool training;

    public bool gameActive;

    public Mapa mapa;
    public PlayerController playerController;
    public Dictionary<long, Transform> enemies = new Dictionary<long, Transform>();

    public GameObject floatingDamage;
    public GameObject prefab_heal;
    public GameObject panel_started;
    public Sprite[] emojis;
    public Animator camera_anim;
    public Animator anim_start;

    private int bulletID;

    /// <summary>
    /// A new, increasing id for each bullet this client sends.
    /// </summary>
    public int nextBulletID
    {
        get { return ++bulletID; }
    }

    void Awake()
    {
        gameController = this;
    }

    public void SetNotification(string text)
    {
    }

    public string GetPlayerNameByID(long id)
    {
        return "";
    }

    public int GetRandomSpawn()
    {
        return Random.Range(0, mapa.spawnPoints.Length);
    }

    public void OnPlayerDieHandler(long id, string[] args)
    {
    }

    public void UpdateKills()
    {
    }
}
