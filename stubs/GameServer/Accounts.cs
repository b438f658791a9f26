// Stand-in for the game's server: accounts, the seed they start from, and Moss's _CONNECT
// (register, normal login, facebook_login, guest) as MossBA sends it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        public readonly List<Account> Accounts = new List<Account>();
        public SeedData Seed;
        /// <summary>When the daily shop resets next (server seconds); sent as hora_reset_dailies.</summary>
        public long DailiesReset;

        void LoadSeed(string path)
        {
            Seed = JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(path));
            if (Seed.values.currentMap == null)
                Seed.values.currentMap = Seed.maps[0];
            Seed.values.mapResetTime = Now + Seed.resetSeconds.map;
            DailiesReset = Now + Seed.resetSeconds.dailies;
        }

        /// <summary>A new account from the seed; password is the MD5 hash the client registers with.</summary>
        public Account CreateAccount(string name, string email, string password, long facebook = 0)
        {
            var a = JsonConvert.DeserializeObject<Account>(JsonConvert.SerializeObject(Seed.account));
            a.id = Accounts.Count + 1;
            a.name = name;
            a.username = a.email = email ?? "";
            a.password = password ?? "";
            a.facebook = facebook;
            a.animalStats = Seed.animalStats;
            a.animalSkins = Seed.animalSkins;
            a.shopItems = Seed.shopItems;
            a.rewardsRank = Seed.rewardsRank;
            a.values = Seed.values;
            a.hora_reset_dailies = DailiesReset;
            a.hora_reset_bauVideo = Now;
            Accounts.Add(a);
            return a;
        }

        public Account FindByEmail(string email) => Accounts.Find(a => email != "" && string.Equals(a.email, email, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>As the game's SecurityUtil.CalculateMD5Hash: MD5 of the ASCII bytes, lowercase hex.</summary>
        public static string Md5(string input)
        {
            return string.Concat(MD5.HashData(Encoding.ASCII.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        void InitAccounts()
        {
            Commands["_CONNECT"] = Connect;
        }

        // _CONNECT id, room, status, username, password, the JSON of UserLoginVO or UserRegisterVO.
        void Connect(Session s, string[] a, string r)
        {
            var vo = JObject.Parse(Arg(a, 5) != "" ? a[5] : "{}");
            string method = (string)vo["method"] ?? "";
            long facebook;
            long.TryParse((string)vo["id"], out facebook);
            Account acc;
            switch (method)
            {
                case "register":
                case "facebook_register":
                    string name = (string)vo["name"] ?? "", email = (string)vo["email"] ?? "";
                    int code = name == "" ? 49 : name.Length < 2 || name.Length > 14 ? 1 : FindByEmail(email) != null ? 2 : 0;
                    Send(s, "API_REGIST", Json(new { code, data = "" }), r);
                    if (code != 0)
                        return;
                    acc = CreateAccount(name, email, (string)vo["password"], method == "facebook_register" ? facebook : 0);
                    break;
                case "facebook_login":
                    acc = Accounts.Find(x => facebook != 0 && x.facebook == facebook);
                    if (acc == null)
                    {
                        Send(s, "API_REGIST", Json(new { code = 3, data = "" }), r);
                        return;
                    }
                    break;
                case "guest":
                    acc = CreateAccount("Guest" + (Accounts.Count + 1), "", "");
                    break;
                default:
                    acc = FindByEmail(Arg(a, 3));
                    if (acc == null || Md5((s.Token ?? "") + acc.password) != Arg(a, 4))
                    {
                        Send(s, "_CONNECT", "AUTH_ERROR", r);
                        return;
                    }
                    break;
            }
            Login(s, acc, Arg(a, 1), Arg(a, 2), r);
        }

        // The account's other session (if any) is logged out; then _CONNECT OK and API_LOGIN with the account.
        void Login(Session s, Account acc, string room, string status, string r)
        {
            foreach (var o in Sessions.Where(o => o != s && o.Account == acc).ToList())
                Logout(o);
            Logout(s);
            s.Account = acc;
            s.Status = status;
            s.Available = true;
            SetRoom(s, room != "" ? room : "main");
            acc.hora_reset_dailies = DailiesReset;
            acc.hora_db = Now;
            Send(s, "_CONNECT", "OK", r);
            Send(s, "API_LOGIN", Json(acc), r);
        }

        public void Logout(Session s)
        {
            if (s.Account == null)
                return;
            SetRoom(s, "");
            s.Account = null;
        }
    }
}
