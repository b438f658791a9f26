// The rules the match rests on, through the Game scene's own objects with offline characters:
// Ataque.Player's branches, Projectil's range, boomerang and arc, MultipleAttack's spread, the
// aim, AutoAttack, energy and the special, CameraFollow's limits and LobbyManager's countdown.
using System.Collections.Generic;
using System.Linq;
using AldeTra;
using UnityEngine;
using Xunit;

/// <summary>Test-only: remembers every copy of the object it is on (the engine has no lookup the game uses).</summary>
public class Visto : MonoBehaviour
{
    /// <summary>
    /// Static and shared across tests, so each test clears it after making its template and before
    /// counting copies.
    /// </summary>
    public static readonly List<GameObject> todos = new List<GameObject>();

    /// <summary>
    /// Awake also runs for the template when it is built, which is why the list is cleared right
    /// after the template is registered.
    /// </summary>
    void Awake()
    {
        todos.Add(gameObject);
    }
}

public class MatchRulesTest
{
    PlayerController ana;
    OpponentController rui;

    // The Game scene with Ana (id 0, the local player offline) at the centre and Rui (id 2) 5 to her right, both Maya.
    GameController Arena(Game game)
    {
        game.Boot();
        Scenes.Animal("Maya", 0);
        GameController gc = Scenes.Game();
        gc.gameActive = true;
        // Ana is the scene's own player controller. Rui is a new opponent instance, entered in
        // gc.enemies under his id 2 so the targeting code can find him.
        ana = Entrar(gc.playerController, 0, Vector3.zero);
        rui = Entrar(Object.Instantiate(gc.prefab_oponente, Vector3.zero, Quaternion.identity).GetComponent<OpponentController>(), 2, new Vector3(5, 0, 0));
        gc.enemies[2] = rui.transform;
        // Two frames let the new objects start before the test pokes at them.
        game.Step(2);
        return gc;
    }

    /// <summary>
    /// Puts a character offline with the given id and position, starts it with the stats the tests
    /// rely on (1000 health and hits of 190), and activates it.
    /// </summary>
    static T Entrar<T>(T c, long id, Vector3 pos) where T : CharacterBase
    {
        c.online = false;
        c.id_offline = id;
        c.transform.position = pos;
        c.Init(new BAGameStartUser(id, "Maya", 0, 0, 0, 1000, 190, 3, 7, 1100, 20, 8, 25, 35, 1), false);
        c.gameObject.SetActive(true);
        return c;
    }

    /// <summary>
    /// A live bullet from the Match/Bullet prefab, owned by dono with his user id, flying offline
    /// along yaw.
    /// </summary>
    static Projectil Bala(CharacterBase dono, Vector3 pos, float yaw = 0)
    {
        Projectil p = Object.Instantiate(Resources.Load<GameObject>("Match/Bullet"), pos, Quaternion.Euler(0, yaw, 0)).GetComponent<Projectil>();
        p.player = dono;
        p.playerID = dono.user.id;
        p.online = false;
        p.liveAmmunition = true;
        return p;
    }

    static GameObject Explosao()
    {
        GameObject e = new GameObject("Explosion", typeof(Visto), typeof(ColliderDano));
        e.AddComponent<Collider>().size = new Vector3(3, 1, 3);
        EngineHost.RegisterPrefab("Test/Explosion", e);
        Visto.todos.Clear();
        return e;
    }

    [Fact]
    public void AtaquePlayerHitsOnlyLivingOthersAndPierceKeepsGoing()
    {
        using (Game game = new Game())
        {
            Arena(game);
            Collider alvo = rui.GetComponent<Collider>();
            // Bullets start at z 30, away from both characters, so each hit comes from the Player
            // call the test makes.
            Vector3 longe = new Vector3(0, 1, 30);

            // Three hits that must do nothing: Rui's own bullet, a hit while he is dead, and a hit
            // while he respawns. The first two bullets survive it, and his health stays 1000.
            Projectil propria = Bala(rui, longe);
            propria.Player(alvo);
            rui.alive = false;
            Projectil morto = Bala(ana, longe);
            morto.Player(alvo);
            rui.alive = true;
            rui.respawning = true;
            Bala(ana, longe).Player(alvo);
            rui.respawning = false;
            game.Step(1);
            Assert.True(propria != null && morto != null);
            Assert.Equal(1000, rui.currentHealth);

            // Offline, the owner's damage is applied at once and charges his special; the bullet goes.
            Projectil bala = Bala(ana, longe);
            bala.Player(alvo);
            game.Step(1);
            Assert.True(bala == null);
            // 1000 - 190 = 810, and the hit gives Ana 20 special charge.
            Assert.Equal(810, rui.currentHealth);
            Assert.Equal(20, ana.attackEnergy);

            Projectil pierce = Bala(ana, longe);
            pierce.pierce = true;
            pierce.Player(alvo);
            game.Step(1);
            // A piercing bullet survives its hit and still deals damage: 810 - 190 = 620.
            Assert.True(pierce != null);
            Assert.Equal(620, rui.currentHealth);

            // An exploding bullet does no damage itself: it leaves its explosion where it was.
            Projectil explode = Bala(ana, longe);
            explode.explode = true;
            explode.explosion_prefab = Explosao();
            explode.Player(alvo);
            game.Step(1);
            Assert.True(explode == null);
            Assert.Equal(620, rui.currentHealth);
            // Exactly one explosion copy exists, and it carries Ana as owner with live ammunition.
            ColliderDano dano = Visto.todos.Single().GetComponent<ColliderDano>();
            Assert.True(dano.liveAmmunition && dano.player == ana);

            // Rui's bullet on the local player.
            Bala(rui, longe).Player(ana.GetComponent<Collider>());
            // Rui's hit takes Ana to 810, and lastHitBy records his id 2.
            Assert.Equal(new[] { 810, 2 }, new[] { ana.currentHealth, (int)ana.lastHitBy });

            // A hit that takes the last of the health is a death.
            rui.currentHealth = 190;
            Bala(ana, longe).Player(alvo);
            Assert.False(rui.alive);
        }
    }

    [Fact]
    public void ProjectilFadesPastItsRangeReturnsAsABoomerangAndArcsIntoAnExplosion()
    {
        using (Game game = new Game())
        {
            Arena(game);
            Projectil bala = Bala(ana, new Vector3(0, 1, 0));
            // Fired from z 0, the bullet starts fading between z 8 and 9, just past a range of 8.
            // Its collider is off while it fades, and it is gone within a second.
            Assert.True(game.Until(() => bala.GetComponent<Animator>().state == "FadeOut"));
            Assert.InRange(bala.transform.position.z, 8, 9);
            Assert.False(bala.GetComponent<Collider>().enabled);
            Assert.True(game.Until(() => bala == null, 1));

            Projectil boomerang = Bala(ana, new Vector3(0, 1, 0));
            boomerang.boomerang = true;
            Assert.True(game.Until(() => boomerang.GetComponent<Animator>().state == "FadeOut"));
            // The boomerang turns back and fades within 2 units of Ana instead of far down range.
            Assert.True(Vector3.Distance(boomerang.transform.position, ana.transform.position) < 2);

            // The arc flies over Rui and explodes at its end, where the explosion hurts him.
            rui.transform.position = new Vector3(0, 0, 6);
            Projectil arco = Bala(ana, new Vector3(0, 1, 0));
            arco.tipo = TipoAtaque.Arco;
            arco.end_pos = new Vector3(0, 0, 6);
            arco.time = 0.5f;
            arco.explosion_prefab = Explosao();
            Assert.True(game.Until(() => arco == null, 2));
            Assert.Equal(new Vector3(0, 0, 6), Visto.todos.Single().transform.position);
            Assert.True(game.Until(() => rui.currentHealth == 810, 1));
        }
    }

    [Fact]
    public void MultipleAttackSpreadsItsProjectilesAroundItsFacing()
    {
        using (Game game = new Game())
        {
            Arena(game);
            // The template sits at height 1 and carries Visto. Clearing right after registering
            // means only the spawned copies are counted.
            GameObject bala = Object.Instantiate(Resources.Load<GameObject>("Match/Bullet"), new Vector3(0, 1, 30), Quaternion.identity);
            bala.AddComponent<Visto>();
            EngineHost.RegisterPrefab("Test/Bullet", bala);
            Visto.todos.Clear();
            MultipleAttack m = new GameObject("Multiple").AddComponent<MultipleAttack>();
            m.transform.position = new Vector3(0, 0, 30);
            // Facing yaw 90 with qtd 3 and angle 15 spreads the copies to 90 - 15 = 75, 90 and 90
            // + 15 = 105.
            m.transform.rotation = Quaternion.Euler(0, 90, 0);
            m.prefabProjectil = bala;
            m.qtd = 3;
            m.angle = 15;
            m.player = ana;
            m.bulletID = 7;
            m.liveAmmunition = true;
            game.Step(1);

            Assert.Equal(new[] { 75.0, 90, 105 }, Visto.todos.Select(p => System.Math.Round(p.transform.rotation.eulerAngles.y)));
            // Every copy carries the owner and bulletID 7 and flies at height 1, though the
            // spawner stands at height 0.
            Assert.All(Visto.todos, p => Assert.True(p.GetComponent<Ataque>().player == ana && p.GetComponent<Ataque>().bulletID == 7 && p.transform.position.y == 1));
            // The spawner destroys itself once it has fired.
            Assert.True(m == null);
        }
    }

    [Fact]
    public void TheAimIsClampedToTheRangeAndAutoAttackTakesTheNearestLivingTarget()
    {
        using (Game game = new Game())
        {
            GameController gc = Arena(game);
            // The top-down camera shows 10 units over the screen's 1080 pixels: 2160 pixels right is 20 units.
            ana.DragRaycast(new Vector3(960 + 2160, 540, 0));
            // The 20 units to the right are cut to Ana's range of 8, and the aim line turns to yaw
            // 90, along +x.
            Assert.Equal(new Vector3(8, 0, 0), ana.last_hit_point);
            Assert.Equal(90, System.Math.Round(ana.linha.transform.rotation.eulerAngles.y));
            ana.special = true;
            // With the special armed, the aim is not cut at 8 and lands on the full 20.
            ana.DragRaycast(new Vector3(960 + 2160, 540, 0));
            Assert.Equal(new Vector3(20, 0, 0), ana.last_hit_point);
            ana.special = false;

            // One opponent is 3 away and alive. One is 1 away but dead. AutoAttack skips the dead
            // one, aims at (0, 0, -3), turns Ana to yaw 180, and spends one of her 3 energy,
            // leaving about 2 after a little refill.
            OpponentController perto = Entrar(Object.Instantiate(gc.prefab_oponente, Vector3.zero, Quaternion.identity).GetComponent<OpponentController>(), 3, new Vector3(0, 0, -3));
            OpponentController morto = Entrar(Object.Instantiate(gc.prefab_oponente, Vector3.zero, Quaternion.identity).GetComponent<OpponentController>(), 4, new Vector3(-1, 0, 0));
            gc.enemies[3] = perto.transform;
            gc.enemies[4] = morto.transform;
            morto.alive = false;
            ana.energia = 3;
            ana.AutoAttack();
            Assert.Equal(perto.transform.position, ana.last_hit_point);
            Assert.Equal(180, System.Math.Round(ana.transform.rotation.eulerAngles.y));
            Assert.InRange(ana.energia, 2, 2.1f);

            // With every opponent 20 away, out of range, and the cooldown over, AutoAttack finds
            // no target and posts a notice.
            perto.transform.position = rui.transform.position = new Vector3(20, 0, 0);
            Assert.True(game.Until(() => !ana.shoot_cooldown && !ana.attacking));
            ana.AutoAttack();
            Assert.Equal("<color=#ffff00>No target for Auto-Fire!", gc.canvas.GetComponentsInChildren<NotificationUITxt>().Last().txt.text);
        }
    }

    [Fact]
    public void EnergyRefillsToItsChargeAndTheSpecialArmsOnlyWhenFull()
    {
        using (Game game = new Game())
        {
            GameController gc = Arena(game);
            // From 0, sixty frames refill about 0.7 energy. The bar shows it as a share of the
            // 3-energy charge, about 0.7 / 3 = 0.23, and the full-bar image stays empty.
            ana.energia = 0;
            game.Step(60);
            Assert.InRange(ana.energia, 0.65f, 0.75f);
            Assert.InRange(ana.img_barra_energia.fillAmount, 0.2f, 0.25f);
            Assert.Equal(0, ana.img_barra_energiaCheio.fillAmount);
            // Under one energy, an attack only posts the no-ammo notice.
            ana.Attack();
            Assert.Equal("<color=#ffff00>No ammo!", gc.canvas.GetComponentInChildren<NotificationUITxt>().txt.text);

            // No energy refills while Ana is attacking.
            ana.attacking = true;
            game.Step(60);
            Assert.InRange(ana.energia, 0.65f, 0.75f);
            ana.attacking = false;
            // 2.99 plus ten frames of refill stops at exactly 3, and the full-bar image fills.
            ana.energia = 2.99f;
            game.Step(10);
            Assert.Equal(3, ana.energia);
            Assert.Equal(1, ana.img_barra_energiaCheio.fillAmount);

            // The special does not arm while the charge is under 100.
            ana.SpecialAttack();
            Assert.False(ana.special);
            // Six hits of 20 would make 120, but the charge stops at 100.
            for (int i = 0; i < 6; i++)
                ana.HitOther();
            Assert.Equal(100, ana.attackEnergy);
            ana.SpecialAttack();
            Assert.True(ana.special);
            Assert.Equal("Pressed", ana.btn_special.state);
            // Shooting the special spends the whole charge, disarms it and plays the "Special"
            // animation.
            ana.Shoot(ana.special);
            Assert.Equal(0, ana.attackEnergy);
            Assert.False(ana.special);
            Assert.Equal("Special", ana.anim.state);
        }
    }

    [Fact]
    public void TheCameraFollowsWithinTheMapLimits()
    {
        using (Game game = new Game())
        {
            Arena(game);
            CameraFollow cam = Camera.main.GetComponent<CameraFollow>();
            Assert.True(cam.follow);
            ana.transform.position = new Vector3(3, 0, -4);
            game.Step(1);
            // The camera sits 12 above the player at the player's x and z.
            Assert.Equal(new Vector3(3, 12, -4), cam.transform.position);
            ana.transform.position = new Vector3(30, 0, -30);
            game.Step(1);
            // At (30, -30) the camera stops at the map limits x 10 and z -10.
            Assert.Equal(new Vector3(10, 12, -10), cam.transform.position);

            cam.follow = false;
            ana.transform.position = Vector3.zero;
            // With following off, StartLerp glides back toward the player and turns following on
            // again, ending within 0.2 of (0, 12, 0).
            cam.StartLerp();
            Assert.True(game.Until(() => cam.follow));
            Assert.True(Vector3.Distance(cam.transform.position, new Vector3(0, 12, 0)) <= 0.2f);
        }
    }

    [Fact]
    public void TheLobbyCountdownShowsOnlyItsLastTenSecondsAndStopsAtZeroInAFullRoom()
    {
        using (Game game = new Game())
        {
            game.Register("Ana");
            LobbyManager lobby = UIManager.manager.lobby;
            game.Step(1);

            lobby.onJoinedBattleLobby(new[] { "4", "1" });
            // After 61 frames timeStart reads 19, and the starting text stays hidden while more
            // than ten seconds remain.
            game.Step(61);
            Assert.Equal(19, lobby.timeStart);
            Assert.False(lobby.txt_starting.gameObject.activeSelf);
            // After a new player joins, 60 frames later the text shows 9 seconds and is visible.
            lobby.onPlayerJoinRoom(new Moss<PQMossUserVO>.MossUser(99, "lobby"));
            game.Step(60);
            Assert.Equal("Game starting in 9s...", lobby.txt_starting.text);
            Assert.True(lobby.txt_starting.gameObject.activeSelf);

            lobby.LeaveBattleRoyale();
            // The room is full: the screen says the game is starting, shows 2/2 and hides the
            // cancel button.
            lobby.onJoinedBattleLobby(new[] { "2", "2" });
            Assert.Equal(new[] { "Game Starting", "2/2" }, new[] { lobby.txt_looking.text, lobby.txt_players.text });
            Assert.False(lobby.btn_cancel.activeSelf);
            // From 1 second, 200 frames run the timer out, and the text stops at 0 instead of
            // going below it.
            lobby.timeStart = 1;
            game.Step(200);
            Assert.Equal("Game starting in 0s...", lobby.txt_starting.text);
        }
    }
}
