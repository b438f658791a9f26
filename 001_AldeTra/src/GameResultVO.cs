/*
 * Serializable match-result data: GameResultVO holds reward counters and the players' rows sorted
 * by placing, and PlayerResultVO is one player's row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GameResultVO
{

    

    public int xp;
    public int trofeus;

    public int chaves;

    public int chaves_win;

    public int levelUp;
    public int rankUp;

    public int chaves_kills;
    public int chaves_deaths;

    public List<PlayerResultVO> results;

    public GameResultVO(List<PlayerResultVO> results)
    {
        // Sorts into a new list by ascending lugar. OrderBy is stable, so tied placings keep their
        // incoming order.
        this.results = results.OrderBy(p => p.lugar).ToList();
    }

    public int GetPlayerRank(long id)
    {
        // Returns the placing (lugar), not the rank field, and requires the id to be present in
        // results.
        return results.Find(p => p.id == id).lugar;
    }
}

[System.Serializable]
public class PlayerResultVO
{
    public int id;
    public string name;
    public int character;
    public int skin;
    public int kills;
    public int deaths;
    public int lugar;
    public int rank;
    public int level;
    public int levelAnimal;

    public PlayerResultVO(int id, string name, int character, int skin, int kills, int deaths, int lugar, int rank, int level,int levelAnimal)
    {
      
        this.id = id;
        this.name = name;
        this.character = character;
        this.skin = skin;
        this.kills = kills;
        this.deaths = deaths;
        this.lugar = lugar;
        this.rank = rank;
        this.level = level;
        this.levelAnimal = levelAnimal;
    }
}
