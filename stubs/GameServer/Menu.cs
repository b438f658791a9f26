// Stand-in for the game's server: the menu's commands (animal upgrades, leaderboards, profiles,
// icons, skins, Facebook links) answered as the menu's screens read them, and the map and daily
// shop resets pushed to the logged-in players when their time passes.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameServer
{
    public partial class Server
    {
        partial void InitMenu()
        {
            Commands["API_UPGRADE_ANIMAL"] = (s, a, r) => Send(s, "API_UPGRADE_ANIMAL", Upgrade(s.Account, ValuesOf(Arg(a, 0))) ? "1" : "0", r);
            Commands["GET_LEADERBOARDS"] = (s, a, r) =>
            {
                string tipo = Body(Arg(a, 0)).GetValueOrDefault("tipo") == "nivel" ? "nivel" : "trofeus";
                var list = Accounts.OrderByDescending(x => tipo == "nivel" ? x.nivel : x.trofeus).ThenBy(x => x.id)
                    .Select(x => new { x.id, x.id_logo, nome = x.name, x.nivel, x.rank, x.trofeus });
                Send(s, "GET_LEADERBOARDS", Json(new { tipo, leaderboard = list }), r);
            };
            Commands["GET_PROFILE"] = (s, a, r) =>
            {
                Account p = Accounts.Find(x => x.id.ToString() == Body(Arg(a, 0)).GetValueOrDefault("id"));
                if (p != null)
                    Send(s, "GET_PROFILE", Json(new { p.id, p.id_logo, p.name, p.nivel, p.xp, p.rank, p.trofeus, p.kills, p.wins, p.time_played, p.animals }), r);
            };
            Commands["CHANGE_ICON"] = (s, a, r) =>
            {
                if (int.TryParse(Body(Arg(a, 0)).GetValueOrDefault("id_logo"), out int id))
                    s.Account.id_logo = id;
                Send(s, "CHANGE_ICON", s.Account.id_logo.ToString(), r);
            };
            Commands["UPDATE_SKIN"] = (s, a, r) =>
            {
                var b = Body(Arg(a, 0));
                int.TryParse(b.GetValueOrDefault("id_skin"), out int skin);
                int.TryParse(b.GetValueOrDefault("id_animal"), out int animal);
                bool ok = animal >= 0 && animal < s.Account.animals.Count && (skin == 0 || s.Account.animals[animal].skins.Contains(skin));
                if (ok)
                    s.Account.animals[animal].selec_skin = skin;
                Send(s, "UPDATE_SKIN", ok ? "1" : "0", r);
            };
            // The id is linked when no other account holds it; else the other account's name goes back, for Keep or Replace.
            Commands["API_FACEBOOK_REGISTER"] = (s, a, r) =>
            {
                long.TryParse(Body(Arg(a, 0)).GetValueOrDefault("id"), out long id);
                Account other = Accounts.Find(x => id != 0 && x.facebook == id && x != s.Account);
                if (other == null && id != 0)
                    s.Account.facebook = id;
                Send(s, "API_FACEBOOK_OTHER", other != null ? other.name : "", r);
            };
            // Keep: the link moves from the other account to this one.
            Commands["API_FACEBOOK_OTHER"] = (s, a, r) =>
            {
                long.TryParse(Body(Arg(a, 0)).GetValueOrDefault("id"), out long id);
                foreach (Account x in Accounts.Where(x => x.facebook == id))
                    x.facebook = 0;
                s.Account.facebook = id;
                Send(s, "API_FACEBOOK_OTHER", "1", r);
            };
            Tick += Resets;
        }

        // "tipo animal": 0-2 raise health, attack or special with their tokens while the upgrade stays
        // below the animal's level - 1; 3 levels the animal up for its tokens and coins (Manager's formulas).
        bool Upgrade(Account acc, string[] v)
        {
            if (v.Length < 2 || !int.TryParse(v[0], out int tipo) || !int.TryParse(v[1], out int id) || id < 0 || id >= acc.animals.Count)
                return false;
            AnimalProgress an = acc.animals[id];
            Values x = acc.values;
            if (tipo == 3)
            {
                int req = x.req_tokens + (an.level * (an.level - 1) / 5) * x.req_tokens_inc;
                int custo = x.levelUpCost + an.level * (an.level - 1) / 2 * x.levelUpCost_inc;
                if (an.tokens < req || acc.credits < custo)
                    return false;
                an.tokens -= req;
                acc.credits -= custo;
                an.level++;
                return true;
            }
            int[] ups = { an.upgrade_vida, an.upgrade_attack, an.upgrade_special }, tokens = { acc.currency_vida, acc.currency_attack, acc.currency_special };
            if (tipo < 0 || tipo > 2)
                return false;
            int preco = x.upgrade_BaseCost + ups[tipo] * x.upgrade_inc;
            if (tokens[tipo] < preco || an.level - 1 <= ups[tipo])
                return false;
            if (tipo == 0) { acc.currency_vida -= preco; an.upgrade_vida++; }
            if (tipo == 1) { acc.currency_attack -= preco; an.upgrade_attack++; }
            if (tipo == 2) { acc.currency_special -= preco; an.upgrade_special++; }
            return true;
        }

        void SendDailies(Session s)
        {
            Send(s, "API_UPDATE_DAILIES", Json(new { s.Account.hora_reset_dailies, s.Account.hora_reset_bauVideo, s.Account.itemDailies }));
        }

        // The next map (its keys counted afresh) and new dailies when their reset times pass.
        void Resets()
        {
            Values v = Seed.values;
            if (Now >= v.mapResetTime)
            {
                v.currentMap = Seed.maps[(Seed.maps.IndexOf(v.currentMap) + 1) % Seed.maps.Count];
                v.mapResetTime = Now + Seed.resetSeconds.map;
                foreach (Account a in Accounts)
                    a.keys_collected = a.keys_win_collected = 0;
                foreach (Session s in Users(""))
                    Send(s, "API_UPDATE_MAPS", Json(new { v.mapResetTime, v.currentMap }));
            }
            if (Now >= DailiesReset)
            {
                DailiesReset = Now + Seed.resetSeconds.dailies;
                foreach (Account a in Accounts)
                {
                    a.itemDailies = JsonConvert.DeserializeObject<List<DailyItem>>(Json(Seed.account.itemDailies));
                    a.hora_reset_dailies = DailiesReset;
                }
                foreach (Session s in Users(""))
                    SendDailies(s);
            }
        }
    }
}
