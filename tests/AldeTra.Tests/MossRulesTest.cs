// The rules the login and Moss jobs rest on: Moss's reading of frames, its request callbacks,
// MainController's reconnects after a server error or a disconnect, and TLS when IsSecure is set.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AldeTra;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MossRulesTest
{
    static MossBA Moss => Core.main.moss;

    /// <summary>
    /// True only for a UIManager other than the one captured before the drop, with the given name
    /// on its account panel; without the comparison the old menu would satisfy the check at once.
    /// </summary>
    static bool MenuAgain(UIManager old, string name)
    {
        return UIManager.manager != null && UIManager.manager != old && UIManager.manager.panelConta.txt_nome.text == name;
    }

    [Fact]
    public void MessagesAreReadAcrossAndWithinFrames()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Frames");
            List<string> read = new List<string>();
            // Both events write to one list, so the final assertion checks the order across
            // transforms and MOSS messages, not only each kind alone.
            Moss.transformEvent += t => read.Add(string.Join(" ", t));
            Moss.messageEvent += (action, info, user) => read.Add(action + " " + info);
            Server.Session session = MossCallsTest.Session(game, me.id);
            lock (game.server.Sync)
            {
                // Messages end at '|'; the first transform is cut after "&7 1 0 2" and only
                // completes with the next chunk.
                game.server.SendRaw(session, "&7 1 0 2");
                game.Step(5);
                // This chunk finishes the transform, holds the whole ONE message and stops inside
                // TWO's third field; the Step calls between sends give the client a chance to read
                // each chunk separately.
                game.server.SendRaw(session, " 0 90 0 0|#MOSS#<!ONE!>#<!{}!>#<!a!>#<!0!>#|#MOSS#<!TWO!>#<!{}!>#<!b");
                game.Step(5);
                game.server.SendRaw(session, "!>#<!0!>#|&8 1 0 2 0 90 0 0|");
            }
            Assert.True(game.Until(() => read.Count >= 4));
            game.Step(10);
            Assert.Equal(new[] { "7 1 0 2 0 90 0 0", "ONE a", "TWO b", "8 1 0 2 0 90 0 0" }, read);
        }
    }

    [Fact]
    public void EachCallbackGetsTheAnswerToItsOwnRequest()
    {
        using (Game game = new Game())
        {
            game.Register("Callbacks");
            object[] status = null, users = null;
            // Both requests are sent before either answer is awaited, so a mix-up of callbacks
            // would put the user list into status or the reverse.
            Moss.UpdateStatus("away", r => status = r);
            Moss.GetUsers("", 0, 0, -1, null, r => users = r);
            Assert.True(game.Until(() => status != null && users != null));
            Assert.Equal("away", status[0]);
            Assert.Equal("Callbacks", ((MossBA.MossUser)Assert.Single(users)).data.name);
        }
    }

    [Fact]
    public void WithIsSecureTheConnectionStartsWithATlsHandshake()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using (Game game = new Game())
        {
            // The settings are stored as JSON in PlayerPrefs and must be rewritten before
            // CoreSetup, which is what makes the client connect here.
            JObject settings = JObject.Parse(PlayerPrefs.GetString("Settings"));
            settings["IsSecure"] = true;
            settings["Sockets"]["Port_Local"] = ((IPEndPoint)listener.LocalEndpoint).Port;
            PlayerPrefs.SetString("Settings", settings.ToString());
            Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
            Scenes.CoreSetup();
            Assert.True(game.Until(() => accepted.IsCompleted));
            using (TcpClient client = accepted.Result)
            {
                byte[] first = new byte[2];
                // ReadExactly blocks until both bytes arrive: the TLS record's content type, 22
                // for a handshake, and the major byte of its version, 3.
                client.GetStream().ReadExactly(first);
                // A TLS handshake record, not the websocket's upgrade request in plain text.
                Assert.Equal(new byte[] { 22, 3 }, first);
            }
        }
        listener.Stop();
    }

    [Fact]
    public void AServerErrorRetriesUntilTheServerIsBackAndLogsIn()
    {
        using (Game game = new Game())
        {
            game.Register("Retry");
            UIManager menu = UIManager.manager;
            // Kept so the server can be restarted on the very port the client keeps retrying.
            int port = game.server.Port;
            int errors = 0;
            Moss.errorEvent += e => errors++;
            // Stopping the server drops the link; errors counts each errorEvent from then on.
            game.server.Stop();
            // The lost link, then two reloads that find no server.
            Assert.True(game.Until(() => errors >= 3));
            game.server.Start(port);
            // The second argument gives Until a limit of 30, room for the failed reload rounds
            // before the new menu appears.
            Assert.True(game.Until(() => MenuAgain(menu, "Retry"), 30f));
        }
    }

    [Fact]
    public void ADisconnectReconnectsAfterTwoSecondsAndLogsIn()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Dropped");
            UIManager menu = UIManager.manager;
            lock (game.server.Sync)
                game.server.Send(MossCallsTest.Session(game, me.id), "_DISCONNECT", "OK");
            // IsInvoking shows ReloadLoginAndReset is scheduled through Unity's Invoke; the clock
            // is read only after that, so the measured gap can only understate the delay.
            Assert.True(game.Until(() => Core.main.IsInvoking("ReloadLoginAndReset")));
            float at = Time.time;
            Assert.True(game.Until(() => MenuAgain(menu, "Dropped")));
            Assert.True(Time.time - at >= 2f);
        }
    }
}
