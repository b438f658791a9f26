// The offline matches through the game's own classes: the tutorial a first-time player is sent
// to (from its first text back to the login), training against bots picked from the menu, and
// the offline rules of OpponentController's bots.
using System.Linq;
using AldeTra;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class OfflineTest
{
    // A full push of the joystick towards a direction on the ground (x, z).
    static void Arrastar(JoystickBase joystick, Vector3 para)
    {
        Vector3 d = new Vector3(para.x, para.z, 0).normalized * joystick.radius;
        joystick.OnDrag(new PointerEventData(null) { position = joystick.transform.position + d });
    }

    // The left joystick pushed towards the step's target until the tutorial takes the next step.
    static void Andar(Game game, Tutorial t, GameObject alvo)
    {
        int passo = t.i;
        Arrastar(t.player.left_joystick, alvo.transform.position - t.player.transform.position);
        Assert.True(game.Until(() => t.i > passo));
        t.player.left_joystick.PointerUp();
    }

    [Fact]
    public void TheTutorialRunsFromItsFirstTextToTheLogin()
    {
        using (Game game = new Game())
        {
            Tutorial t = null;
            EngineHost.RegisterScene("tutorial", () => t = Scenes.Tutorial());
            PlayerPrefs.DeleteKey("tutorial");
            Scenes.CoreSetup();
            Assert.True(game.Until(() => t != null && Time.frameCount > 0));
            game.Step(2);
            game.login = null;
            PlayerController maya = t.player;
            Assert.Null(Core.main.player);
            Assert.Equal("Welcome to the arena!", t.txt_tutorial.text);
            Assert.False(maya.alive || maya.left_joystick.gameObject.activeSelf);
            Assert.Equal("Maya", maya.nameTxt.text);

            Assert.True(game.Until(() => t.i == 1));
            Assert.True(maya.alive && maya.left_joystick.gameObject.activeSelf && t.target1.activeSelf);
            Andar(game, t, t.target1);
            Andar(game, t, t.target2);
            Andar(game, t, t.target3);
            Assert.Equal(4, t.i);
            Assert.True(maya.right_joystick.gameObject.activeSelf && maya.btn_special.gameObject.activeSelf);

            // Aimed at the tile below and shot: the tile breaks.
            TileLife tile = t.tiles[1];
            Arrastar(maya.right_joystick, tile.transform.position - maya.transform.position);
            game.Step(2);
            maya.AttackJoystick();
            maya.right_joystick.PointerUp();
            Assert.True(game.Until(() => t.i == 5));
            Assert.False(tile.gameObject.activeSelf);
            Assert.True(t.tiles[0].gameObject.activeSelf);

            // Benedict comes; each hit charges the special by Maya's 20 until it is ready.
            Assert.True(game.Until(() => t.i == 6 && t.oppo.alive));
            Assert.Equal("Benedict", t.oppo.nameTxt.text);
            BtnAttack atirar = t.game.canvas.GetComponentInChildren<BtnAttack>();
            for (int tiros = 0; t.i == 6 && tiros < 10; tiros++)
            {
                Assert.True(game.Until(() => !maya.shoot_cooldown && !maya.attacking && maya.energia >= 1));
                atirar.OnPointerUp(null);
                game.Step(60);
            }
            Assert.Equal(100, maya.attackEnergy);
            Assert.Equal("Ready", maya.btn_special.state);

            // The next hit defeats him: his death is Maya's kill, and the tutorial ends at the login.
            Assert.True(game.Until(() => t.i == 8));
            Assert.Equal("Well done! You are ready.", t.txt_tutorial.text);
            Assert.False(t.oppo.alive);
            Assert.Equal("0", t.oppo.healthTxt.text);
            BtnRankResults primeiro = t.game.content_rank.GetComponentsInChildren<BtnRankResults>()[0];
            Assert.True(primeiro.txt_name.text == "Maya" && primeiro.txt_kills.text == "1");
            Assert.True(game.Until(() => game.login != null));
            Assert.True(game.login.login.activeSelf);
        }
    }

    [Fact]
    public void TrainingPutsThePickedAnimalAgainstBotsThatChaseShootAndRespawnHim()
    {
        using (Game game = new Game())
        {
            Training treino = null;
            EngineHost.RegisterScene("training", () => treino = Scenes.Training());
            GenericPlayer ana = game.Register("Ana");
            ana.animals[0].upgrade_attack = 2;
            UIManager.manager.OpenAnimalsTraining();
            game.Step(1);
            UIManager.manager.Panel_Animals.GetComponentsInChildren<Btn_Animal>()[0].SelecAnimal();
            Assert.True(game.Until(() => treino != null && GameController.gameController.playerController.gameObject.activeSelf));
            GameController gc = GameController.gameController;
            PlayerController jogador = gc.playerController;

            // Maya at level 2 with two attack upgrades: +10% life, +20% damage.
            BAGameStartUser u = jogador.user;
            Assert.Equal(new long[] { ana.id, 0, 1100, 228, 1210, 35, 3 }, new long[] { u.id, u.character, u.life, u.damage, u.special_damage, u.movement, u.projecteis });
            Assert.Equal("Ana", jogador.nameTxt.text);
            Assert.Equal(3, gc.enemies.Count);
            Assert.Equal(4, gc.content_rank.childCount);

            // The first bot (Maya, the quickest to come) chases to her range and fires a burst of three.
            OpponentController bot = gc.enemies.Values.First().GetComponent<OpponentController>();
            Assert.True(bot.bot && bot.target == jogador.gameObject && bot.nameTxt.text == "Maya");
            float longe = Vector3.Distance(bot.transform.position, jogador.transform.position);
            Assert.True(longe > bot.user.range + 5);
            Assert.True(game.Until(() => jogador.currentHealth < 1100));
            Assert.InRange(Vector3.Distance(bot.transform.position, jogador.transform.position), bot.user.range - 0.1f, bot.user.range + 0.1f);
            Assert.Equal(bot.user.id, jogador.lastHitBy);
            Assert.True(game.Until(() => jogador.currentHealth == 1100 - 3 * 190));

            // Shot down offline: the bot's kill, and the player back at a spawn point 5 s later.
            Assert.True(game.Until(() => !jogador.alive));
            Assert.Equal("Maya<color=#ffffff> killed you!", jogador.txt_killed.text);
            Assert.True(jogador.ui_spawn.activeSelf);
            BtnRankResults primeiro = gc.content_rank.GetComponentsInChildren<BtnRankResults>()[0];
            Assert.True(primeiro.playerID == bot.user.id && primeiro.txt_kills.text == "1");
            float morte = Time.time;
            Assert.True(game.Until(() => jogador.alive));
            Assert.InRange(Time.time - morte, 4.9f, 5.1f);
            Assert.Equal("1100", jogador.healthTxt.text);
            Assert.Contains(gc.mapa.spawnPoints, s => s.transform.position == jogador.transform.position);
            Assert.True(game.Until(() => Camera.main.GetComponent<CameraFollow>().follow));

            treino.Sair();
            Assert.True(game.Until(() => GameController.gameController == null && UIManager.manager != null && UIManager.manager.panelConta.txt_nome.text == "Ana"));
        }
    }

    // The Game scene offline without a login: Maya (id 0, the local player) at spawn 0 (0, 0, 3).
    static GameController Arena(Game game, out PlayerController maya)
    {
        game.Boot();
        Scenes.Animal("Maya", 0);
        Scenes.Animal("Benedict", 0);
        GameController gc = Scenes.Game();
        gc.gameActive = true;
        maya = gc.playerController;
        maya.online = false;
        gc.Entrar(maya, new BAGameStartUser(0, "Maya", 0, 0, 0, 1000, 190, 3, 7, 1100, 20, 8, 25, 35, 3), false);
        return gc;
    }

    // A bot (Benedict: one 480 bullet a shot, range 8) at a spawn point, after Maya.
    static OpponentController Bot(GameController gc, long id, int spawn, bool tutorial)
    {
        OpponentController bot = Object.Instantiate(gc.prefab_oponente, Vector3.zero, Quaternion.identity).GetComponent<OpponentController>();
        bot.target = gc.playerController.gameObject;
        bot.tutorial = tutorial;
        gc.Entrar(bot, new BAGameStartUser(id, "Benedict", spawn, 1, 0, 1000, 480, 3, 5, 1200, 20, 8, 25, 31, 1), true);
        gc.enemies[id] = bot.transform;
        return bot;
    }

    [Fact]
    public void ABotWaitsThreeShootDelaysBetweenShots()
    {
        using (Game game = new Game())
        {
            GameController gc = Arena(game, out PlayerController maya);
            OpponentController bot = Bot(gc, 2, 4, false);
            bot.energia = 3;

            Assert.True(game.Until(() => maya.currentHealth == 520));
            float primeiro = Time.time;
            game.Until(() => Time.time >= primeiro + 1.3f);
            Assert.Equal(520, maya.currentHealth);
            Assert.True(bot.energia >= 1);
            Assert.True(game.Until(() => maya.currentHealth == 40, 1));
            Assert.InRange(Time.time - primeiro, 1.45f, 1.55f);
        }
    }

    [Fact]
    public void OnlyABotOutsideTheTutorialRespawnsByItself()
    {
        using (Game game = new Game())
        {
            GameController gc = Arena(game, out PlayerController maya);
            OpponentController bot = Bot(gc, 2, 4, false);
            OpponentController tutorial = Bot(gc, 3, 2, true);
            game.Step(2);

            bot.OnDie_Handler(2, null);
            tutorial.OnDie_Handler(3, null);
            Assert.False(bot.alive || tutorial.alive);
            Assert.True(game.Until(() => bot.alive, 6));
            Assert.True(bot.respawning && bot.currentHealth == 1000 && bot.player_mesh.activeSelf);
            game.Step(60);
            Assert.False(tutorial.alive);
        }
    }
}
