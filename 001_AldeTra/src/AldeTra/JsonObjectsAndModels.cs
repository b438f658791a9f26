/*
 * Data classes, most marked [Serializable], whose public fields carry player and animal progress,
 * balance values, maps, shop, daily and reward items, leaderboards, and login or registration
 * messages. Unity serialization matches public fields to JSON keys by name, so renaming a field
 * changes which key it reads and writes. The only logic is AnimalStats.GetRarity and
 * GenericResponseVO.sucess.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AnimalProgress
{
    public int level;
    public int tokens;
    public int upgrade_vida;
    public int upgrade_attack;
    public int upgrade_special;
    public int times_played;
    public List<int> skins;
    public int selec_skin;

    /// <summary>
    /// The constructor stores the skins list reference as passed, so later changes to that list are
    /// seen through this object.
    /// </summary>
    public AnimalProgress(int level, int tokens, int upgrade_vida, int upgrade_attack, int upgrade_special, int times_played, List<int> skins, int selec_skin)
    {
        this.level = level;
        this.tokens = tokens;
        this.upgrade_vida = upgrade_vida;
        this.upgrade_attack = upgrade_attack;
        this.upgrade_special = upgrade_special;
        this.times_played = times_played;
        this.skins = skins;
        this.selec_skin = selec_skin;
    }
}

[Serializable]
public class Values
{
    public int levelUpCost;
    public int levelUpCost_inc;
    public int req_tokens;
    public int req_tokens_inc;
    public int upgrade_BaseCost;
    public int upgrade_inc;
    public float boost_levelUp;
    public float boost_upgrade;
    public int xp_max;
    public int xp_max_inc;
    public int trofeus_max;
    public int trofeus_max_inc;
    public long mapResetTime;
    public int max_keys;
    public int max_keys_win;
    public float version;
    public GameMap currentMap;
}

[Serializable]
public class GameMap
{
    public int id;
    public string modo;
    public string mapa;
    public int n_jogadores;
    public int spawnPoints;
}

[Serializable]
public class AnimalStats
{
    public string name;
    public string rarity;
    public int vida;
    public int damage;
    public int special;
    public int damage_count;
    public int special_count;
    public int movement;
    public int charge;
    public int charge_rate;
    public int special_charge_rate;
    public int range;
    public int range_special;

    /// <summary>
    /// Maps the rarity strings to Raridade with exact, case-sensitive matching, so "Rare", an empty
    /// string or null all fall to COMMON. LEGENDARY is returned only for the spelling "lendary", so
    /// the data must use that spelling.
    /// </summary>
    public Raridade GetRarity()
    {
        switch (rarity)
        {
            case "common":
                return Raridade.COMMON;
            case "rare":
                return Raridade.RARE;
            case "epic":
                return Raridade.EPIC;
            case "lendary":
                return Raridade.LEGENDARY;
            default:
                return Raridade.COMMON;
        }
    }
}

[Serializable]
public class ShopItem
{
    public string nome;
    public string tipo;
    public string tipo_custo;
    public int qtd;
    public int custo;
    public int id_token;
}

[Serializable]
public class DailyItem
{
    public int id_item;
    public int collected;
    public ShopItem item;
}

[Serializable]
public class LootItem
{
    public string tipo;
    public int qtd;
    public int id_token;
}

[Serializable]
public class RankReward
{
    public int id;
    public int trofeus;
    public LootItem item;
}

/// <summary>
/// Both fields also appear, with the same names and types, in Values.
/// </summary>
[Serializable]
public class UpdateMaps
{
    public long mapResetTime;
    public GameMap currentMap;
}

/// <summary>
/// All three fields also appear, with the same names and types, in LoginResponseVO.
/// </summary>
[Serializable]
public class UpdateDailies
{
    public long hora_reset_dailies;
    public long hora_reset_bauVideo;
    public List<DailyItem> itemDailies;
}

[Serializable]
public class PlayerRank
{
    public long id;
    public int id_logo;
    public string nome;
    public int nivel;
    public int rank;
    public int trofeus;
}

/// <summary>
/// Panel_Leaderboards uses tipo values "trofeus" and "nivel" and shows the entries in list order as
/// ranks 1, 2, 3 and so on.
/// </summary>
[Serializable]
public class LeaderBoard
{
    public string tipo;
    public List<PlayerRank> leaderboard;
}

[Serializable]
public class PlayerProfile
{
    public long id;
    public int id_logo;
    public string name;
    public int nivel;
    public int xp;
    public int rank;
    public int trofeus;
    public int kills;
    public int wins;
    public int time_played;
    public List<AnimalProgress> animals;
}

[Serializable]
public class AnimalSkins
{
    public int id_skin;
    public int id_animal;
    public int custo;
    public string tipo_custo;

    public AnimalSkins(int id_skin, int id_animal, int custo, string tipo_custo)
    {
        this.id_skin = id_skin;
        this.id_animal = id_animal;
        this.custo = custo;
        this.tipo_custo = tipo_custo;
    }
}

/* ---------------- MAIN MENU MODEL ---------------- */
namespace AldeTra {

    /// <summary>
    /// animals is an array while the other collections are List&lt;T&gt;; both forms serialize as
    /// JSON arrays.
    /// </summary>
    [Serializable]
    public class LoginResponseVO {
        public int id;
        public string username;
		public int id_logo = 0;
        public long facebook=0;
        public string name;
        public string email;
		public int credits = 0;
		public int gems = 0;

		public int nivel;
		public int rank = 0;
		public int xp = 0;
		public int trofeus = 0;
		public int currency_vida = 0;
		public int currency_attack = 0;
		public int currency_special = 0;

		public int chaves_bau = 0;
		public int chaves_bau_win = 0;
		public int keys_collected = 0;
		public int keys_win_collected = 0;

		public int kills = 0;
		public int wins = 0;
		public int time_played = 0;

		public long hora_reset_dailies;
		public long hora_reset_bauVideo;

        public long hora_db;

		public AnimalProgress[] animals;
		public List<AnimalStats> animalStats;
		public List<AnimalSkins> animalSkins;
		public List<ShopItem> shopItems;
		public List<DailyItem> itemDailies;

		public List<RankReward> rewardsRank;
		public List<int> collectedRewardRank;

		public Values values;

        public long time = 0;
    }

    public class GenericResponseVO
    {
        public int code;
        public string data;

        /// <summary>
        /// sucess is a computed property, so JsonUtility does not serialize it. It is true only
        /// when code is 0; any other code, positive or negative, counts as failure.
        /// </summary>
        public bool sucess{ get{ return code == 0 ? true : false;}}
    }

	[Serializable]
	public class UserRegisterVO {
		/// <summary>
		/// Static fields are not serialized; these name the values for method. UserLoginVO repeats
		/// the same six.
		/// </summary>
		public static readonly string NORMAL = "normal";
		public static readonly string GUEST = "guest";
		public static readonly string FACEBOOK = "facebook";
		public static readonly string REGISTER = "register";
		public static readonly string FACEBOOK_LOGIN = "facebook_login";
		public static readonly string FACEBOOK_REGISTER = "facebook_register";

		public string method;
		public string id;
		public string token;
		public string name;
        public string email;
		public string password;
		public string id_country;
		public string club_name;
	}

	[Serializable]
	public class UserLoginVO {
		public static readonly string NORMAL = "normal";
		public static readonly string GUEST = "guest";
		public static readonly string FACEBOOK = "facebook";
		public static readonly string REGISTER = "register";
		public static readonly string FACEBOOK_LOGIN = "facebook_login";
		public static readonly string FACEBOOK_REGISTER = "facebook_register";

		public string method;
		public string id;
		public string token;
	}

    /// <summary>
    /// pos and rot are strings, so positions and rotations travel as text and must be formatted and
    /// parsed by the code that uses them.
    /// </summary>
    public class ProjectileVO
    {

        public int type;
        public string pos;
        public string rot;

    }
}
