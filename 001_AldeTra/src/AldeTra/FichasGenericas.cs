/*
 * Holds the data shared by the client's network layer: string action names and integer error codes
 * kept as constants, a small user record that turns into a dictionary, and GenericPlayer, the
 * in-memory player state. GenericPlayer is filled once from a LoginResponseVO. After that, map and
 * daily updates overwrite parts of it through AtualizarMapa and AtualizarDailies. Its lookup
 * helpers read this state: GetItemTipo maps a type string to an Item value, and GetNextRewardRank
 * picks the rank reward to show next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AldeTra
{
    [Serializable]
    public class MossActions
    {
        /// <summary>
        /// Being const, these strings are copied at compile time into each place that uses them, so
        /// changing one means rebuilding the code that reads it.
        /// </summary>
        public const string LOGIN = "API_LOGIN";
        public const string REGIST = "API_REGIST";
        public const string UPGRADE_ANIMAL = "API_UPGRADE_ANIMAL";
        public const string PURCHASE_ITEM = "API_PURCHASE_ITEM";
        public const string PURCHASE_BAU = "API_PURCHASE_BAU";
        public const string UPDATE_MAPS = "API_UPDATE_MAPS";
        public const string UPDATE_DAILIES = "API_UPDATE_DAILIES";
        public const string GET_LEADERBOARDS = "GET_LEADERBOARDS";
        public const string GET_PROFILE = "GET_PROFILE";
        public const string CHANGE_ICON = "CHANGE_ICON";
        public const string UPDATE_SKIN = "UPDATE_SKIN";
        public const string FACEBOOK_OTHER = "API_FACEBOOK_OTHER";
        public const string FACEBOOK_REGISTER = "API_FACEBOOK_REGISTER";

        public const string USER_JOIN_ROOM = "USER_JOIN_ROOM";
        public const string USER_LEAVE_ROOM = "USER_LEAVE_ROOM";

        public const string JOIN_BATTLE_LOBBY = "JOIN_BATTLE_LOBBY";
        public const string JOINED_BATTLE_LOBBY = "JOINED_BATTLE_LOBBY";
        public const string LEAVE_BATTLE_LOBBY = "LEAVE_BATTLE_LOBBY";

        public const string PLAYER_SHOOT = "P_SHOOT";
        public const string PLAYER_SPECIAL = "P_SPECIAL";


        public const string GAME_BULLET_HIT = "B_HIT";
        public const string PLAYER_DIE = "P_DIE";
        public const string PLAYER_RESPAWN = "P_RESPAWN";
        public const string PLAYER_REGEN = "P_REGEN";

        public const string GAME_STARTING = "G_STARTING";
        public const string GAME_STARTED = "G_STARTED";

        public const string GAME_FINISHED = "G_FINISHED";

        public const string EMOTE = "EMOTE";
    }

    [Serializable]
    public class MossErrors
    {
        //Erros Login
        public const int ERR_LOGIN_EMAIL_INVALID = 1;
        public const int ERR_LOGIN_EMAIL_IN_USE = 2;
        public const int FACEBOOK_NOT_SYNC = 3;
        public const int ERR_LOGIN_EMAIL_REQUIRED = 4;

        public const int ERR_LOGIN_PASSWORD_MD5_REQUIRED = 8;

        public const int ERR_LOGIN_NAME_INVALID = 16;

        public const int ERR_LOGIN_NAME_REQUIRED = 49;

        public const int LOGIN_ERR_BIOGRAPHY_REQUIRED = 64;
        public const int LOGIN_ERR_BIOGRAPHY_INVALID = 128;
    }

    [Serializable]
    public class PQMossUserVO
    {

        public static readonly string KEY_NAME = "name";

        public string name;

        /// <summary>
        /// Returns a one-entry map with name under the key "name". Because name.ToString() throws
        /// NullReferenceException when name is null, name must be set first. The result is a
        /// Dictionary&lt;string, string&gt; seen through the non-generic IDictionary interface.
        /// </summary>
        public IDictionary ToDictionary()
        {
            var returnDic = new Dictionary<string, string>();

            returnDic.Add(KEY_NAME, name.ToString());

            return returnDic;
        }
    }

    /// <summary>
    /// Player state built from the login response. Its fields carry the same names as the response
    /// fields they are copied from, and the update methods below change it in place after login.
    /// </summary>
    [Serializable]
    public class GenericPlayer
    {
        public long id;
        public string name;
        public int id_logo;
        public int credits;
        public long facebook;
        public int gems;
        public int nivel;
        public int xp;
        public int rank;
        public int trofeus;
        public int currency_vida;
        public int currency_attack;
        public int currency_special;
        public int chaves_bau;
        public int chaves_bau_win;
        
        public int keys_collected;
        public int keys_win_collected;
        public int kills;
        public int wins;
        public int time_played;

        public long hora_reset_dailies;
        public long hora_reset_bauVideo;
        public long hora_db;

        public List<AnimalProgress> animals;
        public List<AnimalStats> animalStats;
        public List<ShopItem> shopItems;
        public List<DailyItem> itemDailies;
        public List<RankReward> rewardsRank;

        public List<int> collectedRewardRank;

        public List<AnimalSkins> animalSkins;

        public Values values;

        /// <summary>
        /// Copies each scalar from the response and builds new lists from the response's seven
        /// collections, so adding or removing entries on the player leaves the response's lists
        /// alone; the copies are shallow. new List&lt;T&gt;(collection) throws
        /// ArgumentNullException when a collection is null, so the response must carry all seven.
        /// </summary>
        public GenericPlayer(LoginResponseVO response)
        {
            id = response.id;
            name = response.name;
            id_logo = response.id_logo;
            credits = response.credits;
            facebook = response.facebook;
            gems = response.gems;
            nivel = response.nivel;
            rank = response.rank;
            xp = response.xp;
            trofeus = response.trofeus;

            currency_vida = response.currency_vida;
            currency_attack = response.currency_attack;
            currency_special = response.currency_special;

            chaves_bau = response.chaves_bau;
            chaves_bau_win = response.chaves_bau_win;

            hora_reset_dailies = response.hora_reset_dailies;
            hora_reset_bauVideo = response.hora_reset_bauVideo;
            hora_db = response.hora_db;

            animals = new List<AnimalProgress>(response.animals);

            animalStats = new List<AnimalStats>(response.animalStats);
            shopItems = new List<ShopItem>(response.shopItems);
            itemDailies = new List<DailyItem>(response.itemDailies);
            rewardsRank = new List<RankReward>(response.rewardsRank);
            animalSkins = new List<AnimalSkins>(response.animalSkins);
            collectedRewardRank = new List<int>(response.collectedRewardRank);

            keys_collected = response.keys_collected;

            keys_win_collected = response.keys_win_collected;
            kills = response.kills;
            wins = response.wins;
            time_played = response.time_played;

            values = response.values;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other string, such as "gold" or null, falls
        /// back to Item.Gold, giving the same result as "Gold".
        /// </summary>
        public Item GetItemTipo(string tipo)
        {
            switch (tipo)
            {
                case "Gold":
                    return Item.Gold;
                case "Gems":
                    return Item.Gems;
                case "Tokens":
                    return Item.Tokens;
                case "Vida":
                    return Item.Vida;
                case "Attack":
                    return Item.Attack;
                case "Special":
                    return Item.Special;
                case "Bau":
                    return Item.Bau;
                case "Dinheiro":
                    return Item.Dinheiro;
            }

            return Item.Gold;
        }

        /// <summary>
        /// Returns the first reward, in list order, whose trophy threshold is above the player's
        /// trofeus or whose index is not in collectedRewardRank. Example: thresholds [100, 300],
        /// trofeus 150 and collected [0]. At i=0 neither test holds, so it moves on; at i=1, 150
        /// &lt; 300, so reward 1 is returned. It returns null for an empty list, or when every
        /// reward is reached and its index is collected.
        /// </summary>
        public RankReward GetNextRewardRank()
        {
            for (int i=0;i<rewardsRank.Count; i++)
            {
                if (trofeus < rewardsRank[i].trofeus || !collectedRewardRank.Contains(i))
                {
                    return rewardsRank[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the new map and its reset time from the update and zeroes both key counters, so
        /// key counts start from zero on each map update.
        /// </summary>
        public void AtualizarMapa(UpdateMaps maps)
        {
            values.mapResetTime = maps.mapResetTime;
            values.currentMap = maps.currentMap;
            this.keys_collected = 0;
            this.keys_win_collected = 0;
        }

        /// <summary>
        /// The old list is cleared before the field is pointed at the list from dailies. Any other
        /// code still holding the old list therefore sees it empty, and the player now uses the
        /// update's list object itself.
        /// </summary>
        public void AtualizarDailies(UpdateDailies dailies)
        {
            this.hora_reset_dailies = dailies.hora_reset_dailies;
            this.hora_reset_bauVideo = dailies.hora_reset_bauVideo;
            this.itemDailies.Clear();
            this.itemDailies = dailies.itemDailies;
        }
    }
}
