// Moss's calls, one test per purpose, from the game's MossBA (logged in through the login screen)
// against the server stand-in; a second player is a bare Moss client (Peer).
using System;
using System.Collections.Generic;
using System.Linq;
using AldeTra;
using GameServer;
using Xunit;

/// <summary>
/// A second player: a bare Moss client logged in as a guest, with the protected calls open.
/// </summary>
public class Peer : Moss<PQMossUserVO>
{
    /// <summary>
    /// Zero until the API_LOGIN message arrives with this client's user; the constructor waits on
    /// that change.
    /// </summary>
    public long id;

    public Peer(Game game)
    {
        // The handler is attached before Connect so the login answer cannot arrive unheard.
        messageEvent += (action, info, user) => { if (action == "API_LOGIN") id = user.id; };
        Connect("127.0.0.1", game.server.Port);
        // A session token appears once the connection is set up, and only then is the guest login
        // sent, with every text field empty.
        Assert.True(game.Until(() => GetSessionToken != null));
        Login("", "", "", "", "", "", new UserLoginVO { method = UserLoginVO.GUEST });
        Assert.True(game.Until(() => id != 0));
    }

    public void Send(long to, string command, object values) => Invoke(to.ToString(), command, values);

    public void Custom(string command) => Call(command);
}

public class MossCallsTest
{
    static MossBA Moss => Core.main.moss;

    /// <summary>
    /// Sessions is read under server.Sync; Find yields null when no session has that id.
    /// </summary>
    public static Server.Session Session(Game game, long id)
    {
        lock (game.server.Sync)
            return game.server.Sessions.Find(s => s.Id == id);
    }

    /// <summary>
    /// Takes the base Moss type so both MossBA and a Peer can ask; it waits for the answer and
    /// returns its first element as a MossUser.
    /// </summary>
    static MossBA.MossUser GetUser(Game game, Moss<PQMossUserVO> moss, long id)
    {
        MossBA.MossUser user = null;
        moss.GetUser(id.ToString(), "", r => user = (MossBA.MossUser)r[0]);
        Assert.True(game.Until(() => user != null));
        return user;
    }

    [Fact]
    public void JoinRoomMovesThePlayerToTheRoom()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Rooms");
            string joined = null;
            MossBA.MossUser updated = null;
            Moss.joinRoomEvent += r => joined = r;
            Moss.userRoomUpdateEvent += u => updated = u;
            Moss.JoinRoom("lobby");
            Assert.True(game.Until(() => updated != null));
            Assert.Equal("OK", joined);
            // The room is checked in three places: the update event, the client's own record and
            // the server's session.
            Assert.Equal(new[] { "lobby", "lobby", "lobby" }, new[] { updated.room, Moss.GetMySelf.room, Session(game, me.id).Room });
        }
    }

    [Fact]
    public void UsersOfTheRoomAreFoundCountedAndPicked()
    {
        using (Game game = new Game())
        {
            game.Register("Users");
            Peer peer = new Peer(game);
            MossBA.MossUser one = null, random = null;
            List<MossBA.MossUser> all = null;
            int count = 0;
            Moss.userEvent += u => one = u;
            Moss.usersEvent += l => all = l;
            Moss.usersCountEvent += n => count = n;
            // The four requests go out together; each answer must reach its own event or callback.
            Moss.GetUser(peer.id.ToString());
            Moss.GetUsers("main", 0, 0, -1, null);
            Moss.GetUsersCount();
            Moss.RandomPlayer("", r => random = (MossBA.MossUser)r[0]);
            Assert.True(game.Until(() => one != null && all != null && count != 0 && random != null));
            Assert.Equal("Guest2", one.data.name);
            Assert.Equal(new[] { "Users", "Guest2" }, all.Select(u => u.data.name));
            Assert.Equal(2, count);
            // With only the caller and the peer present, the random pick here is the peer.
            Assert.Equal(peer.id, random.id);

            // Every entry of the search is sent, so only the user matching both is found.
            bool set = false;
            object[] found = null;
            Moss.SetData("team", "red");
            // Only the peer's SetData is awaited; after it both players carry team red.
            peer.SetData("team", "red", r => set = true);
            Assert.True(game.Until(() => set));
            // Team red alone matches both players; the name entry leaves only the peer, so a
            // search using just one entry would fail Single.
            Moss.GetUsers("main", 0, 0, -1, new Dictionary<string, string> { ["team"] = "red", ["name"] = "Guest2" }, r => found = r);
            Assert.True(game.Until(() => found != null));
            Assert.Equal(peer.id, ((MossBA.MossUser)Assert.Single(found)).id);
        }
    }

    [Fact]
    public void StatusAndAvailabilityAreSeenByOthers()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Status");
            Peer peer = new Peer(game);
            string status = null, available = null;
            Moss.statusUpdatedEvent += s => status = s;
            Moss.availabilityUpdatedEvent += a => available = a;
            Moss.UpdateStatus("busy");
            Moss.UpdateAvailability(false);
            Assert.True(game.Until(() => status != null && available != null));
            Assert.Equal("busy", Moss.GetMySelf.status);
            // Availability false reaches the event as the string "0", while the status is also
            // stored on GetMySelf.
            Assert.Equal("0", available);

            // Read through the peer's connection, showing the change as another client sees it;
            // there available is a bool.
            MossBA.MossUser seen = GetUser(game, peer, me.id);
            Assert.Equal("busy", seen.status);
            Assert.False(seen.available);
        }
    }

    [Fact]
    public void SetDataShowsInTheUserDataUntilRemoved()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Data");
            bool set = false;
            // The name key in the data replaces the registered name in what GetUser returns.
            Moss.SetData("name", "Renamed", r => set = true);
            Assert.True(game.Until(() => set));
            Assert.Equal("Renamed", GetUser(game, Moss, me.id).data.name);
            // RemoveData is not awaited; the next GetUser is sent after it, and the registered
            // name Data is expected back.
            Moss.RemoveData("name");
            Assert.Equal("Data", GetUser(game, Moss, me.id).data.name);
        }
    }

    [Fact]
    public void ACustomCommandIsRefusedOnlyWhenItsWholeNameIsReserved()
    {
        using (Game game = new Game())
        {
            Peer peer = new Peer(game);
            List<string> got = new List<string>();
            // Commands is shared with the server loop, so handlers are added under Sync; each
            // lambda captures its own pass's command, since foreach gives a fresh variable per
            // pass.
            lock (game.server.Sync)
                foreach (string command in new[] { "log", "catalog" })
                    game.server.Commands[command] = (s, a, r) => got.Add(command);
            peer.Custom("log");
            peer.Custom("catalog");
            // The first arrival ends the wait, and ten more steps give a late "log" time to show;
            // catalog contains log yet must still be served.
            Assert.True(game.Until(() => { lock (game.server.Sync) return got.Count > 0; }));
            game.Step(10);
            lock (game.server.Sync)
                Assert.Equal(new[] { "catalog" }, got);
        }
    }

    [Fact]
    public void InvokeReachesTheOtherPlayerAsAMessage()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Invoke");
            Peer peer = new Peer(game);
            string emote = null;
            bool? reached = null;
            // The handler joins the sender's id with the message; the values are expected as their
            // JSON text.
            Moss.emote_Evt += (id, msg) => emote = id + " " + msg;
            peer.invokeEvent += ok => reached = ok;
            peer.Send(me.id, "EMOTE", new PQMossUserVO { name = "wave" });
            Assert.True(game.Until(() => emote != null && reached != null));
            Assert.Equal(peer.id + " {\"name\":\"wave\"}", emote);
            Assert.True(reached);
        }
    }

    [Fact]
    public void ServerTimeIsTheServerClockInMilliseconds()
    {
        using (Game game = new Game())
        {
            game.Register("Time");
            // The offset is in seconds: 3600 s becomes 3,600,000 ms, and the range allows up to 10
            // s for the round trip, since the local clock is read after the answer.
            game.server.TimeOffset = 3600;
            long time = 0;
            Moss.serverTimeEvent += t => time = t;
            Moss.GetServerTime();
            Assert.True(game.Until(() => time != 0));
            Assert.InRange(time - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 3590000, 3600000);
        }
    }

    [Fact]
    public void AClientBelowTheLowestVersionIsRefusedAndClosed()
    {
        using (Game game = new Game())
        {
            // With the lowest version at 3, appVersion 2 is refused and 3, exactly at the limit,
            // is let in.
            game.server.Seed.lowestVersion = 3;
            Moss<PQMossUserVO> old = new Moss<PQMossUserVO>(), current = new Moss<PQMossUserVO>();
            bool refused = false, closed = false, wrong = false;
            old.versionValidationError += () => refused = true;
            old.closeEvent += () => closed = true;
            current.versionValidationError += () => wrong = true;
            old.Connect("127.0.0.1", game.server.Port, appVersion: 2);
            current.Connect("127.0.0.1", game.server.Port, appVersion: 3);
            Assert.True(game.Until(() => refused && closed && current.GetSessionToken != null));
            Assert.False(old.ValidVersion || old.IsConnected);
            game.Step(20);
            Assert.False(wrong);
            Assert.True(current.ValidVersion && current.IsConnected);
        }
    }

    [Fact]
    public void TransformsReachTheOthersWithTheSenderId()
    {
        using (Game game = new Game())
        {
            GenericPlayer me = game.Register("Moves");
            Peer peer = new Peer(game);
            List<string> moves = new List<string>();
            peer.transformEvent += t => moves.Add(string.Join(" ", t));
            Moss.PlayerSendPosition(3, 4, 90);
            // A repeat of the previous position; only the first and third sends are expected at
            // the peer.
            Moss.PlayerSendPosition(3, 4, 90);
            Moss.PlayerSendPosition(5, 4, 90);
            Assert.True(game.Until(() => moves.Count >= 2));
            // The extra steps let a third transform arrive if one were sent, which would fail the
            // equality check.
            game.Step(30);
            // The same place twice in a row is sent once.
            Assert.Equal(new[] { me.id + " 3 0 4 0 90 0 0", me.id + " 5 0 4 0 90 0 0" }, moves);
        }
    }
}
