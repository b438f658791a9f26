// Stand-in for the game's server: a websocket server on 127.0.0.1 speaking Moss's text protocol
// (002_AldeTra/src/Moss.cs) and answering each command from its own in-memory state.
// This file: listening, the connection loop, framing, sending, heartbeat, transforms and the
// dispatch of every command through Commands (other files register theirs there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>One client connection: the Moss user it is (id, room, status, availability) once logged in.</summary>
        public class Session
        {
            public WebSocket Socket;
            public string Token;
            public string Room = "", Status = "";
            public bool Available = true;
            public Account Account;
            internal string Rest = "";
            public long Id => Account != null ? Account.id : 0;
        }

        /// <summary>A command handler: the sender, the arguments (split on "&amp;!"), the request number to echo.</summary>
        public delegate void Handler(Session s, string[] args, string request);

        /// <summary>Every command by name. Moss's own are filled in InitMoss, login in Accounts.cs; the game's files add theirs in their Init.</summary>
        public readonly Dictionary<string, Handler> Commands = new Dictionary<string, Handler>();
        /// <summary>Held while a message is handled and while Tick runs; take it to read or change the state from outside.</summary>
        public readonly object Sync = new object();
        public readonly List<Session> Sessions = new List<Session>();
        /// <summary>Raised every second (under Sync), for timers such as resets, lobbies and matches.</summary>
        public event Action Tick;
        /// <summary>Raised (under Sync) when a logged-in session leaves a room: another room, _DISCONNECT, a closed socket.</summary>
        public event Action<Session, string> RoomLeft;
        /// <summary>Seconds added to the server clock, so a test can move time on.</summary>
        public long TimeOffset;
        public bool Verbose;
        public int Port { get; private set; }

        public long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TimeOffset;
        public long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + TimeOffset * 1000;

        // Commands answered before login; any other one from a session not logged in is ignored.
        static readonly HashSet<string> Open = new HashSet<string> { "_TOKEN", "_VALIDATE_VERSION", "_CONNECT", "_SERVER_TIME", "_LOG", "_DISCONNECT" };
        static readonly Regex Frame = new Regex(@"^#MOSS#<!(.*?)!>#<!(.*)!>#<!([^!]*)!>#$", RegexOptions.Singleline);
        WebApplication app;
        Timer ticker;
        CancellationTokenSource stopping;

        public Server(string seedPath = null)
        {
            LoadSeed(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            InitMoss();
            InitAccounts();
            InitMenu();
            InitPurchases();
            InitMatch();
        }

        // The game's commands: each later file implements one of these and registers its Commands.
        partial void InitMenu();
        partial void InitPurchases();
        partial void InitMatch();

        /// <summary>Listens on 127.0.0.1 at port (0 = a free one) and returns the port.</summary>
        public int Start(int port = 0)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.UseWebSockets();
            app.Run(Accept);
            stopping = new CancellationTokenSource();
            app.StartAsync().GetAwaiter().GetResult();
            Port = new Uri(app.Urls.First()).Port;
            ticker = new Timer(_ => { lock (Sync) { try { Tick?.Invoke(); } catch (Exception e) { Log("tick: " + e); } } }, null, 1000, 1000);
            Log("listening on ws://127.0.0.1:" + Port);
            return Port;
        }

        /// <summary>Blocks until the process is asked to end (Ctrl+C, SIGTERM), then stops.</summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdown();
            Stop();
        }

        public void Stop()
        {
            ticker?.Dispose();
            stopping?.Cancel();
            if (app == null)
                return;
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
            app = null;
        }

        async Task Accept(HttpContext ctx)
        {
            if (!ctx.WebSockets.IsWebSocketRequest)
            {
                ctx.Response.StatusCode = 400;
                return;
            }
            var s = new Session { Socket = await ctx.WebSockets.AcceptWebSocketAsync() };
            lock (Sync) Sessions.Add(s);
            var buffer = new byte[16384];
            var bytes = new MemoryStream();
            try
            {
                while (true)
                {
                    var r = await s.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), stopping.Token);
                    if (r.MessageType == WebSocketMessageType.Close)
                        break;
                    bytes.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage)
                        continue;
                    string text = Encoding.UTF8.GetString(bytes.ToArray());
                    bytes.SetLength(0);
                    lock (Sync) Received(s, text);
                }
                await s.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException) { }
            finally
            {
                lock (Sync)
                {
                    Logout(s);
                    Sessions.Remove(s);
                }
            }
        }

        // Messages end with '|'; a piece after the last one waits for the rest of it.
        void Received(Session s, string text)
        {
            string[] parts = (s.Rest + text).Split('|');
            s.Rest = parts[parts.Length - 1];
            for (int i = 0; i < parts.Length - 1; i++)
                Handle(s, parts[i]);
        }

        void Handle(Session s, string msg)
        {
            if (msg == "")
                return;
            if (msg == "@")
            {
                SendRaw(s, "@|");
                return;
            }
            if (msg[0] == '&')
            {
                // A transform goes to the others in the sender's room, with the sender's id in front.
                if (s.Account != null)
                    foreach (var o in Users(s.Room).Where(o => o != s))
                        SendRaw(o, "&" + s.Id + " " + msg.Substring(1) + "|");
                return;
            }
            var m = Frame.Match(msg);
            if (!m.Success)
            {
                Log("unreadable message: " + msg);
                return;
            }
            string command = m.Groups[1].Value, request = m.Groups[3].Value;
            Log("<- " + s.Id + " " + command + " " + (command == "_CONNECT" ? "" : m.Groups[2].Value));
            Handler handler;
            if (!Commands.TryGetValue(command, out handler))
                Log("unknown command " + command);
            else if (s.Account == null && !Open.Contains(command))
                Log(command + " before login: ignored");
            else
            {
                try { handler(s, m.Groups[2].Value.Split(new[] { "&!" }, StringSplitOptions.None), request); }
                catch (Exception e) { Log(command + " failed: " + e); }
            }
        }

        /// <summary>
        /// Sends `#MOSS#&lt;!action!&gt;#&lt;!user!&gt;#&lt;!info!&gt;#&lt;!request!&gt;#|` to a session; user (the
        /// message's Moss user) defaults to the receiver. The client drops a message whose info is empty.
        /// </summary>
        public void Send(Session to, string action, string info, string request = "0", Session user = null)
        {
            SendRaw(to, "#MOSS#<!" + action + "!>#<!" + UserJson(user ?? to) + "!>#<!" + info + "!>#<!" + (string.IsNullOrEmpty(request) ? "0" : request) + "!>#|");
        }

        /// <summary>Sends to every logged-in session in the room but one.</summary>
        public void SendRoom(string room, string action, string info, Session user, Session except = null)
        {
            foreach (var o in Users(room).Where(o => o != except))
                Send(o, action, info, "0", user);
        }

        public void SendRaw(Session to, string text)
        {
            Log("-> " + to.Id + " " + text);
            try
            {
                lock (to) to.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception e) { Log("send to " + to.Id + " failed: " + e.Message); }
        }

        /// <summary>The logged-in sessions in a room ("" = all), by id.</summary>
        public List<Session> Users(string room)
        {
            return Sessions.Where(o => o.Account != null && (room == "" || o.Room == room)).OrderBy(o => o.Id).ToList();
        }

        public void SetRoom(Session s, string room)
        {
            string old = s.Room;
            s.Room = room;
            if (old != room && old != "" && s.Account != null)
                RoomLeft?.Invoke(s, old);
        }

        public string Json(object o) => JsonConvert.SerializeObject(o);

        /// <summary>Reads a body as MossBA writes it, string values unquoted: {"nome":daily1,"tipo":Daily}.</summary>
        public static Dictionary<string, string> Body(string info)
        {
            var d = new Dictionary<string, string>();
            foreach (string pair in info.Trim().TrimStart('{').TrimEnd('}').Split(','))
            {
                int i = pair.IndexOf(':');
                if (i > 0)
                    d[pair.Substring(0, i).Trim().Trim('"')] = pair.Substring(i + 1).Trim().Trim('"');
            }
            return d;
        }

        /// <summary>Reads MossBA's space-separated values, written "{a b c}" in quotes.</summary>
        public static string[] ValuesOf(string info) => info.Trim().Trim('"').Trim('{', '}').Split(' ');

        /// <summary>Frames values so that MossBA's msg.Substring(3, msg.Length - 5) yields "a b c".</summary>
        public static string Framed(params object[] values) => "\"{ " + string.Join(" ", values) + "}\"";

        public void Log(string message)
        {
            if (Verbose)
                Console.WriteLine("[GameServer] " + message);
        }
    }
}
