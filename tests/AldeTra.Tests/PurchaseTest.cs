// Issue 5's jobs through the Menu scene as the start builds it, with the server stand-in
// in-process: real-money gems through the engine's store (its price on the button, unpaid, then
// completed by the test's own call), the free chest after a rewarded video, and the AppCoins path
// when Core.aptoide is set.
using System.Linq;
using Appcoins.Purchasing;
using AldeTra;
using GameServer;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTest
{
    static UIManager UI => UIManager.manager;

    static BtnItemShop Confirm => UI.Panel_ConfirmPurchase.GetComponentInChildren<BtnItemShop>(true);

    // Opens the shop and the confirm panel of a shop item, then confirms it.
    static BtnItemShop Buy(string nome)
    {
        UI.Panel_Tabs.GetComponent<PanelTabs>().Click(0);
        BtnItemShop btn = UI.Panel_Shop.GetComponentsInChildren<BtnItemShop>(true).First(b => b.nome == nome);
        btn.Click();
        Confirm.Click();
        return btn;
    }

    [Fact]
    public void CompletedStorePurchaseShowsItsPriceAndGrantsTheGems()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Loja");
            StandardPurchasingModule.CompleteNextPurchase = true;
            BtnItemShop btn = Buy("gems2");   // 170 gems
            Assert.Equal(new[] { "0.99 USD", "0.99 USD" }, new[] { btn.txt_custo.text, Confirm.txt_custo.text });
            Assert.True(game.Until(() => UI.Panel_Loot.activeSelf));
            Panel_Loot loot = UI.Panel_Loot.GetComponent<Panel_Loot>();
            Assert.Equal(new[] { "x170", "GEMS" }, new[] { loot.txt_qtd.text, loot.txt_name.text });
            Assert.Equal(new[] { 270, 500 }, new[] { p.gems, p.credits });
            Server.Account acc = game.Account("Loja");
            Assert.Equal(new[] { 270, 500 }, new[] { acc.gems, acc.credits });
        }
    }

    [Fact]
    public void UnpaidStorePurchaseChangesNothingAndSaysSo()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Recusa");
            Buy("gems1");
            Assert.False(game.Until(() => UI.Panel_Loot.activeSelf, 1));
            Assert.Equal("<color=#ff0000>Error on Purchase", MenuTest.Note());
            Assert.False(UI.comprar);
            Assert.Equal(100, p.gems);
            Assert.Equal(100, game.Account("Recusa").gems);
        }
    }

    [Fact]
    public void SkippedVideoGivesNothingWatchedOneGivesTheChestAndLocksIt()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Anuncio");
            long reset = game.Account("Anuncio").hora_reset_bauVideo;
            Advertisement.SkipNext = true;
            UI.bau_video.Click();
            Confirm.Click();
            Assert.False(game.Until(() => UI.Panel_Loot.activeSelf, 1));
            Assert.False(UI.comprar);
            Server.Account acc = game.Account("Anuncio");
            Assert.Equal(new[] { 500L, reset }, new[] { (long)acc.credits, acc.hora_reset_bauVideo });

            Confirm.Click();   // the panel is still open: the next video is watched
            Assert.True(game.Until(() => UI.Panel_Loot.GetComponent<Panel_Loot>().chest_wait));
            Assert.Equal(550, game.Account("Anuncio").credits);
            // API_UPDATE_DAILIES brings the next period, which locks the button.
            Assert.True(game.Until(() => p.hora_reset_bauVideo > reset && UI.bau_video.collected));
            Assert.Equal(game.Account("Anuncio").hora_reset_bauVideo, p.hora_reset_bauVideo);
            Assert.True(UI.hora_bau > 0);
            UI.bau_video.Click();
            Assert.Equal("<color=#ff0000>Need to wait before collecting again", MenuTest.Note());
        }
    }

    [Fact]
    public void AppCoinsPurchaseWhenAptoideIsSet()
    {
        using (Game game = new Game())
        {
            GenericPlayer p = game.Register("Aptoide");
            Core.Instance.aptoide = true;
            Buy("gems3");   // 360 gems
            Assert.False(game.Until(() => UI.Panel_Loot.activeSelf, 1));
            Assert.Equal(new[] { 100, 100 }, new[] { p.gems, game.Account("Aptoide").gems });

            Purchaser.CompleteNextPurchase = true;
            Confirm.Click();
            Assert.True(game.Until(() => UI.Panel_Loot.activeSelf));
            Assert.Equal("x360", UI.Panel_Loot.GetComponent<Panel_Loot>().txt_qtd.text);
            Assert.Equal(460, p.gems);
            Assert.Equal(460, game.Account("Aptoide").gems);
        }
    }
}
