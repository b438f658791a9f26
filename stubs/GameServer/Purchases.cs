// Stand-in for the game's server: API_PURCHASE_ITEM for the shop's items, the dailies, skins and
// rank rewards, charged and granted on the account as the menu reads them ("1", or "0" when it
// can't be paid or was taken). A chest sends its contents (API_PURCHASE_BAU) before the answer.
using System.Collections.Generic;

namespace GameServer
{
    public partial class Server
    {
        partial void InitPurchases()
        {
            Commands["API_PURCHASE_ITEM"] = PurchaseItem;
        }

        // {"nome":…,"tipo":Item|Daily|Skin|RewardTrofeus}; a skin's nome is its id_skin, a reward's its id.
        void PurchaseItem(Session s, string[] a, string r)
        {
            var b = Body(Arg(a, 0));
            string nome = b.GetValueOrDefault("nome") ?? "";
            Account acc = s.Account;
            LootItem item = null;
            switch (b.GetValueOrDefault("tipo"))
            {
                case "Item":
                    ShopItem shop = acc.shopItems.Find(i => i.nome == nome);
                    if (shop != null && Pay(acc, shop.tipo_custo, shop.custo, nome))
                        item = new LootItem { tipo = shop.tipo, qtd = shop.qtd, id_token = shop.id_token };
                    break;
                case "Daily":
                    // The free video chest comes back each hora_reset_bauVideo period; the others once per daily shop.
                    DailyItem d = acc.itemDailies.Find(i => i.item.nome == nome);
                    if (d != null && (nome == "daily0" ? Now >= acc.hora_reset_bauVideo : d.collected == 0) && Pay(acc, d.item.tipo_custo, d.item.custo, nome))
                    {
                        d.collected = 1;
                        item = new LootItem { tipo = d.item.tipo, qtd = d.item.qtd, id_token = d.item.id_token };
                    }
                    break;
                case "Skin":
                    AnimalSkins skin = acc.animalSkins.Find(k => k.id_skin.ToString() == nome);
                    if (skin != null && !acc.animals[skin.id_animal].skins.Contains(skin.id_skin) && Pay(acc, skin.tipo_custo, skin.custo, nome))
                    {
                        acc.animals[skin.id_animal].skins.Add(skin.id_skin);
                        Send(s, "API_PURCHASE_ITEM", "1", r);
                        return;
                    }
                    break;
                case "RewardTrofeus":
                    RankReward reward = acc.rewardsRank.Find(k => k.id.ToString() == nome);
                    if (reward != null && acc.trofeus >= reward.trofeus && !acc.collectedRewardRank.Contains(reward.id))
                    {
                        acc.collectedRewardRank.Add(reward.id);
                        item = reward.item;
                    }
                    break;
            }
            if (item == null)
            {
                Send(s, "API_PURCHASE_ITEM", "0", r);
                return;
            }
            List<LootItem> items = new List<LootItem> { item };
            if (item.tipo == "Bau")
            {
                items = Bau(acc, item.qtd);
                Send(s, "API_PURCHASE_BAU", Json(new { item.qtd, items }), r);
            }
            foreach (LootItem i in items)
                Credit(acc, i);
            Send(s, "API_PURCHASE_ITEM", "1", r);
            if (nome == "daily0")
            {
                acc.hora_reset_bauVideo = Now + Seed.resetSeconds.bauVideo;
                SendDailies(s);
            }
        }

        // Gold and Gems from the balances, Chaves from the chest's keys; Dinheiro (the store took the
        // payment) and Video (the video was watched) are free here.
        static bool Pay(Account a, string tipo_custo, int custo, string nome)
        {
            int saldo = tipo_custo == "Gold" ? a.credits : tipo_custo == "Gems" ? a.gems
                : tipo_custo == "Chaves" ? (nome == "bau_chaves_win" ? a.chaves_bau_win : a.chaves_bau) : custo;
            if (saldo < custo)
                return false;
            if (tipo_custo == "Gold") a.credits -= custo;
            if (tipo_custo == "Gems") a.gems -= custo;
            if (tipo_custo == "Chaves" && nome == "bau_chaves_win") a.chaves_bau_win -= custo;
            else if (tipo_custo == "Chaves") a.chaves_bau -= custo;
            return true;
        }

        // A chest of value v: coins, one kind of upgrade tokens and one animal's tokens, each by v.
        List<LootItem> Bau(Account a, int v)
        {
            string[] upgrades = { "Vida", "Attack", "Special" };
            return new List<LootItem>
            {
                new LootItem { tipo = "Gold", qtd = 50 * v },
                new LootItem { tipo = upgrades[random.Next(3)], qtd = 10 * v },
                new LootItem { tipo = "Tokens", qtd = 3 * v, id_token = random.Next(a.animals.Count) }
            };
        }

        static void Credit(Account a, LootItem i)
        {
            switch (i.tipo)
            {
                case "Gold": a.credits += i.qtd; break;
                case "Gems": a.gems += i.qtd; break;
                case "Vida": a.currency_vida += i.qtd; break;
                case "Attack": a.currency_attack += i.qtd; break;
                case "Special": a.currency_special += i.qtd; break;
                case "Tokens":
                    // Tokens unlock an animal not owned yet at level 1, as the loot screen shows it.
                    a.animals[i.id_token].tokens += i.qtd;
                    a.animals[i.id_token].level = System.Math.Max(a.animals[i.id_token].level, 1);
                    break;
            }
        }
    }
}
