// The battle's jobs through the game's own classes and the server stand-in: the lobby, the room
// update loading the Game scene, the match (spawns, moves, shots, hits, deaths, respawns, emotes)
// and the results. The second player is a second websocket client (Rival).
using System.Collections.Generic;
using System.Linq;
using AldeTra;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// A second player: a plain Moss client registered under its own name, which keeps what it gets
/// and sends the match's commands as MossBA writes them.
/// </summary>
public class Rival : Moss<PQMossUserVO>
{
    /// <summary>
    /// Each message Rival receives is stored as its action, its info and the sender's id, in
    /// arrival order. Last reads from this list, and the tests poll it with Exists.
    /// </summary>
    public readonly List<(string action, string info, long user)> got = new List<(string, string, long)>();
    /// <summary>
    /// Each transform Rival receives is stored as its string array. The move test reads index 1 as
    /// x in thousandths of a unit, the scale that Move sends.
    /// </summary>
    public readonly List<string[]> moves = new List<string[]>();
    /// <summary>
    /// Filled from the user on the API_LOGIN message. It stays 0 until then, and the constructor
    /// waits for it to become non-zero.
    /// </summary>
    public long id;

    /// <summary>
    /// Both handlers are attached before Connect, so no early message goes unrecorded. Login waits
    /// for a session token, and the constructor returns only after the login reply has set id. The
    /// account is registered with an email built from the name.
    /// </summary>
    public Rival(Game game, string name)
    {
        messageEvent += (action, info, user) =>
        {
            got.Add((action, info, user.id));
            if (action == "API_LOGIN")
                id = user.id;
        };
        transformEvent += moves.Add;
        Connect("127.0.0.1", game.server.Port);
        Assert.True(game.Until(() => GetSessionToken != null));
        Login(null, "main", "", name, "", "", new UserRegisterVO { method = UserRegisterVO.REGISTER, name = name, email = name + "@test", password = "x" });
        Assert.True(game.Until(() => id != 0));
    }

    public void Send(string command, string info)
    {
        // The second argument is passed as null, so only the command and its info text are sent.
        _SendMessage(command, null, info);
    }

    public void Move(int x, int z, int yaw = 90)
    {
        // Coordinates go out as whole numbers in thousandths of a unit. For example, Move(4000,
        // -2000) puts the opponent at (4, 0, -2) in the move test. The second value is always "0",
        // and yaw is in degrees.
        SendTransform(x.ToString(), "0", z.ToString(), "0", yaw.ToString(), "0", "0");
    }

    public string Last(string action)
    {
        // FindLast returns the newest match. When no message has that action, the default tuple
        // comes back and its info is null.
        return got.FindLast(m => m.action == action).info;
    }
}

public class MatchTest
{
    /// <summary>
    /// Ana (logged in through the game, with the animal given) and Rui (Maya) in one lobby of two,
    /// up to the start of the match.
    /// </summary>
    public static GameController Partida(Game game, out Rival rui, int animal = 1)
    {
        // A one-second countdown and a map needing two players let Rui's join start the match
        // without a long wait.
        game.server.CountdownSeconds = 1;
        game.server.Seed.values.currentMap.n_jogadores = 2;
        game.Register("Ana");
        LobbyManager lobby = UIManager.manager.lobby;
        // One step lets the menu finish setting up before Ana joins with the chosen animal.
        game.Step(1);
        lobby.JoinBattleRoyale(animal);
        rui = new Rival(game, "Rui");
        rui.Send("JOIN_BATTLE_LOBBY", "{\"character\":0}");
        // A larger limit is given here because the wait covers the countdown, the room update and
        // the Game scene load.
        Assert.True(game.Until(() => GameController.gameController != null && GameController.gameController.gameActive, 60));
        return GameController.gameController;
    }

    static string Frame(params object[] values)
    {
        // The values are joined by spaces inside braces and wrapped in quotes. For example,
        // Frame(1, 7, 9, 0) gives "\"{1 7 9 0}\"", the same quoted form that P_SHOOT and B_HIT are
        // checked against.
        return "\"{" + string.Join(" ", values) + "}\"";
    }

    [Fact]
    public void TheLobbyCountsASecondPlayerJoiningAndLeaving()
    {
        using (Game game = new Game())
        {
            // Both lobby timers are set to 60 seconds, so the match can't start while the join and
            // the leave are checked.
            game.server.LobbySeconds = game.server.LobbySecondsTwo = 60;
            game.Register("Ana");
            LobbyManager lobby = UIManager.manager.lobby;
            UIManager.manager.OpenAnimals(true);
            game.Step(1);

            UIManager.manager.Panel_Animals.GetComponentsInChildren<Btn_Animal>()[0].SelecAnimal();
            Assert.True(game.Until(() => lobby.txt_players.text == "1/4"));
            Rival rui = new Rival(game, "Rui");
            rui.Send("JOIN_BATTLE_LOBBY", "{\"character\":0}");
            Assert.True(game.Until(() => lobby.txt_players.text == "2/4"));
            Assert.Equal("4 2", rui.Last("JOINED_BATTLE_LOBBY"));
            // timeStart is checked against a one-second window, not an exact value, because time
            // passes while Until polls.
            Assert.InRange(lobby.timeStart, 9, 10);

            rui.Send("LEAVE_BATTLE_LOBBY", "{}");
            Assert.True(game.Until(() => lobby.txt_players.text == "1/4"));
            Assert.InRange(lobby.timeStart, 19, 20);
            // Server state is read under its Sync lock, as every server read and write in these
            // tests is.
            lock (game.server.Sync)
                Assert.Equal("Ana", game.server.Matches.Single().Players.Single().name);
        }
    }

    [Fact]
    public void GameStartingSpawnsThePlayersWhereTheMapSaysAndTheyMove()
    {
        using (Game game = new Game())
        {
            GameController gc = Partida(game, out Rival rui);
            PlayerController ana = gc.playerController;
            OpponentController oponente = gc.enemies[rui.id].GetComponent<OpponentController>();

            // Each player stands on the map spawn point picked by the index in their own user
            // record.
            Assert.Equal(gc.mapa.spawnPoints[ana.user.spawnPoint].transform.position, ana.transform.position);
            Assert.Equal(gc.mapa.spawnPoints[oponente.user.spawnPoint].transform.position, oponente.transform.position);
            Assert.Equal("Ana", ana.nameTxt.text);
            Assert.Equal("Rui", oponente.nameTxt.text);
            // Rui plays character 0, whose 1100 health matches Maya at level 2 in the menu tests.
            Assert.Equal("1100", oponente.healthTxt.text);
            Assert.True(AudioManager.audio.sound_brawl.isPlaying && AudioManager.audio.musica_combate.isPlaying);
            // The rank list holds one row per player in the match.
            Assert.Equal(2, gc.content_rank.childCount);

            // Ana walks right with the joystick, and Rui sees her go; Rui's moves bring his character.
            Vector3 start = ana.transform.position;
            // A drag 100 to the right pushes the joystick right. It is held for 30 steps and then
            // released.
            ana.left_joystick.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(100, 0) });
            game.Step(30);
            ana.left_joystick.PointerUp();
            Assert.True(ana.transform.position.x > start.x + 1);
            // Rui's x arrives in thousandths of a unit, so start.x * 1000 + 1000 means more than
            // one unit to the right of where Ana began.
            Assert.True(game.Until(() => rui.moves.Count > 0 && int.Parse(rui.moves.Last()[1]) > start.x * 1000 + 1000));
            rui.Move(4000, -2000);
            Assert.True(game.Until(() => Vector3.Distance(oponente.transform.position, new Vector3(4, 0, -2)) < 0.01f));
            // Turning on the spot reaches the new yaw.
            rui.Move(4000, -2000, 180);
            // Only the yaw changes here, so this checks that turning is applied even when the
            // position stays the same.
            Assert.True(game.Until(() => Mathf.Abs(oponente.transform.rotation.eulerAngles.y - 180) < 0.5f));
        }
    }

    [Fact]
    public void AShotIsEchoedIntoAProjectileThatHitsTheOpponent()
    {
        using (Game game = new Game())
        {
            // A two-second regeneration delay lets the heal at the end show up within the test's
            // wait.
            game.server.RegenSeconds = 2;
            GameController gc = Partida(game, out Rival rui);
            PlayerController ana = gc.playerController;
            OpponentController oponente = gc.enemies[rui.id].GetComponent<OpponentController>();
            // The attack button is pressed only once Ana has at least one unit of energy.
            Assert.True(game.Until(() => ana.energia >= 1));

            gc.canvas.GetComponentInChildren<BtnAttack>().OnPointerUp(null);
            // Rui's 1100 drops by 480 to 620. B_HIT repeats both numbers below.
            Assert.True(game.Until(() => oponente.healthTxt.text == "620"));
            Assert.Equal(20, ana.attackEnergy);
            // The shot's frame starts with Ana's id followed by 1 and 0.
            Assert.StartsWith("\"{ " + Core.main.player.id + " 1 0 ", rui.Last("P_SHOOT"));
            Assert.True(game.Until(() => rui.got.Exists(m => m.action == "B_HIT")));
            Assert.EndsWith(" 620 480 0}\"", rui.Last("B_HIT"));
            Assert.False(Core.Instance.internetBad.activeSelf);

            // Unhit for a while, Rui heals a tenth of his life.
            Assert.True(game.Until(() => oponente.healthTxt.text == "730", 60));
        }
    }

    [Fact]
    public void TheBadConnectionWarningShowsOnlyWhileAnAttackWaitsForTheServer()
    {
        using (Game game = new Game())
        {
            GameController gc = Partida(game, out Rival rui);
            PlayerController ana = gc.playerController;
            GameObject aviso = Core.Instance.internetBad;
            // With full special energy, SpecialAttack sets up the special that AttackJoystick then
            // fires.
            ana.attackEnergy = 100;
            ana.SpecialAttack();

            // While the server is held, the special's echo is late.
            lock (game.server.Sync)
            {
                ana.AttackJoystick();
                game.Step(40);
                Assert.True(aviso.activeSelf);
            }
            // Once the lock is released, the echo arrives, the warning hides and ping clears.
            Assert.True(game.Until(() => !aviso.activeSelf && !ana.ping));

            // The next shot's echo is late by less than half a second: no warning.
            Assert.True(game.Until(() => !ana.shoot_cooldown && !ana.attacking && ana.energia >= 1));
            lock (game.server.Sync)
            {
                ana.AttackJoystick();
                // Twenty steps of delay stay below the threshold that the forty steps above
                // crossed.
                game.Step(20);
                Assert.False(aviso.activeSelf);
            }
            Assert.True(game.Until(() => !ana.ping));
        }
    }

    [Fact]
    public void ADeathCountsOnTheKillBoardAndThePlayerRespawns()
    {
        using (Game game = new Game())
        {
            // A one-second respawn delay keeps the wait for Ana's return short.
            game.server.RespawnSeconds = 1;
            GameController gc = Partida(game, out Rival rui);
            PlayerController ana = gc.playerController;
            long id = Core.main.player.id;

            // Rui's special hits Ana: its 1210 takes her 1000 below zero.
            rui.Send("B_HIT", Frame(1, rui.id, id, 1, 0, 0, 0));
            Assert.True(game.Until(() => !ana.alive));
            Assert.Equal("Rui<color=#ffffff> killed you!", ana.txt_killed.text);
            Assert.Equal("0", ana.healthTxt.text);
            BtnRankResults primeiro = gc.content_rank.GetComponentsInChildren<BtnRankResults>()[0];
            // The first rank row is the killer, with his one kill.
            Assert.True(primeiro.txt_name.text == "Rui" && primeiro.txt_kills.text == "1");
            // The leader of the kill board wears the crown.
            Assert.True(gc.enemies[rui.id].GetComponent<CharacterBase>().crown.activeSelf);

            Assert.True(game.Until(() => ana.alive, 30));
            Assert.Equal("1000", ana.healthTxt.text);
            // A respawn may land on any of the map's spawn points, so no single point is expected.
            Assert.Contains(gc.mapa.spawnPoints, s => s.transform.position == ana.transform.position);
            Assert.False(ana.ui_spawn.activeSelf);
        }
    }

    [Fact]
    public void EmotesShowOverTheirCharacters()
    {
        using (Game game = new Game())
        {
            GameController gc = Partida(game, out Rival rui);
            CharacterBase oponente = gc.enemies[rui.id].GetComponent<CharacterBase>();

            // Each emote number selects the sprite at that index of gc.emojis, both for Rui's
            // emote and for Ana's local one.
            rui.Send("EMOTE", "3");
            gc.Emote(2);
            Assert.True(game.Until(() => oponente.emoji.activeSelf && gc.playerController.emoji.activeSelf));
            Assert.Same(gc.emojis[3], oponente.emoji_img.sprite);
            Assert.Same(gc.emojis[2], gc.playerController.emoji_img.sprite);
            // Rui must receive Ana's emote with her id as sender and "2" as its info.
            Assert.True(game.Until(() => rui.got.Exists(m => m.action == "EMOTE" && m.user == Core.main.player.id && m.info == "2")));
        }
    }

    [Fact]
    public void TheEndOfTheMatchShowsAndAppliesTheResults()
    {
        using (Game game = new Game())
        {
            // A two-second match brings the results scene quickly. The captured panel is set when
            // that scene is built.
            game.server.MatchSeconds = 2;
            PanelGameResults panel = null;
            EngineHost.RegisterScene("Results", () => panel = Scenes.Results());
            GameController gc = Partida(game, out Rival rui);
            lock (game.server.Sync)
            {
                // Ana's account and local player are both set to 95 xp. After the match they read
                // level 2 with 25 xp, which fits 30 xp gained against the first level's 100: 95 +
                // 30 − 100 = 25. The 58 seconds of play time plus the 2-second match gives the 60
                // checked below.
                game.Account("Ana").xp = 95;
                game.Account("Ana").time_played = 58;
            }
            Core.main.player.xp = 95;
            // Ana's special kills Rui (told by Rui, the one hit): a kill and no death put her first.
            rui.Send("B_HIT", Frame(1, Core.main.player.id, rui.id, 1, 0, 0, 0));

            Assert.True(game.Until(() => panel != null && panel.txt_rank.text != "", 60));
            Assert.Equal("You are #1 !", panel.txt_rank.text);
            Assert.True(game.Until(() => panel.content_results.transform.childCount == 2));
            Assert.StartsWith("1\n<color=#00ff00>Ana", panel.content_results.GetComponentsInChildren<PlayerResults>()[0].txt_rankName.text);

            // Once the results show, the match's event handlers on the connection have been
            // cleared.
            Assert.True(Core.main.moss.gameStarting_Evt == null && Core.main.moss.playerShoot_Evt == null);
            panel.GoToRewards();
            GenericPlayer p = Core.main.player;
            // The local player's values after GoToRewards match the server account's values
            // checked below.
            Assert.Equal(new[] { 2, 25, 8, 6, 1, 3 }, new[] { p.nivel, p.xp, p.trofeus, p.chaves_bau, p.chaves_bau_win, p.keys_collected });
            Assert.Equal(new[] { "RANK #1", "KILLS", "NO DEATHS", "WIN", "LEVEL UP" }, panel.content_rewards.GetComponentsInChildren<BtnGameReward>().Select(r => r.txt_nome.text));
            lock (game.server.Sync)
            {
                GameServer.Server.Account a = game.Account("Ana"), r = game.Account("Rui");
                Assert.Equal(new[] { 2, 25, 8, 6, 1, 3, 1, 1, 60 }, new[] { a.nivel, a.xp, a.trofeus, a.chaves_bau, a.chaves_bau_win, a.keys_collected, a.wins, a.kills, a.time_played });
                // Rui ends with no kills and with the two seconds of the match as his play time.
                Assert.Equal(new[] { 2, 0, 2 }, new[] { r.chaves_bau, r.kills, r.time_played });
            }

            // Play again: back in the main room, the menu opens on the animal pick for a match.
            panel.PlayAgain();
            // PlayAgain returns to the main room and opens the menu on the animal pick.
            Assert.True(game.Until(() => UIManager.manager != null && UIManager.manager.Panel_Animals.activeSelf && Core.main.moss.GetMySelf.room == "main"));
            Assert.True(UIManager.manager.pickAnimal);
            Assert.False(UIManager.manager.Panel_Tabs.activeSelf);

            // Her profile shows the match's seconds added to her play time.
            UIManager.manager.GetSelfProfile();
            Panel_Profile profile = UIManager.manager.Panel_Profile.GetComponent<Panel_Profile>();
            Assert.True(game.Until(() => UIManager.manager.Panel_Profile.activeSelf));
            // The 60 seconds of play time show as 0 hours and 1 minute.
            Assert.Equal("TIME PLAYED\n<color=#FFEF90>0H 1M ", profile.txt_time_palyed.text);
        }
    }
}
