/*
 * Holds the data for a match start: a countdown and one entry per user with spawn point,
 * character, skin and combat stats. Both classes are marked Serializable, so field-based
 * serializers such as Unity's can read and write them.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class BAGameStartingVO
{
    public int gameStartCountdown;
    /// <summary>
    /// One entry per participant, kept in the order the list was supplied.
    /// </summary>
    public List<BAGameStartUser> users;

    public BAGameStartingVO(int gameStartCountdown, List<BAGameStartUser> users)
    {
        this.gameStartCountdown = gameStartCountdown;
        this.users = users;
    }
}


[Serializable]
public class BAGameStartUser
{
    public long id;
    public string name;
    public int spawnPoint;
    public int character;
    public int skin;

    /// <summary>
    /// Per-user combat stats. The constructor copies them unchanged, so the units are whatever the
    /// sender used.
    /// </summary>
    public int life;
    public int damage;
    public int charge;
    public int charge_time;
    public int special_damage;
    public int special_charge_rate;
    public int range;
    public int range_special;
    public int movement;
    public int projecteis;

    public BAGameStartUser(long id, string name, int spawnPoint, int character, int skin,
        int life, int damage, int charge, int charge_time, int special_damage, int special_charge_rate, int range, int range_special, int movement, int projecteis)
    {
        this.id = id;
        this.name = name;
        this.spawnPoint = spawnPoint;
        this.character = character;
        this.skin = skin;
        this.life = life;
        this.damage = damage;
        this.charge = charge;
        this.charge_time = charge_time;
        this.special_damage = special_damage;
        this.special_charge_rate = special_charge_rate;
        this.range = range;
        this.range_special = range_special;
        this.movement = movement;
        this.projecteis = projecteis;
    }
}
