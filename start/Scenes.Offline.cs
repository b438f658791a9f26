// The host's part of the engine: the offline matches' scenes built in code (the scenes themselves
// are not written): the tutorial a first-time player is sent to, and training against bots. Both
// are the Game scene's pieces with GameController's offline flags set.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The tutorial: the player (Maya, id 0 as the local player offline) at the centre, the opponent
    /// (Benedict) waiting inactive to his left, three targets to walk to, a row of tiles to break
    /// below them, and Tutorial with its texts.
    /// </summary>
    public static Tutorial Tutorial()
    {
        Animal("Maya", 0);
        Animal("Benedict", 0);
        GameController game = Game(g => g.tutorial = true);
        PlayerController player = game.playerController;
        player.online = false;
        player.gameObject.SetActive(true);

        OpponentController oppo = Object.Instantiate(game.prefab_oponente, new Vector3(-3, 0, 0), Quaternion.identity).GetComponent<OpponentController>();
        oppo.gameObject.SetActive(false);
        oppo.online = false;
        oppo.tutorial = true;
        oppo.id_offline = 1;

        TileLife[] tiles = new TileLife[3];
        for (int i = 0; i < tiles.Length; i++)
        {
            GameObject tile = new GameObject("Tile" + i) { tag = "Tiles" };
            tile.transform.position = new Vector3(2 + i, 0, -3);
            tile.AddComponent<Collider>().size = new Vector3(1, 3, 1);
            tiles[i] = tile.AddComponent<TileLife>();
        }

        return Create<Tutorial>(t =>
        {
            t.player = player;
            t.oppo = oppo;
            t.game = game;
            t.tiles = tiles;
            t.textos = new[]
            {
                "Welcome to the arena!", "Walk to the target with the left joystick.", "Now to the next one.", "One more!",
                "Aim with the attack button and release it to shoot: break a tile!", "Here comes an opponent!",
                "Hit him to charge your special.", "Special ready! Use it to defeat him!", "Well done! You are ready."
            };
            Alvo(t.target1, 0, 3);
            Alvo(t.target2, 3, 3);
            Alvo(t.target3, 3, 0);
            Alvo(t.attackTarget, 3, -2);
        });
    }

    static void Alvo(GameObject alvo, float x, float z)
    {
        alvo.transform.SetParent(null);
        alvo.transform.position = new Vector3(x, 0, z);
    }

    /// <summary>
    /// Training: the Game scene with bots and training set on a wider map and ring of spawn points
    /// (so the bots chase), the Manager whose formula gives the player's stats, and Training to leave.
    /// </summary>
    public static Training Training()
    {
        Create<Manager>();
        GameController game = Game(g => g.bots = g.training = true);
        foreach (GameObject spawn in game.mapa.spawnPoints)
            spawn.transform.position *= 4;
        game.mapa.lim_pos = new Vector2(20, 20);
        game.mapa.lim_neg = new Vector2(-20, -20);
        return Create<Training>();
    }
}
