// Stand-in for the game's server: the battle lobby and the match as MossBA sends and reads them
// (JOIN_BATTLE_LOBBY, LEAVE_BATTLE_LOBBY, P_SHOOT, P_SPECIAL, B_HIT, P_DIE, EMOTE), their timers on
// Tick (the lobby's wait, G_STARTING, G_STARTED, respawns, healing, the end), and G_FINISHED's
// rewards applied to the accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Seconds: a lobby's wait alone and once two are in, the start countdown, the match, a respawn, unhit before healing.</summary>
        public int LobbySeconds = 20, LobbySecondsTwo = 10, CountdownSeconds = 3, MatchSeconds = 120, RespawnSeconds = 5, RegenSeconds = 3;

        /// <summary>Rewards by place (from 0; the last entry for every place after it).</summary>
        public int[] XpByPlace = { 30, 20, 10, 5 }, TrophiesByPlace = { 8, 4, 0, -4 }, KeysByPlace = { 3, 2, 1, 0 };

        public enum Phase { Lobby, Loading, Countdown, Playing }

        /// <summary>A player in a lobby or match; serialises as the client's BAGameStartUser.</summary>
        public class Player
        {
            [JsonIgnore] public Session Session;
            [JsonIgnore] public Account Account;
            [JsonIgnore] public int health, kills, deaths, respawn, unhit;
            [JsonIgnore] public bool alive = true;
            public long id;
            public string name;
            public int spawnPoint, character, skin, life, damage, charge, charge_time, special_damage, special_charge_rate, range, range_special, movement, projecteis;
        }

        /// <summary>A lobby, then the match it becomes: its room, players, phase and the seconds left in it.</summary>
        public class Match
        {
            public string Room;
            public Phase Phase;
            public int Wait;
            public readonly List<Player> Players = new List<Player>();
            public readonly HashSet<string> Hits = new HashSet<string>();
            public Player Of(long id) => Players.Find(p => p.id == id);
        }

        public readonly List<Match> Matches = new List<Match>();
        int matchCount;

        int Capacity => Seed.values.currentMap.n_jogadores;

        partial void InitMatch()
        {
            Commands["JOIN_BATTLE_LOBBY"] = JoinLobby;
            Commands["LEAVE_BATTLE_LOBBY"] = (s, a, r) => SetRoom(s, "main");
            Commands["P_SHOOT"] = (s, a, r) => Echo(s, "P_SHOOT", a);
            Commands["P_SPECIAL"] = (s, a, r) => Echo(s, "P_SPECIAL", a);
            Commands["B_HIT"] = Hit;
            Commands["P_DIE"] = (s, a, r) =>
            {
                Match m = MatchOf(s);
                if (m != null && m.Phase == Phase.Playing && m.Of(s.Id).alive)
                    Die(m, m.Of(s.Id), 0);
            };
            Commands["EMOTE"] = (s, a, r) =>
            {
                if (MatchOf(s) != null)
                    SendRoom(s.Room, "EMOTE", Arg(a, 0), s);
            };
            Tick += MatchTick;
            RoomLeft += LeftMatch;
        }

        Match MatchOf(Session s) => Matches.Find(m => m.Room == s.Room && m.Players.Any(p => p.Session == s));

        // JOIN_BATTLE_LOBBY {"character":n}: into the open lobby (or a new one), JOINED_BATTLE_LOBBY "capacity count" back, USER_JOIN_ROOM to the others.
        void JoinLobby(Session s, string[] a, string r)
        {
            int character;
            int.TryParse(Body(Arg(a, 0)).GetValueOrDefault("character"), out character);
            if (character < 0 || character >= s.Account.animals.Count || s.Account.animals[character].level <= 0)
                return;
            if (MatchOf(s) != null)
                SetRoom(s, "main");
            Match m = Matches.Find(x => x.Phase == Phase.Lobby && x.Players.Count < Capacity);
            if (m == null)
                Matches.Add(m = new Match { Room = "BattleLobby" + ++matchCount, Wait = LobbySeconds });
            SetRoom(s, m.Room);
            m.Players.Add(NewPlayer(s, character));
            Send(s, "JOINED_BATTLE_LOBBY", Capacity + " " + m.Players.Count, r);
            SendRoom(m.Room, "USER_JOIN_ROOM", m.Room, s, s);
            if (m.Players.Count >= 2)
                m.Wait = LobbySecondsTwo;
            if (m.Players.Count >= Capacity)
                Begin(m);
        }

        // The match stats of the account's animal, by Manager.GetStatAnimal's formula.
        Player NewPlayer(Session s, int c)
        {
            Account acc = s.Account;
            AnimalProgress p = acc.animals[c];
            AnimalStats st = Seed.animalStats[c];
            return new Player
            {
                Session = s, Account = acc, id = acc.id, name = acc.name, character = c, skin = p.selec_skin,
                life = Stat(p.level, st.vida, p.upgrade_vida), damage = Stat(p.level, st.damage, p.upgrade_attack),
                special_damage = Stat(p.level, st.special, p.upgrade_special), charge = st.charge, charge_time = st.charge_rate,
                special_charge_rate = st.special_charge_rate, range = st.range, range_special = st.range_special,
                movement = st.movement, projecteis = st.damage_count
            };
        }

        int Stat(int nivel, int stat, int upgrades)
        {
            float v = stat + (stat * (Seed.values.boost_upgrade * upgrades)) + (stat * (Seed.values.boost_levelUp * (nivel - 1)));
            return (int)Math.Round(v);
        }

        // The lobby becomes a match: spawn points drawn, everyone moved to the BattleRoyale room and told so by _UPDATE_ROOM.
        void Begin(Match m)
        {
            List<int> spawns = Enumerable.Range(0, Seed.values.currentMap.spawnPoints).OrderBy(x => random.Next()).ToList();
            m.Room = "BattleRoyale" + m.Room.Substring("BattleLobby".Length);
            m.Phase = Phase.Loading;
            m.Wait = 2;
            for (int i = 0; i < m.Players.Count; i++)
            {
                Player p = m.Players[i];
                p.spawnPoint = spawns[i % spawns.Count];
                p.health = p.life;
                SetRoom(p.Session, m.Room);
                Send(p.Session, "_UPDATE_ROOM", m.Room);
            }
        }

        void MatchTick()
        {
            foreach (Match m in Matches.ToList())
            {
                m.Wait--;
                if (m.Phase == Phase.Playing)
                    Timers(m);
                if (m.Wait > 0)
                    continue;
                switch (m.Phase)
                {
                    case Phase.Lobby:
                        Begin(m);
                        break;
                    case Phase.Loading:
                        m.Phase = Phase.Countdown;
                        m.Wait = CountdownSeconds;
                        SendRoom(m.Room, "G_STARTING", Json(new { gameStartCountdown = CountdownSeconds, users = m.Players }), null);
                        break;
                    case Phase.Countdown:
                        m.Phase = Phase.Playing;
                        m.Wait = MatchSeconds;
                        SendRoom(m.Room, "G_STARTED", m.Room, null);
                        break;
                    case Phase.Playing:
                        Finish(m);
                        break;
                }
            }
        }

        // Each second of play: the dead respawn after RespawnSeconds, the living unhit for RegenSeconds heal a tenth of their life.
        void Timers(Match m)
        {
            foreach (Player p in m.Players)
            {
                if (!p.alive && --p.respawn <= 0)
                {
                    p.alive = true;
                    p.health = p.life;
                    p.unhit = 0;
                    SendRoom(m.Room, "P_RESPAWN", random.Next(Seed.values.currentMap.spawnPoints).ToString(), p.Session);
                }
                else if (p.alive && ++p.unhit >= RegenSeconds && p.health < p.life)
                {
                    int amount = Math.Min(p.life / 10, p.life - p.health);
                    p.health += amount;
                    SendRoom(m.Room, "P_REGEN", p.health + " " + amount, p.Session);
                }
            }
        }

        // P_SHOOT and P_SPECIAL back to the whole room, the shooter's id before the values sent.
        void Echo(Session s, string action, string[] a)
        {
            if (MatchOf(s) != null)
                SendRoom(s.Room, action, Framed(s.Id, string.Join(" ", ValuesOf(Arg(a, 0)))), s);
        }

        // B_HIT {bullet shooter hit special x 0 z}, from the shooter or the one hit, counted once per bullet and player hit.
        void Hit(Session s, string[] a, string r)
        {
            Match m = MatchOf(s);
            string[] v = ValuesOf(Arg(a, 0));
            if (m == null || m.Phase != Phase.Playing || v.Length < 7)
                return;
            long shooterId, hitId;
            long.TryParse(v[1], out shooterId);
            long.TryParse(v[2], out hitId);
            Player shooter = m.Of(shooterId), hit = m.Of(hitId);
            if (shooter == null || hit == null || shooter == hit || !hit.alive || (s.Id != shooterId && s.Id != hitId) || !m.Hits.Add(v[1] + " " + v[0] + " " + v[2]))
                return;
            int damage = v[3] == "1" ? shooter.special_damage : shooter.damage;
            hit.health -= damage;
            hit.unhit = 0;
            SendRoom(m.Room, "B_HIT", Framed(string.Join(" ", v), hit.health, damage, v[3]), shooter.Session);
            if (hit.health <= 0)
                Die(m, hit, shooterId);
        }

        // P_DIE with the dead player as the user and "dead killer" framed (killer 0: none).
        void Die(Match m, Player p, long killer)
        {
            p.alive = false;
            p.deaths++;
            p.respawn = RespawnSeconds;
            if (m.Of(killer) != null)
                m.Of(killer).kills++;
            SendRoom(m.Room, "P_DIE", Framed(p.id, killer), p.Session);
        }

        // G_FINISHED to each player still in the room with its GameResultVO, applied to its account as PanelGameResults applies it.
        // The stand-in's own rule for the extra keys: one for each kill (chaves_kills) and one for a match without a death (chaves_deaths).
        void Finish(Match m)
        {
            Matches.Remove(m);
            List<Player> order = m.Players.OrderByDescending(p => p.kills).ThenBy(p => p.deaths).ToList();
            var results = order.Select((p, i) => new
            {
                p.id, p.name, p.character, p.skin, p.kills, p.deaths, lugar = i,
                rank = p.Account.rank, level = p.Account.nivel, levelAnimal = p.Account.animals[p.character].level
            }).ToList();
            for (int i = 0; i < order.Count; i++)
            {
                Account acc = order[i].Account;
                int xp = ByPlace(XpByPlace, i), trofeus = Math.Max(ByPlace(TrophiesByPlace, i), -acc.trofeus);
                int chaves = Math.Max(0, Math.Min(ByPlace(KeysByPlace, i), acc.values.max_keys - acc.keys_collected));
                int chaves_win = i == 0 ? Math.Max(0, Math.Min(1, acc.values.max_keys_win - acc.keys_win_collected)) : 0;
                int chaves_kills = order[i].kills, chaves_deaths = order[i].deaths == 0 ? 1 : 0;
                int levelUp = acc.xp + xp >= LevelUpMax(acc.nivel) ? 1 : 0, rankUp = acc.trofeus + trofeus >= TrophiesMax(acc.rank) ? 1 : 0;

                acc.xp += xp - levelUp * LevelUpMax(acc.nivel);
                acc.nivel += levelUp;
                acc.trofeus += trofeus;
                acc.rank += rankUp;
                acc.chaves_bau += chaves + levelUp + rankUp + chaves_kills + chaves_deaths;
                acc.chaves_bau_win += chaves_win;
                acc.keys_collected += chaves;
                acc.keys_win_collected += chaves_win;
                acc.kills += order[i].kills;
                acc.wins += i == 0 ? 1 : 0;
                acc.time_played += MatchSeconds;
                acc.animals[order[i].character].times_played++;

                if (order[i].Session.Room == m.Room)
                    Send(order[i].Session, "G_FINISHED", Json(new { xp, trofeus, chaves, chaves_win, levelUp, rankUp, chaves_kills, chaves_deaths, results }));
            }
        }

        static int ByPlace(int[] values, int place) => values[Math.Min(place, values.Length - 1)];

        // As Manager.GetLevelUpMax and GetTrofeusMax.
        int LevelUpMax(int nivel) => Seed.values.xp_max + (nivel * (nivel - 1) / 3) * Seed.values.xp_max_inc;

        int TrophiesMax(int rank)
        {
            if (rank <= 0)
                return 0;
            int max = Seed.values.trofeus_max, counter = 1, inc = 1;
            for (int i = 1; i < rank; i++)
            {
                if (inc < 2 && ++counter >= 15)
                {
                    inc++;
                    counter = 0;
                }
                max += Seed.values.trofeus_max_inc * inc;
            }
            return max;
        }

        // Leaving a lobby (LEAVE_BATTLE_LOBBY, another room, a disconnect) is told to the others; leaving a match drops the player from it.
        void LeftMatch(Session s, string room)
        {
            Match m = Matches.Find(x => x.Room == room);
            Player p = m?.Players.Find(x => x.Session == s);
            if (p == null)
                return;
            m.Players.Remove(p);
            if (m.Players.Count == 0)
                Matches.Remove(m);
            else if (m.Phase == Phase.Lobby)
            {
                SendRoom(room, "USER_LEAVE_ROOM", room, s);
                if (m.Players.Count <= 1)
                    m.Wait = LobbySeconds;
            }
        }
    }
}
