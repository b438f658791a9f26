/*
 * Holds game-wide formulas for costs, requirements and stats, all built from
 * Core.main.player.values. It also has helpers that pick the most played animal and a rank icon.
 * The static manager field points to the latest instance and is set in Awake, so callers need that
 * Awake to have run.
 */
using System.Collections.Generic;
using AldeTra;
using TMPro;
using UnityEngine;

public class Manager : MonoBehaviour
{
    public static Manager manager;
    // Start is called before the first frame update
    void Awake()
    {
        manager = this;
        Application.targetFrameRate = 60;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public int GetCustoLevelUp(int nivel)
    {
        // Integer math runs left to right: nivel*(nivel-1)/2 is computed before the increment is
        // applied, so level 4 costs the base plus 6 increments.
        return Core.main.player.values.levelUpCost + nivel * (nivel - 1) / 2 * Core.main.player.values.levelUpCost_inc;
    }

    public int GetCustoupgrade(int nivel)
    {
        return Core.main.player.values.upgrade_BaseCost + nivel * Core.main.player.values.upgrade_inc;
    }

    public int GetTokensReq(int nivel)
    {
        // The division truncates: level 3 gives 6/5 = 1 increment, and level 2 gives 0.
        return Core.main.player.values.req_tokens + (nivel*(nivel-1)/5) * Core.main.player.values.req_tokens_inc;
    }

    public int GetStatAnimal(int nivel, int stat, int upgrades)
    {
        // Equals stat times (1 + boost_upgrade*upgrades + boost_levelUp*(nivel-1)), rounded to the
        // nearest integer.
        return Mathf.RoundToInt(stat + (stat * (Core.main.player.values.boost_upgrade*upgrades)) + (stat * (Core.main.player.values.boost_levelUp * (nivel-1))));
    }

    public int GetLevelUpMax(int nivel)
    {
        // Truncating division: level 4 adds 12/3 = 4 increments, and level 2 adds 0.
        return Core.main.player.values.xp_max + (nivel * (nivel - 1) / 3) * Core.main.player.values.xp_max_inc;
    }

    public int GetTrofeusMax(int rank)
    {
        if(rank <= 0)
        {
            return 0;
        }

        int requirementMax = Core.main.player.values.trofeus_max;

        int inc_counter = 1;
        int inc = 1;
        // Each rank after the first adds trofeus_max_inc times inc. inc becomes 2 at the 14th step
        // and stays there, so rank 14 adds 13 increments and rank 15 adds 15.
        for (int i = 1; i < rank ; i++)
        {
            if (inc < 2)
            {
                inc_counter++;

                if (inc_counter >= 15)
                {
                    inc++;
                    inc_counter = 0;
                }
            }

            requirementMax += Core.main.player.values.trofeus_max_inc*inc;
        }
        
        return requirementMax;
    }

    public string GetMostPlayedAnimal(List<AnimalProgress> list)
    {
        int timesPlayed = 0;
        int index = -1;

        for(int i = 0; i < list.Count; i++)
        {
            // The comparison is strictly greater, so the first animal wins ties and all-zero
            // counts give ---.
            if(list[i].times_played > timesPlayed)
            {
                timesPlayed = list[i].times_played;
                index = i;
            }    
        }

        if(index == -1)
        {
            return "---";
        }

        // The index from the progress list is used in animalStats, so both lists must share the
        // same order.
        return Core.main.player.animalStats[index].name;
    }

    public Sprite GetIconRank(int rank)
    {
        // Integer division groups ranks in fives: ranks 0 to 3 use icon 0 and ranks 4 to 8 use
        // icon 1. Ranks past the array use the last icon.
        rank = (rank + 1)/5;

        if(rank >= UIManager.manager.playerSettings.rank_icons.Length)
        {
            rank = UIManager.manager.playerSettings.rank_icons.Length - 1;
        }

        return UIManager.manager.playerSettings.rank_icons[rank];
    }
}
