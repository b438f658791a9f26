// Stand-in for the game's server: Moss's own calls (the commands starting with "_"), answered
// from the server's sessions and rooms as Moss.cs reads the answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        readonly Random random = new Random();

        static string Arg(string[] a, int i) => i < a.Length ? a[i] : "";

        void InitMoss()
        {
            Commands["_TOKEN"] = (s, a, r) => { s.Token = Guid.NewGuid().ToString("N"); Send(s, "_TOKEN", s.Token, r); };
            Commands["_VALIDATE_VERSION"] = (s, a, r) =>
            {
                long version;
                long.TryParse(Arg(a, 0), out version);
                Send(s, "_VALIDATE_VERSION", version < Seed.lowestVersion ? "ERROR" : "OK", r);
            };
            Commands["_SERVER_TIME"] = (s, a, r) => Send(s, "_SERVER_TIME", NowMs.ToString(), r);
            Commands["_LOG"] = (s, a, r) => { Log("client log: " + Arg(a, 0)); Send(s, "_LOG", "OK", r); };
            Commands["_DISCONNECT"] = (s, a, r) => { Logout(s); Send(s, "_DISCONNECT", "OK", r); };
            Commands["_JOIN_ROOM"] = (s, a, r) =>
            {
                if (Arg(a, 0) == "")
                {
                    Send(s, "_JOIN_ROOM", "ROOM_NOT_AVAILABLE", r);
                    return;
                }
                SetRoom(s, a[0]);
                Send(s, "_JOIN_ROOM", "OK", r);
                Send(s, "_UPDATE_ROOM", s.Room, r);
            };
            Commands["_UPDATE_STATUS"] = (s, a, r) => { s.Status = Arg(a, 0); Send(s, "_UPDATE_STATUS", s.Status, r); };
            Commands["_UPDATE_AVAILABILITY"] = (s, a, r) => { s.Available = Arg(a, 0) == "1"; Send(s, "_UPDATE_AVAILABILITY", s.Available ? "1" : "0", r); };
            Commands["_GET_USER"] = (s, a, r) =>
            {
                var u = Users(Arg(a, 1)).Find(o => o.Id.ToString() == a[0]);
                Send(s, "_GET_USER", u != null ? UserJson(u) : "{}", r);
            };
            Commands["_GET_USERS"] = GetUsers;
            Commands["_GET_USERS_COUNT"] = (s, a, r) => Send(s, "_GET_USERS_COUNT", Users(Arg(a, 0)).Count.ToString(), r);
            Commands["_RANDOM_PLAYER"] = (s, a, r) =>
            {
                var others = Users(Arg(a, 0) != "" ? a[0] : s.Room).Where(o => o != s).ToList();
                Send(s, "_RANDOM_PLAYER", others.Count == 0 ? "null" : UserJson(others[random.Next(others.Count)]), r);
            };
            Commands["_SET_DATA"] = (s, a, r) =>
            {
                if (Arg(a, 1) == "")
                    s.Account.data.Remove(a[0]);
                else
                    s.Account.data[a[0]] = a[1];
                Send(s, "_SET_DATA", "OK", r);
            };
            Commands["_INVOKE"] = (s, a, r) => Invoke(s, "_INVOKE", Users(Arg(a, 1)).Where(o => o.Id.ToString() == a[0]), Arg(a, 2), Arg(a, 3), r);
            Commands["_INVOKE_ON_ROOM"] = (s, a, r) => Invoke(s, "_INVOKE_ON_ROOM", Users(Arg(a, 0)).Where(o => o != s), Arg(a, 1), Arg(a, 2), r);
            Commands["_INVOKE_ON_ALL"] = (s, a, r) => Invoke(s, "_INVOKE_ON_ALL", Users("").Where(o => o != s), Arg(a, 0), Arg(a, 1), r);
        }

        /// <summary>_GET_USERS room, limit (0 = all), page (from 0), availability (1 available, 0 not, else any), search "key,value,key,value…" on the user's data (every pair must match).</summary>
        void GetUsers(Session s, string[] a, string r)
        {
            int limit, page, available;
            int.TryParse(Arg(a, 1), out limit);
            int.TryParse(Arg(a, 2), out page);
            if (!int.TryParse(Arg(a, 3), out available))
                available = -1;
            string[] search = Arg(a, 4).Split(',');
            IEnumerable<Session> users = Users(Arg(a, 0)).Where(o => (available != 0 && available != 1 || o.Available == (available == 1))
                && Enumerable.Range(0, search.Length / 2).All(i => DataOf(o).TryGetValue(search[2 * i], out string v) && v == search[2 * i + 1]));
            if (limit > 0)
                users = users.Skip(page * limit).Take(limit);
            string info = string.Join("&!", users.Select(UserJson));
            // An empty info would be dropped by the client; "&!" reads as an empty list.
            Send(s, "_GET_USERS", info == "" ? "&!" : info, r);
        }

        // The command reaches the targets as a message whose user is the invoker; the invoker gets OK when it reached anyone.
        void Invoke(Session s, string action, IEnumerable<Session> targets, string command, string values, string r)
        {
            int reached = 0;
            if (command != "")
                foreach (var t in targets.ToList())
                {
                    Send(t, command, values == "" ? "{}" : values, "0", s);
                    reached++;
                }
            Send(s, action, reached > 0 ? "OK" : "ERROR", r);
        }

        Dictionary<string, string> DataOf(Session s)
        {
            var d = new Dictionary<string, string> { ["name"] = s.Account != null ? s.Account.name : "" };
            if (s.Account != null)
                foreach (var kv in s.Account.data)
                    d[kv.Key] = kv.Value;
            return d;
        }

        /// <summary>The Moss user as the client's MossUser.Parse reads it; data is the PQMossUserVO (name) plus _SET_DATA's keys.</summary>
        public string UserJson(Session s)
        {
            return new JObject
            {
                ["room"] = s.Room, ["status"] = s.Status, ["data"] = JObject.FromObject(DataOf(s)),
                ["id"] = s.Id, ["online"] = true, ["available"] = s.Available
            }.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
