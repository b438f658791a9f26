// The rules the jobs rest on that need no screen: Manager's progression formulas on a logged-in
// player, GenericPlayer's choices, CoreSettings, AnimalStats and GameResultVO, and InvokeLater.
using System;
using System.Collections.Generic;
using System.Threading;
using AldeTra;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test registers a player in a fresh Game, so Manager.manager has a logged-in player whose
/// values the formulas read.
/// </summary>
public class ManagerTest
{
    [Fact]
    public void ProgressionFormulasFollowTheServerValues()
    {
        using (Game game = new Game())
        {
            GenericPlayer player = game.Register("Formulas");
            // The server values are replaced with fixed numbers so every expected result below can
            // be worked out by hand.
            player.values = new Values
            {
                levelUpCost = 100, levelUpCost_inc = 50, upgrade_BaseCost = 20, upgrade_inc = 5,
                req_tokens = 10, req_tokens_inc = 4, boost_upgrade = 0.05f, boost_levelUp = 0.1f,
                xp_max = 100, xp_max_inc = 30, trofeus_max = 100, trofeus_max_inc = 10
            };
            Manager m = Manager.manager;

            // With these values, level 4 is expected to cost 100 + 6 × 50 = 400.
            Assert.Equal(100 + 6 * 50, m.GetCustoLevelUp(4));
            Assert.Equal(20 + 3 * 5, m.GetCustoupgrade(3));
            Assert.Equal(10 + 1 * 4, m.GetTokensReq(3));
            // A base stat of 1000, with arguments 3 and 2, is expected to give 1300.
            Assert.Equal(1000 + 100 + 200, m.GetStatAnimal(3, 1000, 2));
            Assert.Equal(100 + 4 * 30, m.GetLevelUpMax(4));

            // The step is 10 for the first ranks and doubles to 20 from the fifteenth rank on.
            Assert.Equal(0, m.GetTrofeusMax(0));
            // Rank 14 is expected to need 100 + 13 × 10 = 230 trophies, and rank 15 adds a step of
            // 20 to reach 250.
            Assert.Equal(100 + 13 * 10, m.GetTrofeusMax(14));
            Assert.Equal(100 + 13 * 10 + 20, m.GetTrofeusMax(15));
        }
    }

    [Fact]
    public void MostPlayedAnimalAndRankIconCap()
    {
        using (Game game = new Game())
        {
            GenericPlayer player = game.Register("Icons");
            Manager m = Manager.manager;
            // The entries differ only in their sixth argument. With it at zero, no animal counts
            // as played and the placeholder text is returned.
            List<AnimalProgress> none = new List<AnimalProgress> { new AnimalProgress(1, 0, 0, 0, 0, 0, null, 0) };
            // All three entries use animal id 1. Whichever of the two tied counts of 5 wins, the
            // expected name is animal 1's.
            List<AnimalProgress> played = new List<AnimalProgress>
            {
                new AnimalProgress(1, 0, 0, 0, 0, 2, null, 0),
                new AnimalProgress(1, 0, 0, 0, 0, 5, null, 0),
                new AnimalProgress(1, 0, 0, 0, 0, 5, null, 0)
            };
            Assert.Equal("---", m.GetMostPlayedAnimal(none));
            Assert.Equal(player.animalStats[1].name, m.GetMostPlayedAnimal(played));

            Sprite[] icons = UIManager.manager.playerSettings.rank_icons;
            // Ranks 3 and 4 fall on the first and second icons. Rank 500 is past the table and is
            // capped at the last icon.
            Assert.Same(icons[0], m.GetIconRank(3));
            Assert.Same(icons[1], m.GetIconRank(4));
            Assert.Same(icons[icons.Length - 1], m.GetIconRank(500));
        }
    }
}

public class ModelsTest
{
    /// <summary>
    /// Builds a player straight from login JSON, with no game or server running.
    /// </summary>
    static GenericPlayer Player(string json)
    {
        return new GenericPlayer(JsonUtil.FromJson<LoginResponseVO>(json));
    }

    [Fact]
    public void NextRankRewardIsTheFirstNotReachedOrNotCollected()
    {
        string rewards = "\"rewardsRank\":[{\"id\":0,\"trofeus\":10},{\"id\":1,\"trofeus\":20},{\"id\":2,\"trofeus\":30}]";
        // With 25 trophies and reward 0 collected, reward 1 (needs 20) has been reached but not
        // collected, so it comes next.
        Assert.Equal(1, Player("{\"trofeus\":25," + rewards + ",\"collectedRewardRank\":[0]}").GetNextRewardRank().id);
        // With rewards 0 and 1 collected, reward 2 comes next even though its 30 trophies are not
        // yet reached.
        Assert.Equal(2, Player("{\"trofeus\":25," + rewards + ",\"collectedRewardRank\":[0,1]}").GetNextRewardRank().id);
        // When every reward is collected, there is no next reward.
        Assert.Null(Player("{\"trofeus\":30," + rewards + ",\"collectedRewardRank\":[0,1,2]}").GetNextRewardRank());
    }

    [Fact]
    public void ItemTipoFallsBackToGold()
    {
        GenericPlayer p = Player("{}");
        Assert.Equal(Item.Dinheiro, p.GetItemTipo("Dinheiro"));
        // A name that matches no Item value gives Gold.
        Assert.Equal(Item.Gold, p.GetItemTipo("gems"));
    }

    [Fact]
    public void SettingsPickServerAndFolderByDebugAndDebugLocal()
    {
        // Debug, DebugLocal and IsSecure are absent from the JSON, so their defaults pick the
        // local server over plain http.
        CoreSettings s = JsonUtility.FromJson<CoreSettings>("{\"Sockets\":{\"ServerIp_Prod\":\"prod\",\"ServerIp_Dev\":\"dev\",\"ServerIp_Local\":\"local\",\"Port_Prod\":1,\"Port_Dev\":2,\"Port_Local\":3}}");
        Assert.Equal("local:3", s.ServerIP + ":" + s.ServerPort);
        Assert.Equal("http://local/jsons/", s.JsonsFolder);
        s.DebugLocal = false;
        Assert.Equal("dev:2", s.ServerIP + ":" + s.ServerPort);
        // Once Debug is false, the production server is chosen even with DebugLocal set. IsSecure
        // switches the scheme to https and wss.
        s.Debug = false;
        s.DebugLocal = true;
        s.IsSecure = true;
        Assert.Equal("prod:1", s.ServerIP + ":" + s.ServerPort);
        Assert.Equal("https://prod/jsons/", s.JsonsFolder);
        Assert.Equal("wss://", s.ServerScheme());
    }

    [Fact]
    public void RarityAndPlaceInTheResults()
    {
        // The spelling "lendary" maps to LEGENDARY, while "legendary" falls back to COMMON.
        Assert.Equal(Raridade.LEGENDARY, new AnimalStats { rarity = "lendary" }.GetRarity());
        Assert.Equal(Raridade.COMMON, new AnimalStats { rarity = "legendary" }.GetRarity());

        GameResultVO r = JsonUtility.FromJson<GameResultVO>("{\"results\":[{\"id\":5,\"lugar\":1},{\"id\":9,\"lugar\":0}]}");
        // Player 5's place comes from the lugar of its own entry.
        Assert.Equal(1, r.GetPlayerRank(5));
    }

    [Fact]
    public void InvokeLaterRunsItsActionOnceWhenItThrowsOrOutlastsTheDelay()
    {
        // Interlocked is used because the actions run on threads other than the test's.
        int throwing = 0, slow = 0;
        Action falha = () => { Interlocked.Increment(ref throwing); throw new InvalidOperationException(); };
        Action<int> lenta = n => { Interlocked.Add(ref slow, n); Thread.Sleep(100); };
        falha.InvokeLater(10);
        lenta.InvokeLater(10, 2);
        // 400 ms covers the 10 ms delay plus the 100 ms sleep. Counts of 1 and 2 show each action
        // ran exactly once and that the argument 2 was passed through.
        Thread.Sleep(400);
        Assert.Equal(new[] { 1, 2 }, new[] { throwing, slow });
    }
}
