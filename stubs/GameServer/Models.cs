// Stand-in for the game's server: the data it keeps, named as the game's JSON models
// (001_AldeTra/src/AldeTra/JsonObjectsAndModels.cs) name their fields, so an Account serialises
// as the LoginResponseVO that API_LOGIN carries.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>A player's account. Shared game data (animalStats, animalSkins, shopItems, rewardsRank, values) points at the server's one copy.</summary>
        public class Account
        {
            public int id;
            public string username, name, email;
            public int id_logo;
            public long facebook;
            public int credits, gems, nivel, rank, xp, trofeus;
            public int currency_vida, currency_attack, currency_special;
            public int chaves_bau, chaves_bau_win, keys_collected, keys_win_collected;
            public int kills, wins, time_played;
            public long hora_reset_dailies, hora_reset_bauVideo, hora_db;
            public List<AnimalProgress> animals = new List<AnimalProgress>();
            public List<AnimalStats> animalStats = new List<AnimalStats>();
            public List<AnimalSkins> animalSkins = new List<AnimalSkins>();
            public List<ShopItem> shopItems = new List<ShopItem>();
            public List<DailyItem> itemDailies = new List<DailyItem>();
            public List<RankReward> rewardsRank = new List<RankReward>();
            public List<int> collectedRewardRank = new List<int>();
            public Values values;
            public long time;

            /// <summary>The MD5 password hash the client registered with (never sent back).</summary>
            [JsonIgnore] public string password;
            /// <summary>Moss's _SET_DATA values, kept across sessions.</summary>
            [JsonIgnore] public Dictionary<string, string> data = new Dictionary<string, string>();
        }

        public class AnimalProgress
        {
            public int level, tokens, upgrade_vida, upgrade_attack, upgrade_special, times_played;
            public List<int> skins = new List<int>();
            public int selec_skin;
        }

        public class AnimalStats
        {
            public string name, rarity;
            public int vida, damage, special, damage_count, special_count, movement, charge, charge_rate, special_charge_rate, range, range_special;
        }

        public class AnimalSkins { public int id_skin, id_animal, custo; public string tipo_custo; }

        public class ShopItem { public string nome, tipo, tipo_custo; public int qtd, custo, id_token; }

        public class DailyItem { public int id_item, collected; public ShopItem item; }

        public class LootItem { public string tipo; public int qtd, id_token; }

        public class RankReward { public int id, trofeus; public LootItem item; }

        public class GameMap { public int id; public string modo, mapa; public int n_jogadores, spawnPoints; }

        public class Values
        {
            public int levelUpCost, levelUpCost_inc, req_tokens, req_tokens_inc, upgrade_BaseCost, upgrade_inc;
            public float boost_levelUp, boost_upgrade;
            public int xp_max, xp_max_inc, trofeus_max, trofeus_max_inc;
            public long mapResetTime;
            public int max_keys, max_keys_win;
            public float version;
            public GameMap currentMap;
        }

        public class ResetSeconds { public long dailies, bauVideo, map; }

        /// <summary>seed.json: a new account's starting state and the game data every account shares.</summary>
        public class SeedData
        {
            public Account account;
            public List<AnimalStats> animalStats;
            public List<AnimalSkins> animalSkins;
            public List<ShopItem> shopItems;
            public List<RankReward> rewardsRank;
            public Values values;
            public List<GameMap> maps;
            public ResetSeconds resetSeconds;
            /// <summary>The lowest app version _VALIDATE_VERSION accepts (Moss sends its appVersion).</summary>
            public long lowestVersion;
        }
    }
}
