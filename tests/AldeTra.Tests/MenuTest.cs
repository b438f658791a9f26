// The menu's jobs through the Menu scene as the start builds it, with the server stand-in
// in-process: the account panel and countdowns, shop and chests, animals and upgrades, skins,
// leaderboards and profiles, the trophy road, settings, tabs and the server's pushes; then the
// rules of the upgrade checks, the loot screen, LerpText and the trophy road's marker.
using System;
using System.Collections.Generic;
using System.Linq;
using AldeTra;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTest
{
    /// <summary>
    /// Read fresh on each use, because a scene load replaces the manager. The Facebook replace test
    /// waits for it to be non-null again.
    /// </summary>
    static UIManager UI => UIManager.manager;

    internal static string Note()
    {
        Transform canvas = UI.canvas;
        // Returns the text of the canvas's last child, where each test expects the most recent
        // notification to be.
        return canvas.GetChild(canvas.childCount - 1).GetComponent<NotificationUITxt>().txt.text;
    }

    // A tap on the screen after the loot screen's waits (0.5 s to open the chest, 0.2 s per item).
    static void Tap(Game game)
    {
        // 45 steps let the loot screen's waits pass. The button is then held down for one step and
        // released, so a frame sees the press.
        game.Step(45);
        Input.SetMouseButton(0, true);
        game.Step(1);
        Input.SetMouseButton(0, false);
        game.Step(1);
    }

    static Panel_Animal OpenAnimal(Game game, int id)
    {
        // Tab 2 is the animals list. Two steps let the selected animal's panel fill in before it
        // is returned.
        UI.Panel_Tabs.GetComponent<PanelTabs>().Click(2);
        UI.Panel_Animals.GetComponentsInChildren<Btn_Animal>()[id].SelecAnimal();
        game.Step(2);
        return UI.Panel_Animal.GetComponent<Panel_Animal>();
    }

    static Panel_Settings OpenSettings(Game game)
    {
        UI.AbrirSettings();
        game.Step(1);
        return UI.Panel_Settings.GetComponent<Panel_Settings>();
    }

    [Fact]
    public void AccountPanelAndCountdowns()
    {
        using (Game game = new Game())
        {
            game.Register("Conta");
            // 70 steps let the account panel fill in and the shop and map countdowns start
            // running.
            game.Step(70);
            PanelConta c = UI.panelConta;
            // Credits, gems, level, xp and health currency come from the seed account.
            Assert.Equal(new[] { "500", "100", "1", "0/100", "30" }, new[] { c.txt_credits.text, c.txt_gems.text, c.txt_nivel.text, c.txt_xp.text, c.txt_currency_vida.text });
            Assert.Equal("<sprite=9>0/100", UI.Panel_Brawl.GetComponentInChildren<BtnRankMenu>().txt_trofeus.text);
            Assert.StartsWith("23H 59M", UI.txt_hora_shop_dailies.text);
            Assert.StartsWith("0H 59M", UI.txt_hora_mapa.text);
            Assert.Equal("<color=#ffffff>FREE", UI.bau_video.txt_custo.text);
            Assert.Equal("FOREST\n4 PLAYERS", UI.txt_mapa.text);
            Assert.Equal("10 LEFT", UI.txt_keys_collected.text);
        }
    }

    [Fact]
    public void DailyBoughtWithGemsIsRevealedAndCreditedOnBothSides()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Diaria");
            UI.Panel_Tabs.GetComponent<PanelTabs>().Click(0);
            // Buying this daily costs 10 of the 100 gems and adds 20 to the 30 attack tokens,
            // giving the 90 and 50 checked below.
            BtnItemShop daily = Array.Find(UI.dailies_shop, d => d.nome == "daily3");   // 20 attack tokens for 10 gems
            BtnItemShop confirm = UI.Panel_ConfirmPurchase.GetComponentInChildren<BtnItemShop>(true);
            daily.Click();
            Assert.True(UI.Panel_ConfirmPurchase.activeSelf);
            confirm.Click();
            // The gems are taken on this side as soon as the purchase is confirmed, before any
            // server answer.
            Assert.Equal(90, p.gems);
            Assert.True(game.Until(() => UI.Panel_Loot.activeSelf));
            Assert.Equal("x20", UI.Panel_Loot.GetComponent<Panel_Loot>().txt_qtd.text);
            Assert.Equal(50, p.currency_attack);
            Assert.Equal("<sprite=11>COLLECTED", daily.txt_custo.text);
            Server.Account acc = game.Account("Diaria");
            // The server account agrees, and marks daily slot 3 as collected.
            Assert.Equal(new[] { 90, 50, 1 }, new[] { acc.gems, acc.currency_attack, acc.itemDailies[3].collected });

            daily.Click();
            Assert.Equal("<color=#ff0000>Already Collected", Note());
            // gold2 costs 120 gems, more than the 90 left, so confirming is refused and the
            // server's gems stay at 90.
            UI.Panel_Shop.GetComponentsInChildren<BtnItemShop>(true).First(b => b.nome == "gold2").Click();   // 120 gems
            confirm.Click();
            Assert.Equal("<color=#ff0000>Insufficient funds.", Note());
            game.Step(10);
            Assert.Equal(90, game.Account("Diaria").gems);

            // A button for an item the server no longer lists keeps what it showed.
            BtnItemShop gold = UI.Panel_Shop.GetComponentsInChildren<BtnItemShop>(true).First(b => b.nome == "gold2");
            string custo = gold.txt_custo.text, qtd = gold.txt_qtd.text;
            // The name is changed to one the server doesn't list. SetItem then leaves both texts
            // as they were.
            gold.nome = "gold9";
            gold.SetItem();
            Assert.Equal(new[] { custo, qtd }, new[] { gold.txt_custo.text, gold.txt_qtd.text });
        }
    }

    [Fact]
    public void KeyChestOpensThroughItsItemsToTheSummary()
    {
        using (Game game = new Game())
        {
            // The key chest starts full, at 10 of 10.
            game.server.Seed.account.chaves_bau = 10;
            GenericPlayer p = game.Register("Chaves");
            // The first key chest that isn't the win chest.
            BtnBauChaves keys = UI.Panel_Brawl.GetComponentsInChildren<BtnBauChaves>().First(b => !b.win);
            Assert.Equal("<sprite=12>10/10", keys.txt_chaves.text);
            keys.Click();
            Assert.Equal(0, p.chaves_bau);
            Panel_Loot loot = UI.Panel_Loot.GetComponent<Panel_Loot>();
            Assert.True(game.Until(() => loot.chest_wait));
            // Four taps step through the three items and then on to the summary.
            for (int i = 0; i < 4; i++)
                Tap(game);
            Assert.True(loot.resumo.activeSelf);
            Assert.Equal(3, loot.contentResumo.GetComponentsInChildren<LootResult>().Length);
            Server.Account acc = game.Account("Chaves");
            Assert.Equal(new[] { 0, acc.credits, acc.currency_vida, acc.currency_attack, acc.currency_special },
                new[] { acc.chaves_bau, p.credits, p.currency_vida, p.currency_attack, p.currency_special });
            // Each animal is reduced to tokens * 10 + level, so both values are compared in one
            // sequence per side.
            Assert.Equal(acc.animals.Select(a => a.tokens * 10 + a.level), p.animals.Select(a => a.tokens * 10 + a.level));
            loot.Fechar();
            Assert.True(UI.Panel_Brawl.activeSelf);
        }
    }

    [Fact]
    public void AnimalsListShowsLevelsTokensAndLocks()
    {
        using (Game game = new Game())
        {
            game.Register("Lista");
            UI.Panel_Tabs.GetComponent<PanelTabs>().Click(2);
            Btn_Animal[] rows = UI.Panel_Animals.GetComponentsInChildren<Btn_Animal>();
            // Maya is level 2 with 10 of 20 tokens. The second row shows UPGRADE, and the third is
            // locked.
            Assert.Equal(5, rows.Length);
            Assert.Equal(new[] { "MAYA", "2", "10/20" }, new[] { rows[0].txt_nome.text, rows[0].txt_lvl.text, rows[0].txt_xp.text });
            Assert.Equal("UPGRADE", rows[1].txt_xp.text);
            Assert.Equal("LOCKED", rows[2].txt_nome.text);
            Assert.True(rows[2].img_locked.gameObject.activeSelf);
            Assert.Equal("1", UI.notification_animals.text);
            rows[2].SelecAnimal();
            // A locked row only raises a notification and opens no panel.
            Assert.Equal("<color=#ff0000>You need to unlock this animal first.", Note());
            rows[0].SelecAnimal();
            Assert.True(UI.Panel_Animal.activeSelf);
            Assert.Equal("MAYA", UI.Panel_Animal.GetComponent<Panel_Animal>().txt_nome.text);
        }
    }

    [Fact]
    public void HealthUpgradeNeedsTwoPressesAndOneRequest()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Melhoria");
            Panel_Animal a = OpenAnimal(game, 0);   // Maya: level 2, health 1000 (1100 at level 2)
            // The first press only previews the gain, showing +50 on the 1100 and swapping the
            // button sprite. Thirty steps later the server has still seen no upgrade.
            a.Upgrade(0);
            Assert.Equal("1100 <color=#00ff00>+50", a.txt_vida.text);
            Assert.Same(a.btns[2], a.btns_upgrade[0].sprite);
            game.Step(30);
            Assert.Equal(0, game.Account("Melhoria").animals[0].upgrade_vida);
            // The second press sends the request. Health currency drops from 30 to 20, and the
            // health text then animates from 1100 to 1150.
            a.Upgrade(0);
            Assert.True(game.Until(() => p.animals[0].upgrade_vida == 1));
            Assert.Equal(new[] { "LV. 2", "20", "1100" }, new[] { a.txt_lvl_vida.text, UI.panelConta.txt_currency_vida.text, a.txt_vida.text });
            Assert.True(game.Until(() => a.txt_vida.text == "1150"));
            Server.Account acc = game.Account("Melhoria");
            Assert.Equal(new[] { 1, 20 }, new[] { acc.animals[0].upgrade_vida, acc.currency_vida });
            Assert.Equal("<color=#00ff00>Upgrade Successful!", Note());

            a.Info();
            // Info opens the description panel, and it closes by itself within the wait given.
            Assert.Equal("Abrir", a.panel_desc.GetComponent<Animator>().state);
            Assert.True(game.Until(() => a.panel_desc.GetComponent<Animator>().state == "Fechar", 7));
        }
    }

    [Fact]
    public void SkinBoughtThenSelected()
    {
        using (Game game = new Game())
        {
            game.Register("Pele");
            Panel_Animal a = OpenAnimal(game, 0);
            a.Showskins();
            SkinBtn[] skins = a.skin_content.GetComponentsInChildren<SkinBtn>();
            Assert.Equal(new[] { true, false, false }, skins.Select(s => s.comprada));
            // This skin costs 800 coins against the 500 the player has, so it is refused.
            skins[2].Click();   // 800 coins
            Assert.Equal("<color=#ff0000>Insufficient funds.", Note());
            skins[1].Click();   // 50 gems
            // Both taps fall before the answer arrives, yet only one purchase is made: the gems go
            // from 100 to 50, and skin 1 is owned once.
            skins[1].Click();   // a second tap before the answer selects it: one purchase
            Assert.True(game.Until(() => Note() == "<color=#00ff00>Skin purchased!"));
            Assert.Equal(50, Core.main.player.gems);
            Assert.Single(Core.main.player.animals[0].skins, 1);
            skins = a.skin_content.GetComponentsInChildren<SkinBtn>();
            Assert.True(skins[1].comprada);
            skins[1].Click();
            Assert.True(game.Until(() => a.panel_stats.activeSelf));
            // Selecting the bought skin swaps the shown model for Maya's skin 1.
            Assert.Equal("Maya_1(Clone)", a.content_animal.transform.GetChild(0).name);
            Server.Account acc = game.Account("Pele");
            Assert.Equal(new[] { 50, 1 }, new[] { acc.gems, acc.animals[0].selec_skin });
            Assert.Contains(1, acc.animals[0].skins);
        }
    }

    [Fact]
    public void LeaderboardRowOpensAProfileAndBackReturns()
    {
        using (Game game = new Game())
        {
            // Ana starts with 20 trophies and the rival with 50, so the rival is first and Ana is
            // second.
            game.server.Seed.account.trofeus = 20;
            lock (game.server.Sync)
            {
                Server.Account rival = game.server.CreateAccount("Rival", "rival@rival", "");
                rival.trofeus = 50;
                rival.nivel = 3;
            }
            game.Register("Ranking");
            Panel_Leaderboards boards = UI.Panel_Leaderboards.GetComponent<Panel_Leaderboards>();
            UI.AbrirLeaderBoards();
            Assert.True(game.Until(() => boards.content.transform.childCount == 2));
            JogadorRank[] rows = boards.content.GetComponentsInChildren<JogadorRank>();
            Assert.Equal(new[] { "1", "Rival", "<sprite=9>50" }, new[] { rows[0].txt_posicao.text, rows[0].txt_nome.text, rows[0].txt_valor.text });
            Assert.Equal("2", boards.self_player.txt_posicao.text);
            // Switching to the level board lists the rival's level, 3, in the value column.
            boards.Nivel();
            Assert.True(game.Until(() => boards.tipo == "nivel"));
            rows = boards.content.GetComponentsInChildren<JogadorRank>();
            Assert.Equal("3", rows[0].txt_valor.text);

            rows[0].Click();
            Panel_Profile profile = UI.Panel_Profile.GetComponent<Panel_Profile>();
            Assert.True(game.Until(() => UI.Panel_Profile.activeSelf));
            Assert.Equal("Rival", profile.txt_nome.text);
            // The change-icon button is hidden on another player's profile and shown on the
            // player's own.
            Assert.False(profile.btn_changeIcon.activeSelf);
            UI.FecharProfile();
            Assert.True(UI.Panel_Leaderboards.activeSelf);
        }
    }

    [Fact]
    public void OwnProfileIconChangesUnlessLocked()
    {
        using (Game game = new Game())
        {
            game.server.Seed.account.trofeus = 100;
            game.Register("Icone");
            UI.GetSelfProfile();
            Panel_Profile profile = UI.Panel_Profile.GetComponent<Panel_Profile>();
            Assert.True(game.Until(() => UI.Panel_Profile.activeSelf));
            Assert.True(profile.btn_changeIcon.activeSelf);
            profile.MudarIconProfile();
            Btn_PlayerIcon[] icons = profile.content_icons.GetComponentsInChildren<Btn_PlayerIcon>();
            // With 100 trophies, icons 1, 2 and 4 stay locked.
            Assert.Equal(new[] { 1, 2, 4 }, icons.Where(i => i.bloqueado).Select(i => i.id).OrderBy(i => i));
            icons.First(i => i.id == 2).Click();   // level 5
            // A refused icon sends no request, so the loading overlay stays hidden.
            Assert.Equal("<color=#ff0000>You need to be level 5", Note());
            Assert.False(Core.Instance.loading.activeSelf);
            // Icon 3 is free at 100 trophies. Once picked, it shows on the account panel and is
            // saved on the server.
            icons.First(i => i.id == 3).Click();   // 100 trophies
            Assert.True(game.Until(() => profile.profile.activeSelf));
            Assert.Same(UI.profileIconList.list[3].icon, UI.panelConta.img_icon.sprite);
            Assert.Equal(3, game.Account("Icone").id_logo);
        }
    }

    [Fact]
    public void RankRewardIsCollectedOnce()
    {
        using (Game game = new Game())
        {
            game.server.Seed.account.trofeus = 40;
            GenericPlayer p = game.Register("Estrada");
            BtnNextRewardRank next = UI.Panel_Brawl.GetComponentInChildren<BtnNextRewardRank>();
            // At 40 trophies, the next road reward can be collected: 200 coins.
            Assert.Equal(new[] { "COLLECT", "<sprite=0>200" }, new[] { next.txt_collect.text, next.txt_qtd.text });
            UI.AbrirRankProgress();
            PanelRankRewards road = PanelRankRewards.panelRankRewards;
            Assert.Equal(new[] { "1", "2", "3" }, road.content.GetComponentsInChildren<LevelRank>().Select(l => l.txt_rank.text));
            road.btns_reward[2].Click();
            // The third reward needs 60 trophies, more than the 40 the player has.
            Assert.Equal("<color=#ff0000>You need 60 trophies", Note());

            road.btns_reward[0].Click();
            Assert.True(game.Until(() => UI.Panel_Loot.activeSelf));
            // Collecting the first reward turns 500 credits into 700.
            Assert.Equal(700, p.credits);
            Assert.True(road.btns_reward[0].img_collected.gameObject.activeSelf);
            road.btns_reward[0].Click();
            // A second click on a collected reward starts no purchase. The tap then closes the
            // loot screen and returns to the road.
            Assert.False(UI.comprar);
            Tap(game);
            Assert.True(UI.Panel_RankProgress.activeSelf);
            Server.Account acc = game.Account("Estrada");
            Assert.Equal(700, acc.credits);
            // The server holds 700 credits and records reward 0 as collected.
            Assert.Equal(new[] { 0 }, acc.collectedRewardRank);
        }
    }

    [Fact]
    public void SoundChoiceSurvivesANewSettingsPanel()
    {
        using (Game game = new Game())
        {
            game.Register("Som");
            Panel_Settings settings = OpenSettings(game);
            Assert.Equal(new[] { "ON", "v 1.0" }, new[] { settings.txt_sound.text, settings.txt_version.text });
            settings.ToggleSound();
            Assert.Equal(0f, AudioListener.volume);

            // Reloading Menu builds a new settings panel. It still shows OFF, so the sound choice
            // isn't kept only on the old panel.
            SceneManager.LoadScene("Menu");
            game.Step(2);
            Panel_Settings again = OpenSettings(game);
            Assert.NotSame(settings, again);
            Assert.Equal("OFF", again.txt_sound.text);
        }
    }

    [Fact]
    public void FacebookLinksAFreeId()
    {
        using (Game game = new Game())
        {
            game.Register("Livre");
            Panel_Settings settings = OpenSettings(game);
            // The next Facebook sign-in returns id 555. No account holds that id, so it is linked
            // straight to this one.
            FB.SignInNextLogin("555", "token");
            settings.ToggleFacebook();
            Assert.True(game.Until(() => settings.facebook));
            Assert.Equal(new[] { "CONNECTED", "<color=#00ff00>Connected to Facebook" }, new[] { settings.txt_facebook.text, Note() });
            Assert.Equal(555, game.Account("Livre").facebook);
        }
    }

    [Fact]
    public void FacebookIdOfAnotherAccountIsKeptHere()
    {
        using (Game game = new Game())
        {
            // Another account already holds id 777, so the panel asks whether to keep this account
            // or switch.
            lock (game.server.Sync)
                game.server.CreateAccount("Outra", "outra@outra", "", 777);
            game.Register("Minha");
            Panel_Settings settings = OpenSettings(game);
            FB.SignInNextLogin("777", "token");
            settings.ToggleFacebook();
            Assert.True(game.Until(() => settings.panel_facebookOther.activeSelf));
            Assert.Equal("Outra", settings.txt_other.text);
            Assert.False(settings.facebook);
            settings.Keep();
            Assert.True(game.Until(() => settings.facebook));
            Assert.Equal("<color=#00ff00>Account Replaced", Note());
            // Keep moves the id 777 to this account and clears it from the other.
            Assert.Equal(new long[] { 777, 0 }, new[] { game.Account("Minha").facebook, game.Account("Outra").facebook });
        }
    }

    [Fact]
    public void FacebookReplaceSwitchesToTheOtherAccount()
    {
        using (Game game = new Game())
        {
            // Replace logs in as the other account, which rebuilds the menu. That is why the wait
            // first checks that UI is non-null again, and this account's id stays 0.
            lock (game.server.Sync)
                game.server.CreateAccount("Outra", "Outra@Outra", Server.Md5("a"), 777);
            game.Register("Minha");
            Panel_Settings settings = OpenSettings(game);
            FB.SignInNextLogin("777", "token");
            settings.ToggleFacebook();
            Assert.True(game.Until(() => settings.panel_facebookOther.activeSelf));
            settings.Replace();
            Assert.True(game.Until(() => UI != null && UI.panelConta.txt_nome.text == "Outra", 30));
            Assert.Equal(0, game.Account("Minha").facebook);
        }
    }

    [Fact]
    public void TabsOpenTheirScreens()
    {
        using (Game game = new Game())
        {
            game.Register("Abas");
            PanelTabs tabs = UI.Panel_Tabs.GetComponent<PanelTabs>();
            // The selected tab plays Selec and settles at 200 wide, while the others play Close
            // and settle at 150.
            tabs.Click(0);
            Assert.True(UI.Panel_Shop.activeSelf);
            Assert.Equal(new[] { "Selec", "Close" }, new[] { tabs.btns[0].animator.state, tabs.btns[1].animator.state });
            game.Step(60);
            Assert.Equal(200f, tabs.btns[0].image.rectTransform.sizeDelta.x, 0.01f);
            Assert.Equal(150f, tabs.btns[1].image.rectTransform.sizeDelta.x, 0.01f);
            // The same tab clicked again keeps its width.
            tabs.Click(0);
            game.Step(60);
            Assert.Equal(200f, tabs.btns[0].image.rectTransform.sizeDelta.x, 0.01f);
            tabs.Click(2);
            Assert.True(UI.Panel_Animals.activeSelf && !UI.Panel_Shop.activeSelf);
            tabs.Click(1);
            Assert.True(UI.Panel_Brawl.activeSelf && !UI.Panel_Animals.activeSelf);
        }
    }

    [Fact]
    public void ServerPushesTheNextMapAndNewDailies()
    {
        using (Game game = new Game())
        {
            // Starting with 3 keys collected leaves 7 of 10.
            game.server.Seed.account.keys_collected = 3;
            GenericPlayer p = game.Register("Mapa");
            Assert.Equal("7 LEFT", UI.txt_keys_collected.text);
            BtnItemShop daily = Array.Find(UI.dailies_shop, d => d.nome == "daily3");
            daily.Click();
            UI.Panel_ConfirmPurchase.GetComponentInChildren<BtnItemShop>().Click();
            Assert.True(game.Until(() => daily.collected));
            long reset = p.hora_reset_dailies;

            lock (game.server.Sync)
                game.server.TimeOffset += 86400;
            Assert.True(game.Until(() => UI.txt_mapa.text == "DESERT\n4 PLAYERS" && p.hora_reset_dailies > reset, 60));
            Assert.Equal("10 LEFT", UI.txt_keys_collected.text);
            // The new reset time is one day later, give or take the up to 60 seconds that passed
            // while waiting.
            Assert.InRange(p.hora_reset_dailies, reset + 86400, reset + 86460);
            // The daily is no longer collected, and its price is back at 10 gems.
            Assert.False(daily.collected);
            Assert.Equal("<sprite=1>10", daily.txt_custo.text);
        }
    }

    [Fact]
    public void UpgradeChecksFundsBeforeLevelAndTokensBeforeCoins()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Ordem");
            // Benedict is level 1 with 25 of 20 tokens.
            Panel_Animal a = OpenAnimal(game, 1);   // Benedict: level 1 (no upgrade yet), 25 of 20 tokens
            p.currency_vida = 0;
            // With no health currency, funds are reported first. With 30, the level requirement is
            // reported next.
            Assert.Equal(Panel_Animal.CurrencyTeste.Currency, a.TestarCurrencyUpgrade(0, true));
            Assert.Equal("<color=#ff0000>Insufficient Funds.", Note());
            p.currency_vida = 30;
            Assert.Equal(Panel_Animal.CurrencyTeste.Nivel, a.TestarCurrencyUpgrade(0, true));
            Assert.Equal("<color=#ff0000>Upgrade Requires Animal Level 2.", Note());

            p.credits = 0;
            p.animals[1].tokens = 0;
            // With neither tokens nor coins, tokens are reported as XP before coins. With 25
            // tokens back, the coins are what is missing.
            Assert.Equal(Panel_Animal.CurrencyTeste.XP, a.TestarCurrencyUpgrade(3, true));
            Assert.Equal("<color=#ff0000>Insufficient XP.", Note());
            p.animals[1].tokens = 25;
            Assert.Equal(Panel_Animal.CurrencyTeste.Currency, a.TestarCurrencyUpgrade(3));
            p.credits = 500;
            a.Upgrade(3);
            a.Upgrade(3);
            Assert.True(game.Until(() => p.animals[1].level == 2));
            Assert.Equal(new[] { "2", "5/20" }, new[] { a.txt_nivel.text, a.txt_xp.text });
            Server.Account acc = game.Account("Ordem");
            // Levelling up uses 20 of the 25 tokens and 100 of the 500 coins, leaving 5 and 400.
            Assert.Equal(new[] { 2, 5, 400 }, new[] { acc.animals[1].level, acc.animals[1].tokens, acc.credits });
        }
    }

    [Fact]
    public void OneItemLootSkipsTheChestAndClosesOnTap()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Um");
            // A chest with one item skips the count and the chest animation. It shows the newly
            // unlocked animal, now at level 1 with 5 tokens.
            UI.AbrirLoot(new Bau(0, new List<ItemLoot> { new ItemLoot(5, Item.Tokens, 3) }));   // Luna, not owned yet
            Panel_Loot loot = UI.Panel_Loot.GetComponent<Panel_Loot>();
            Assert.False(loot.obj_count.activeSelf || loot.anim_chest.transform.parent.gameObject.activeSelf);
            Assert.True(loot.new_animal.activeSelf);
            Assert.Equal(new[] { "LUNA", "EPIC", "1" }, new[] { loot.txt_name.text, loot.txt_type.text, loot.txt_level_animal.text });
            Assert.Equal(new[] { 1, 5 }, new[] { p.animals[3].level, p.animals[3].tokens });
            // One tap closes the loot screen without a summary.
            Tap(game);
            Assert.False(UI.Panel_Loot.activeSelf || loot.resumo.activeSelf);
        }
    }

    [Fact]
    public void LerpTextCrossingALevelRaisesItOnce()
    {
        using (Game game = new Game())
        {
            game.Register("Conta2");
            LerpText l = Scenes.Create<LerpText>();
            l.txt_nivel.text = "1";
            // The bar goes from 80 to 130 against a maximum of 100, so it crosses one level. The
            // 30 left over shows against the next level's 150, which gives a fill of 30 / 150 =
            // 0.2.
            l.SetLerp(80, 130, 100, 0, 150, true, 0);
            game.Step(90);
            Assert.Equal("30/150", l.txt_valor.text);
            Assert.Equal("2", l.txt_nivel.text);
            Assert.Equal(0.2f, l.img_barra.fillAmount, 0.001f);
            Assert.Equal("Upgrade Anim", l.anim_levelUp.state);
        }
    }

    [Fact]
    public void RankRoadClampsItsMarkerToTheTrack()
    {
        using (Game game = new Game())
        {
            game.server.Seed.account.trofeus = 500;
            game.Register("Longe");
            UI.AbrirRankProgress();
            PanelRankRewards road = PanelRankRewards.panelRankRewards;
            // At 500 trophies, the marker is clamped to the end of the track: x 600 and a full
            // bar. The text still shows 500, and the content is scrolled 200 to the left.
            Assert.Equal(200, road.max_trofeus);   // the last reward's 150 and 50 more
            Assert.Equal(new[] { 600f, 1f }, new[] { road.trofeus_atuais.rectTransform.anchoredPosition.x, road.img_barra_fill.fillAmount });
            Assert.Equal("<sprite=9>500", road.trofeus_atuais.text);
            Assert.Equal(-200f, road.content.GetComponent<RectTransform>().anchoredPosition.x);
        }
    }
}
