/*
 * Acts as the lobby's UI controller. Awake publishes it through the static manager field and
 * subscribes to moss's purchase events. Most other methods switch screens by calling CloseAll and
 * then enabling the panels one screen needs. Every second it recomputes three countdowns (daily
 * shop, video chest, map) as a target time minus Core.main.player.hora_db. Purchases flow through
 * shared fields: AbrirConfirmPurchase sets item_shop, callers set shopCallback and comprar, and
 * ComprarBau may store a chest in bau. ComprarItem reads all of these when the purchase result
 * arrives.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System;
using Facebook.Unity;
using UnityEngine.Purchasing;
using AldeTra;

public class UIManager : MonoBehaviour {
    //PANELS
    [Header("PANELS")]
    public GameObject Panel_Modes;
    public GameObject Panel_Brawl;
    public GameObject Panel_ModeConfirm;
    public GameObject Panel_Profile;
    public GameObject Panel_Achieves;
    public GameObject Panel_Missions;
    public GameObject Panel_League;
    public GameObject Panel_Animals;
    public GameObject Panel_Conta;
    public GameObject Panel_Tabs;
    public GameObject Panel_Waiting;
    public GameObject Panel_Animals_Game;
    public GameObject Panel_Animals_TxtCollect;
    public GameObject Panel_Animal;
    public GameObject Panel_Shop;
    public GameObject Panel_Loot;
    public GameObject Panel_ConfirmPurchase;
    public GameObject Panel_RankProgress;
    public GameObject Panel_Leaderboards;
    public GameObject Panel_Settings;
    public GameObject PanelNewVersion;

    public GameObject Panel_TopLeft;
    public GameObject Panel_TopRight;
    public GameObject Panel_CurrencyUpgrade;


    //TEXT
    [Header("TEXT")]
    public TextMeshProUGUI txt_nome;
    public TextMeshProUGUI txt_hora_shop_dailies;
    public TextMeshProUGUI txt_hora_mapa;
    public TextMeshProUGUI txt_modo;
    public TextMeshProUGUI txt_mapa;
    public TextMeshProUGUI txt_keys_collected;
    public TextMeshProUGUI txt_keys_win_collected;
    public Image barra_keys;
    public Image barra_keys_win;
    public Image icone_modo;
    /// <summary>
    /// Set in Awake; other scripts such as SkinBtn reach the UI through it, so only the most
    /// recently woken UIManager is reachable.
    /// </summary>
    public static UIManager manager;
    [Header("Player Configurations")]
    public PlayerSettings playerSettings;
    public ProfileIconList profileIconList;
    //LOBBY
    public LobbyManager lobby;
    //CONTA
    public PanelConta panelConta;
    //NOTIFICATION
    public GameObject prefab_notification;
    //CANVAS
    public Transform canvas;
    //SHOP
    public ItemShop item_shop;
    public BtnItemShop bau_video;
    //--bau
    public bool comprar;
    /// <summary>
    /// "Skin" sends ComprarItem down its short path. ComprarItem reads this value but never resets
    /// it, so whoever starts a purchase sets it.
    /// </summary>
    public string shopCallback;
    //--horas
    public long hora_bau;
    /// <summary>
    /// True while the video chest cooldown runs. Its drop to false triggers the one-time reset of
    /// daily0.
    /// </summary>
    public bool bau_videoCollected;
    public long hora_shop;
    public long hora_mapa;

    public Image background;
    public Image bg_icons;

    /// <summary>
    /// True when the animal list is shown to pick an animal for a match; OpenAnimals(false) sets it
    /// false for the collection view.
    /// </summary>
    public bool pickAnimal;

    /// <summary>
    /// Decides where FecharProfile returns: to the brawl tab for the player's own profile, to
    /// leaderboards otherwise.
    /// </summary>
    public bool profileSelf;

    public BtnItemShop[] dailies_shop;

    public TextMeshProUGUI txt_compra_confirm;
    /// <summary>
    /// Chest contents from ComprarBau, held until the next non-skin ComprarItem opens them in the
    /// loot panel and clears the field.
    /// </summary>
    Bau bau;


    public TextMeshProUGUI notification_animals;
    public GameObject notification_video;
    public GameObject notification_video_btn;

    void Awake () {
        manager = this;

        // Handlers are attached here and removed in OnDestroy; without that removal, moss would
        // keep calling into this object after it is destroyed.
        AldeTra.Core.main.moss.callbackPurchaseItem_Evt += ComprarItem;
        AldeTra.Core.main.moss.callbackPurchaseBau_Evt += ComprarBau;
    }

    // Use this for initialization
    void Start () {
        panelConta.Atualizar ();
        // InvokeRepeating finds these methods by name and runs each one after one second, then
        // every second. Renaming a method stops its timer without an error.
        InvokeRepeating ("AtualizarHoraShop", 1f, 1f);
        InvokeRepeating ("AtualizarHoraBau", 1f, 1f);
        InvokeRepeating ("AtualizarHoraMapa", 1f, 1f);
        AtualizarMapa ();
        UpdateDailiesShop ();
        // playAgain is a one-shot flag. It is read to jump straight to animal selection, then
        // deleted so the next lobby load opens normally.
        if (PlayerPrefs.GetInt ("playAgain") == 1) {
            OpenModes ();
        }

        PlayerPrefs.DeleteKey ("playAgain");

        AtualizarNotificationAnimals ();

        PlayerPrefs.SetString ("name", Core.main.player.name);
        PlayerPrefs.Save ();

        // Application.version is parsed with the invariant culture, so "1.5" reads the same under
        // any device locale. A string that isn't a single number, such as "1.2.3", makes
        // float.Parse throw.
        if (Core.main.player.values.version > float.Parse (Application.version, CultureInfo.InvariantCulture)) {
            PanelNewVersion.SetActive (true);
        }
    }

    /// <summary>
    /// Moves the player's clock forward by one. The countdowns only change when hora_db changes,
    /// because each is a target time minus hora_db.
    /// </summary>
    public void AtualizarHora () {
        Core.main.player.hora_db++;
        Debug.Log (Core.main.player.hora_db);
    }

    public void GoToGooglePlay () {
        Application.OpenURL ("https://play.google.com/store/apps/details?id=com.AldeTra.BrawlingAnimals");
    }

    private void OnDestroy () {

        Debug.Log ("disable events");
        AldeTra.Core.main.moss.callbackPurchaseItem_Evt -= ComprarItem;
        AldeTra.Core.main.moss.callbackPurchaseBau_Evt -= ComprarBau;
    }
    // Update is called once per frame
    void Update () {

    }

    public void AtualizarKeys () {
        // Shows what is left, not what was collected: with max_keys 10 and keys_collected 4, the
        // text reads "6 LEFT" and the bar fills to 0.6. The float casts keep that division from
        // truncating to 0.
        txt_keys_collected.text = Core.main.player.values.max_keys - Core.main.player.keys_collected + " LEFT";
        txt_keys_win_collected.text = Core.main.player.values.max_keys_win - Core.main.player.keys_win_collected + " WINS LEFT";
        barra_keys.fillAmount = ((float) Core.main.player.values.max_keys - (float) Core.main.player.keys_collected) / Core.main.player.values.max_keys;
        barra_keys_win.fillAmount = ((float) Core.main.player.values.max_keys_win - (float) Core.main.player.keys_win_collected) / Core.main.player.values.max_keys_win;

        Debug.Log ("atualizar keys");
    }

    public void AtualizarMapa () {
        txt_modo.text = Core.main.player.values.currentMap.modo.ToUpper ();
        txt_mapa.text = Core.main.player.values.currentMap.mapa.ToUpper () +
            "\n" + Core.main.player.values.currentMap.n_jogadores + " PLAYERS";
        AtualizarKeys ();
    }

    public void AtualizarHoraShop () {
        //SHOP
        hora_shop = Core.main.player.hora_reset_dailies - Core.main.player.hora_db;
        long hours = hora_shop / 3600;
        long minutes = (hora_shop % 3600) / 60;
        long seconds = (hora_shop % 3600) % 60;
        txt_hora_shop_dailies.text = hours + "H " + minutes + "M " + seconds + "S";
    }

    public void AtualizarHoraBau () {
        // The branch below compares against bau_videoCollected from the previous tick. This clears
        // daily0's collected flag only on the first tick after the cooldown ends, not on every
        // tick while the chest is free. It expects an itemDailies entry named daily0.
        hora_bau = Core.main.player.hora_reset_bauVideo - Core.main.player.hora_db;
        //verificar reset bauVideo
        if (hora_bau <= 0) {
            if (bau_videoCollected) {
                bau_videoCollected = false;
                Core.main.player.itemDailies.Find (i => i.item.nome == "daily0").collected = 0;
            }
        } else {
            bau_videoCollected = true;
        }

        // While cooling down, the button shows only the minutes and seconds parts and is marked
        // collected. Once free it shows FREE, and the notification dot appears only while the shop
        // panel is closed.
        if (hora_bau > 0) {
            long minutes = (manager.hora_bau % 3600) / 60;
            long seconds = (manager.hora_bau % 3600) % 60;
            bau_video.txt_custo.text = minutes + "M " + seconds + "S";
            bau_video.collected = true;
            notification_video.SetActive (false);
            notification_video_btn.SetActive (false);
        } else {
            bau_video.txt_custo.text = "<color=#ffffff>FREE";
            if (bau_video.icone_video != null) {
                bau_video.icone_video.gameObject.SetActive (true);
            }

            bau_video.collected = false;
            if (Panel_Shop.activeSelf == false) {
                notification_video.SetActive (true);
            } else {
                notification_video.SetActive (false);
            }

            notification_video_btn.SetActive (true);
        }

    }

    public void AtualizarHoraMapa () {
        //MAPA
        hora_mapa = Core.main.player.values.mapResetTime - Core.main.player.hora_db;
        // Same split into hours, minutes and seconds as the shop timer, measured against the map
        // reset time.
        long hours = hora_mapa / 3600;
        long minutes = (hora_mapa % 3600) / 60;
        long seconds = (hora_mapa % 3600) % 60;
        txt_hora_mapa.text = hours + "H " + minutes + "M " + seconds + "S";
    }

    public void AtualizarNotificationAnimals () {
        // Counts animals whose tokens reach Manager's requirement for their current level. The
        // badge is the text's parent object: it shows the count when at least one animal qualifies
        // and is hidden at zero.
        int qtd = 0;
        foreach (var item in Core.main.player.animals) {
            if (item.tokens >= Manager.manager.GetTokensReq(item.level)) {
                qtd++;
            }
        }

        if (qtd > 0) {
            notification_animals.transform.parent.gameObject.SetActive (true);
            notification_animals.text = qtd + "";
        } else {
            notification_animals.transform.parent.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Copies the chest from the moss callback into bau, item by item, and displays nothing itself.
    /// ComprarItem opens it later. A second call before then replaces the earlier chest.
    /// </summary>
    public void ComprarBau (BauVO bauVO) {
        Debug.Log ("recebeu bau");
        bau = new Bau (bauVO.qtd, new List<ItemLoot> ());

        for (int i = 0; i < bauVO.items.Count; i++) {
            bau.items.Add (new ItemLoot (bauVO.items[i].qtd, bauVO.items[i].tipo, bauVO.items[i].id_token));
            Debug.Log ("tipo: " + bauVO.items[i].tipo + " -qtd: " + bauVO.items[i].qtd);

        }
    }

    public void ComprarItem (string success) {
        // Only the exact string "1" counts as success; anything else shows the error notification.
        if (success == "1") {
            Core.Instance.loading.SetActive (false);
            AudioManager.audio.PlaySoundLoot ();
            // Skin purchases refresh the animal panel's skin list and return here. This skips the
            // confirm panel, the loot and the resets at the end, so bau keeps its value and the
            // daily buttons are not refreshed.
            if (shopCallback == "Skin") {
                comprar = false;
                Panel_Animal.GetComponent<Panel_Animal> ().Showskins ();
                CriarNotification ("<color=#00ff00>Skin purchased!");
                
                return;
            }
            FecharConfirmPurchase ();


            // With no chest from ComprarBau, the loot panel gets a Bau of quantity 0 built from
            // the shop item's own items list.
            if (bau == null) {
                AbrirLoot (new Bau (0, item_shop.items));
            } else {
                AbrirLoot (bau);
            }

            // A name containing "daily" marks the daily entry with that exact name as collected,
            // and that entry must exist in itemDailies.
            if (item_shop.nome.Contains ("daily")) {
                Core.main.player.itemDailies.Find (i => i.item.nome == item_shop.nome).collected = 1;
            }

            if (item_shop.nome.Contains ("rewardRank")) {
                // The rank number is the name with "rewardRank" removed, so "rewardRank3" records
                // 3. A remainder that isn't an integer makes int.Parse throw.
                Core.main.player.collectedRewardRank.Add (int.Parse(item_shop.nome.Replace("rewardRank", string.Empty)));
                PanelRankRewards.panelRankRewards.Atualizar();
            }

            
        } else {
            CriarNotification ("<color=#ff0000>Error on Purchase");
        }

        // Cleared after every non-skin result, successful or not, so a chest cannot carry over to
        // the next purchase.
        bau = null;
        comprar = false;
        UpdateDailiesShop ();
    }
    public void UpdateDailiesShop () {
        foreach (var item in dailies_shop) {
            item.SetItem ();
        }
    }

    public void GetProfile (long id) {
        // Only sends the request and sets the flag; no profile is returned here.
        Core.main.moss.GetProfile (id);
        profileSelf = false;
    }

    public void GetSelfProfile () {
        Core.main.moss.GetProfile (Core.main.player.id);
        profileSelf = true;
    }

    //close all tabs
    public void CloseAll () {
        Panel_Modes.SetActive (false);
        Panel_Brawl.SetActive (false);
        Panel_ModeConfirm.SetActive (false);
        Panel_Profile.SetActive (false);
        Panel_Achieves.SetActive (false);
        Panel_Missions.SetActive (false);
        Panel_League.SetActive (false);
        Panel_Animals.SetActive (false);
        Panel_Conta.SetActive (false);
        Panel_TopLeft.SetActive (true);
        Panel_TopRight.SetActive (true);
        Panel_CurrencyUpgrade.SetActive (false);
        Panel_Animal.SetActive (false);
        Panel_Shop.SetActive (false);
        Panel_Leaderboards.SetActive (false);
        Panel_Settings.SetActive (false);

        Panel_Waiting.SetActive (false);
        Panel_RankProgress.SetActive (false);


        bg_icons.sprite = playerSettings.fundo_icones[0];
        background.sprite = playerSettings.fundos[0];
    }

    public void AbrirWaiting () {
        CloseAll ();
        // FecharWaiting later shows the animal list again but leaves the tabs hidden.
        Panel_Tabs.SetActive (false);
        Panel_Waiting.SetActive (true);
        PlaySoundAbrir ();
    }

    public void AbrirAnimal () {
        CloseAll ();
        Panel_Animal.SetActive (true);
        Panel_Conta.SetActive (true);
        Panel_TopLeft.SetActive (false);
        Panel_TopRight.SetActive (true);
        Panel_CurrencyUpgrade.SetActive (true);
        PlaySoundAbrir ();
        AtualizarNotificationAnimals ();
    }

    public void AbrirShop () {
        CloseAll ();
        Panel_Conta.SetActive (true);
        Panel_Tabs.SetActive (true);
        Panel_Shop.SetActive (true);
        Panel_TopLeft.SetActive (false);
        Panel_TopRight.SetActive (true);
        Panel_CurrencyUpgrade.SetActive (true);
        bg_icons.sprite = playerSettings.fundo_icones[1];
        background.sprite = playerSettings.fundos[3];
        PlaySoundAbrir ();
        // The video notification is dropped on entering the shop, and AtualizarHoraBau keeps it
        // off while Panel_Shop stays active.
        notification_video.SetActive (false);
    }

    public void AbrirRankProgress () {
        CloseAll ();
        Panel_Conta.SetActive (false);
        Panel_Tabs.SetActive (false);
        Panel_RankProgress.SetActive (true);
        PlaySoundAbrir ();
    }

    public void AbrirLeaderBoards () {
        CloseAll ();
        Panel_Conta.SetActive (false);
        Panel_Tabs.SetActive (false);
        Panel_Leaderboards.SetActive (true);
        PlaySoundAbrir ();
        Core.main.moss.GetLeaderboards (Panel_Leaderboards.GetComponent<Panel_Leaderboards> ().tipo);
    }

    public void FecharLeaderBoards () {
        CloseAll ();
        Panel_Brawl.SetActive (true);
        Panel_Conta.SetActive (true);
        Panel_Tabs.SetActive (true);
        PlaySoundFechar ();
    }

    public void AbrirConfirmPurchase (BtnItemShop btn) {
        // ComprarItem later reads item_shop for the loot contents, the daily flag and the rank
        // reward, so it must be set before the purchase starts. The confirm button gets the
        // pressed button's name, item, icon and daily flag, then SetItem rebuilds its display.
        item_shop = btn.item;
        Panel_ConfirmPurchase.SetActive (true);
        BtnItemShop btnPurchase = Panel_ConfirmPurchase.GetComponentInChildren<BtnItemShop> ();
        btnPurchase.nome = btn.nome;
        btnPurchase.item = btn.item;
        btnPurchase.icone.sprite = btn.icone.sprite;
        btnPurchase.daily = btn.daily;
        btnPurchase.SetItem ();

        txt_compra_confirm.text = btn.desc;
        PlaySoundAbrir ();
    }

    public void ComprarBauVideo () {
        BtnItemShop btnPurchase = Panel_ConfirmPurchase.GetComponentInChildren<BtnItemShop> ();
        btnPurchase.CheckCurrency ();
        PlaySoundAbrir ();
    }

    public void FecharConfirmPurchase () {
        Panel_ConfirmPurchase.SetActive (false);
        PlaySoundFechar ();
    }

    public void FecharAnimal () {
        CloseAll ();
        OpenAnimals (false);
        PlaySoundFechar ();
        AtualizarNotificationAnimals ();
    }

    public void FecharWaiting () {
        Panel_Animals.SetActive (true);
        Panel_Waiting.SetActive (false);
        PlaySoundFechar ();
    }

    //OPEN MENU
    public void AbrirLoot (Bau bau) {
        CloseAll ();
        Panel_Tabs.SetActive (false);
        Panel_Loot.SetActive (true);
        Panel_Loot.GetComponent<Panel_Loot> ().SetPainel (bau);

    }

    /// <summary>
    /// Stores the chosen icon id on the player, closes the picker and then redraws the profile icon
    /// from that id.
    /// </summary>
    public void FecharProfileIconChoose (int id) {
        Core.main.player.id_logo = id;
        Panel_Profile.GetComponent<Panel_Profile> ().FecharIcon ();
        Panel_Profile.GetComponent<Panel_Profile> ().AtualizarIcon ();
    }

    //OPEN MODES
    public void OpenBrawl () {
        CloseAll ();
        pickAnimal = true;
        Panel_Brawl.SetActive (true);
        Panel_Conta.SetActive (true);
        Panel_Tabs.SetActive (true);
        AtualizarNotificationAnimals ();
    }

    public void OpenModes () {
        CloseAll ();
        OpenAnimals (true);
        Panel_Tabs.SetActive (false);
        pickAnimal = true;
        PlaySoundAbrir ();
    }

    /// <summary>
    /// true shows the list for picking a match animal, with the account panel hidden and the game
    /// panel shown. false shows the collection view with the account panel and collect text.
    /// training is reset before SetPainel runs.
    /// </summary>
    public void OpenAnimals (bool game) {
        pickAnimal = game;
        Panel_Animals.SetActive (true);
        Panel_Animal.SetActive (false);
        Panel_Animals.GetComponent<Panel_Animals> ().training = false;
        Panel_Animals.GetComponent<Panel_Animals> ().SetPainel (game);
        Panel_Modes.SetActive (false);
        Panel_ModeConfirm.SetActive (false);
        Panel_Brawl.SetActive (false);
        Panel_Shop.SetActive (false);
        PlaySoundAbrir ();
        background.sprite = playerSettings.fundos[0];

        Panel_Conta.SetActive (!game);

        Panel_TopLeft.SetActive (false);
        Panel_TopRight.SetActive (true);
        Panel_CurrencyUpgrade.SetActive (true);

        Panel_Animals_Game.SetActive (game);
        Panel_Animals_TxtCollect.SetActive (!game);

        AtualizarNotificationAnimals ();

    }

    /// <summary>
    /// Same layout as OpenAnimals(true), but it calls Training on the list. It skips CloseAll, so
    /// panels not listed here keep their state.
    /// </summary>
    public void OpenAnimalsTraining () {
        pickAnimal = true;
        Panel_Animals.SetActive (true);
        Panel_Animal.SetActive (false);
        Panel_Animals.GetComponent<Panel_Animals> ().Training ();
        Panel_Modes.SetActive (false);
        Panel_ModeConfirm.SetActive (false);
        Panel_Brawl.SetActive (false);
        Panel_Shop.SetActive (false);
        PlaySoundAbrir ();
        background.sprite = playerSettings.fundos[0];
        Panel_Conta.SetActive (false);
        Panel_TopLeft.SetActive (false);
        Panel_TopRight.SetActive (true);
        Panel_CurrencyUpgrade.SetActive (true);

        Panel_Animals_Game.SetActive (true);
        Panel_Animals_TxtCollect.SetActive (false);

        AtualizarNotificationAnimals ();

    }

    public void OpenTraining (int id) {
        // The id is stored under the PlayerPrefs key "training" before the scene load replaces the
        // current scene.
        PlayerPrefs.SetInt ("training", id);

        SceneManager.LoadScene ("training");
    }

    public void CloseAnimals () {
        CloseAll ();
        // OpenBrawl already turns the tabs on; tab 1 is then clicked, the same sequence
        // FecharSettings and FecharProfile use to return to the brawl screen.
        OpenBrawl ();
        Panel_Tabs.SetActive (true);
        Panel_Tabs.GetComponent<PanelTabs> ().Click (1);
        PlaySoundFechar ();
        AtualizarNotificationAnimals ();
    }

    public void OpenModeConfirm () {
        Panel_ModeConfirm.SetActive (true);
        PlaySoundAbrir ();
    }

    public void BackModes () {
        Panel_Brawl.SetActive (true);
        Panel_Modes.SetActive (false);
        PlaySoundFechar ();
    }

    public void CloseModeConfirm () {
        Panel_ModeConfirm.SetActive (false);
        PlaySoundFechar ();
    }

    public void AbrirProfile (PlayerProfile profile) {
        CloseAll ();
        Panel_Profile.SetActive (true);
        Panel_Profile.GetComponent<Panel_Profile> ().SetPainel (profile);
        Panel_Tabs.SetActive (false);
        PlaySoundAbrir ();
    }

    public void AbrirSettings () {
        CloseAll ();
        Panel_Settings.SetActive (true);
        Panel_Tabs.SetActive (false);
        PlaySoundAbrir ();
    }

    public void FecharSettings () {
        Panel_Settings.SetActive (false);
        Panel_Tabs.SetActive (true);
        OpenBrawl ();
        Panel_Tabs.GetComponent<PanelTabs> ().Click (1);
        PlaySoundFechar ();
    }

    public void FecharProfile () {
        if (!profileSelf) {
            Panel_Profile.SetActive (false);
            AbrirLeaderBoards ();

        } else {
            Panel_Profile.SetActive (false);
            Panel_Tabs.SetActive (true);

            OpenBrawl ();
            Panel_Tabs.GetComponent<PanelTabs> ().Click (1);
        }
        PlaySoundFechar ();
    }

    public void AbrirAchieves () {
        Panel_Achieves.SetActive (true);
        PlaySoundAbrir ();
    }

    public void FecharAchieves () {
        Panel_Achieves.SetActive (false);
        PlaySoundFechar ();
    }

    public void AbrirMissions () {
        Panel_Missions.SetActive (true);
        PlaySoundAbrir ();
    }

    public void FecharMissions () {
        Panel_Missions.SetActive (false);
        PlaySoundFechar ();
    }

    //========LEAGUE==============
    public void AbrirLeague () {
        Panel_League.SetActive (true);
        Panel_Brawl.SetActive (false);
        Panel_Conta.SetActive (false);
        Panel_Tabs.SetActive (false);
        PlaySoundAbrir ();
    }

    public void FecharLeague () {
        Panel_League.SetActive (false);
        PlaySoundFechar ();
        Panel_Brawl.SetActive (true);
        Panel_Conta.SetActive (true);
        Panel_Tabs.SetActive (true);
    }

    public void PlaySoundAbrir () {
        AudioManager.audio.PlaySoundAbrir ();
    }

    public void PlaySoundFechar () {
        AudioManager.audio.PlaySoundFechar ();
    }

    public void PlaySoundError () {
        AudioManager.audio.PlaySoundError ();
    }

    public void SelecAnimal (int id) {
    }

    public void UpdateLeaderboard (LeaderBoard leaderboard) {
        Panel_Leaderboards.GetComponent<Panel_Leaderboards> ().SetLeaderboards (leaderboard);
    }

    /// <summary>
    /// Each message spawns a new prefab under canvas, moved to last sibling so it draws above the
    /// other canvas children. Errors are recognised only by the red code "ff0000" in the text,
    /// which plays the error sound.
    /// </summary>
    public void CriarNotification (string msg) {
        GameObject notification = Instantiate (prefab_notification, canvas);
        notification.transform.SetAsLastSibling ();
        notification.GetComponent<NotificationUITxt> ().SetText (msg);
        if (msg.Contains ("ff0000")) {
            PlaySoundError ();
        }
    }

    public void FacebookSync () {
    }

}
