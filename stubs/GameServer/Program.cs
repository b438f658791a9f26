// Stand-in for the game's server, run as its own program: listens on 127.0.0.1 at the port given
// on the command line, else settings.json's Port_Local, else 8085, until it is killed.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : SettingsPort();
            var server = new Server { Verbose = true };
            server.Start(port);
            server.WaitForShutdown();
        }

        // 001_AldeTra/Assets/StreamingAssets/settings.json, looked for from the working folder and the program's folder upwards.
        static int SettingsPort()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string file = Path.Combine(dir.FullName, "001_AldeTra", "Assets", "StreamingAssets", "settings.json");
                    if (File.Exists(file))
                        return (int?)JObject.Parse(File.ReadAllText(file))["Sockets"]?["Port_Local"] ?? 8085;
                }
            return 8085;
        }
    }
}
