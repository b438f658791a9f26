/*
 * Bridges a multiplayer network client (the Moss base) and the game's UI and player state for
 * login, lobby, combat, shop and profile traffic. Outgoing calls build space-separated or
 * JSON-like payloads and send them via _SendMessage, SendTransform or Login, usually showing
 * Core's loading object first. Incoming messages arrive through messageEvent, which Start
 * subscribes to, and MessageListenner routes each command to a public Action field, UIManager,
 * Panel_Animal or Core's player. The player's hora_db counter is shared by the AtualizarHora
 * coroutine and the pause/resume handlers, which add elapsed seconds to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AldeTra
{
    [AddComponentMenu("AldeTra/Moss/Moss")]
    public class MossBA : Moss<PQMossUserVO>
    {
        /// <summary>
        /// MD5 of the password, or the caller's already-hashed value, kept after ConnectNormal or
        /// ConnectRegister runs.
        /// </summary>
        protected string passHash;

        public Action<LoginResponseVO> userLogin_Evt;

        public Action<MossUser> userJoinRoom_Evt;
        public Action<MossUser> userLeaveRoom_Evt;

        public Action<string> callbackUpgradeAnimal_Evt;

        /// <summary>
        /// Combat events receive the sending user's id plus the payload split on spaces, except
        /// respawn, which gets the raw text.
        /// </summary>
        public Action<long, string[]> playerShoot_Evt;
        public Action<long, string[]> playerSpecial_Evt;
        public Action<long, string[]> playerDie_Evt;
        public Action<long, string> playerRespawn_Evt;
        public Action<long, string[]> playerRegen_Evt;
        public Action<long, string[]> playerBullet_Evt;

        public Action<BAGameStartingVO> gameStarting_Evt;
        public Action<string> gameStarted_Evt;
        public Action<GameResultVO> gameFinished_Evt;

        public Action<string[]> joinedBattleLobby_Evt;

        public Action<long, string> emote_Evt;

        public Action<GenericResponseVO> callback_userRegister;
        public Action<string> callback_facebookOther;

        public Action<string> callbackPurchaseItem_Evt;

        public Action<BauVO> callbackPurchaseBau_Evt;

        /// <summary>
        /// Set by the constructor, so the most recently constructed object wins; Instance builds
        /// one only while this is null.
        /// </summary>
        public static MossBA instance;

        /// <summary>
        /// Registering the instance and running Start's setup here means an object created through
        /// Instance is listening before any message arrives.
        /// </summary>
        public MossBA()
        {
            instance = this;
            Start();
        }

        public static MossBA Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MossBA();
                }
                return instance;
            }
        }

        /// <summary>
        /// Screen.sleepTimeout -1 is SleepTimeout.NeverSleep, so the device screen stays on;
        /// runInBackground keeps the game updating while unfocused.
        /// </summary>
        void Start()
        {
            this.messageEvent += MessageListenner;

            Application.runInBackground = true;
            Screen.sleepTimeout = -1;
            Application.targetFrameRate = 60;
        }

        /// <summary>
        /// Unsubscribes the handler added in Start so the client no longer calls into this object
        /// after it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            this.messageEvent -= MessageListenner;
        }

        /// <summary>
        /// Dispatches on the command string; any command not listed falls to default and is
        /// ignored. Handlers that deserialize msg expect JSON matching the named VO type.
        /// </summary>
        void MessageListenner(string cmd, string msg, MossUser user)
        {
            switch (cmd)
            {
                case "API_LOGIN":
                    // The login payload is parsed twice: once for the event and again to store the
                    // name in PlayerPrefs under "name".
                    userLogin_Evt(JsonUtil.FromJson<LoginResponseVO>(msg));
                    Core.Instance.AtualizarHora();
                    Core.Instance.loading.SetActive(false);
                    PlayerPrefs.SetString("name", JsonUtil.FromJson<LoginResponseVO>(msg).name);
                    break;
                case "API_REGIST":
                    callback_userRegister(JsonUtil.FromJson<GenericResponseVO>(msg));
                    Core.Instance.loading.SetActive(false);
                    break;
                case "API_UPGRADE_ANIMAL":
                    Panel_Animal.panel_animal.CallbackUpgradeAnimal(msg);
                    break;
                case "API_PURCHASE_ITEM":
                    callbackPurchaseItem_Evt(msg);
                    break;
                case "API_PURCHASE_BAU":
                    Debug.Log(msg);
                    callbackPurchaseBau_Evt(JsonUtil.FromJson<BauVO>(msg));
                    break;
                case "P_SHOOT":
                    // Substring(3, Length - 5) drops the first three and last two characters
                    // before splitting; a 10-character msg keeps indices 3 to 7. msg must be at
                    // least 5 characters long.
                    playerShoot_Evt(user.id, msg.Substring(3, msg.Length - 5).Split(' '));
                    break;
                case "P_SPECIAL":
                    playerSpecial_Evt(user.id, msg.Substring(3, msg.Length - 5).Split(' '));
                    break;
                case "P_DIE":
                    playerDie_Evt(user.id, msg.Substring(3, msg.Length - 5).Split(' '));
                    break;
                case "P_RESPAWN":
                    playerRespawn_Evt(user.id, msg);
                    break;
                case "P_REGEN":
                    // Split directly, with no characters trimmed, unlike the shoot, special, die
                    // and hit payloads.
                    playerRegen_Evt(user.id, msg.Split(' '));
                    break;
                case "B_HIT":
                    playerBullet_Evt(user.id, msg.Substring(3, msg.Length - 5).Split(' '));
                    break;
                case "G_STARTING":
                    Debug.Log(msg);
                    gameStarting_Evt(JsonUtil.FromJson<BAGameStartingVO>(msg));
                    break;
                case "G_STARTED":
                    gameStarted_Evt(msg);
                    break;
                case "EMOTE":
                    emote_Evt(user.id, msg);
                    break;
                case "JOINED_BATTLE_LOBBY":
                    joinedBattleLobby_Evt(msg.Split(' '));
                    break;
                case "G_FINISHED":
                    gameFinished_Evt(JsonUtil.FromJson<GameResultVO>(msg));
                    break;
                case "USER_JOIN_ROOM":
                    userJoinRoom_Evt(user);
                    break;
                case "USER_LEAVE_ROOM":
                    userLeaveRoom_Evt(user);
                    break;
                case "API_UPDATE_MAPS":
                    // The player's map data is updated first; the UI refresh only runs when a
                    // UIManager.manager exists.
                    Core.main.player.AtualizarMapa(JsonUtil.FromJson<UpdateMaps>(msg));
                    if (UIManager.manager != null)
                    {
                        UIManager.manager.AtualizarMapa();
                    }
                    break;
                case "API_UPDATE_DAILIES":
                    Core.main.player.AtualizarDailies(JsonUtil.FromJson<UpdateDailies>(msg));
                    if (UIManager.manager != null)
                    {
                        UIManager.manager.UpdateDailiesShop();
                    }
                    break;
                case "GET_LEADERBOARDS":
                    // Reads UIManager.manager without a null check, so these responses assume the
                    // UI is loaded.
                    UIManager.manager.UpdateLeaderboard(JsonUtil.FromJson<LeaderBoard>(msg));
                    Core.Instance.loading.SetActive(false);
                    break;
                case "GET_PROFILE":
                    Debug.Log("get profile");
                    UIManager.manager.AbrirProfile(JsonUtil.FromJson<PlayerProfile>(msg));
                    Core.Instance.loading.SetActive(false);
                    break;
                case "CHANGE_ICON":
                    UIManager.manager.FecharProfileIconChoose(int.Parse(msg));
                    Core.Instance.loading.SetActive(false);
                    break;
                case "UPDATE_SKIN":
                    Core.Instance.loading.SetActive(false);
                    Panel_Animal.panel_animal.SairSkin();
                    break;
                case "API_FACEBOOK_OTHER":
                    Core.Instance.loading.SetActive(false);
                    callback_facebookOther(msg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Coroutine with no exit: once started with StartCoroutine it adds 1 to hora_db every
        /// second until stopped or its host is destroyed.
        /// </summary>
        public IEnumerator AtualizarHora()
        {
            while (true)
            {
                Core.main.player.hora_db++;
                yield return new WaitForSeconds(1f);
            }
        }

        public void UserUpdateProfile(string name, string password, int id_country, Action<GenericResponseVO> callback)
        {

        }

        /// <summary>
        /// The login proof is MD5(session token + passHash), so the value sent depends on the
        /// current session token as well as the password.
        /// </summary>
        public void ConnectNormal(string username, string password, bool isPassHashed = false)
        {
            string room = "";

            // Hash password using user session info (server dynamic pass)
            if (!isPassHashed)
            {
                passHash = SecurityUtil.CalculateMD5Hash(password);
            }
            else
            {
                passHash = password;
            }
            var responsePassword = SecurityUtil.CalculateMD5Hash(GetSessionToken + passHash);

            // The fixed Login arguments ("-1", "main", empty room) match what the server expects
            // for this method; credentials go in the positional fields.
            Login("-1", "main", room, username, responsePassword, "", new UserLoginVO { method = UserLoginVO.NORMAL });
            Core.Instance.loading.SetActive(true);
        }

        /// <summary>
        /// Facebook and guest logins pass empty strings for every positional field, so only the VO
        /// carries the login data.
        /// </summary>
        public void ConnectFacebook(string id, string token)
        {
            Login("", "", "", "", "", "", new UserLoginVO { method = UserLoginVO.FACEBOOK_LOGIN, id = id, token = token });
        }

        public void ConnectFacebookRegister(string name, string id, string token)
        {
            Login("", "", "", "", "", "", new UserRegisterVO { method = UserRegisterVO.FACEBOOK_REGISTER, id = id, token = token, name = name });
        }

        public void ConnectGuest()
        {
            Login("", "", "", "", "", "", new UserLoginVO { method = UserLoginVO.GUEST });
        }

        /// <summary>
        /// Derives passHash and the session-bound proof the same way as ConnectNormal, but also
        /// places passHash in the registration VO and uses the username as club_name.
        /// </summary>
        public void ConnectRegister(string username, string password, string email, int id_country, bool isPassHashed = false)
        {
            Core.Instance.loading.SetActive(true);
            string room = "";
            if (!isPassHashed)
            {
                passHash = SecurityUtil.CalculateMD5Hash(password);
            }
            else
            {
                passHash = password;
            }
            var responsePassword = SecurityUtil.CalculateMD5Hash(GetSessionToken + passHash);
            Login(null, "main", room, username, responsePassword, "", new UserRegisterVO { method = UserLoginVO.REGISTER, name = username, email = email, password = passHash, id_country = id_country.ToString(), club_name = username });
            Debug.Log("register");
        }

        /// <summary>
        /// Only X, Z and Y-rotation vary; every other transform slot is sent as "0".
        /// </summary>
        public void PlayerSendPosition(int pX, int pZ, int rY)
        {
            SendTransform(pX.ToString(), "0", pZ.ToString(), "0", rY.ToString(), "0", "0");
        }

        public void PlayerShoot(int bulletID, int bulletType, int pX, int pZ, int rY, int pEndX, int pEndZ)
        {
            // With bulletID 5, type 1, pX 10, pZ 20, rY 90, end 30,40 the payload is "{5 1 10 20
            // 90 30 40}" including the outer quotes; receivers split it by position, so field
            // order must stay fixed.
            _SendMessage("P_SHOOT", null, "\"{" + bulletID + " " + bulletType + " " + pX + " " + pZ + " " + rY + " " + pEndX + " " + pEndZ + "}\"");
        }

        public void PlayerSpecial(int bulletID, int bulletType, int pX, int pZ, int rY, int pEndX, int pEndZ)
        {
            _SendMessage("P_SPECIAL", null, "\"{" + bulletID + " " + bulletType + " " + pX + " " + pZ + " " + rY + " " + pEndX + " " + pEndZ + "}\"");
        }

        public void BulletHitPlayer(int bulletID, long playerID, long playerHitID, int pX, int pZ, int special)
        {
            // Field order differs from PlayerShoot: bulletID, playerID, playerHitID, special, pX,
            // a literal 0, then pZ.
            _SendMessage("B_HIT", null, "\"{" + bulletID.ToString() + " " + playerID.ToString() + " " + playerHitID.ToString() + " " + special + " " + pX.ToString() + " 0 " + pZ.ToString() + "}\"");
        }

        public void PlayerDie()
        {
            _SendMessage("P_DIE", null, "\"{}\"");
        }

        public void JoinBattleRoyaleLobby(int character)
        {
            // Unlike the combat messages, lobby and API requests send a JSON-style object rather
            // than a quoted space list.
            _SendMessage("JOIN_BATTLE_LOBBY", null, "{\"character\":" + character + "}");
        }

        public void Emote(string emote)
        {
            // The emote text is sent unchanged, and P_RESPAWN-style receivers get it as the raw
            // string in emote_Evt.
            _SendMessage("EMOTE", null, "" + emote + "");
        }

        public void LeaveBattleRoyaleLobby()
        {
            _SendMessage("LEAVE_BATTLE_LOBBY", null, "{}");
        }

        public void UpgradeAnimal(int tipo, int animal)
        {
            _SendMessage("API_UPGRADE_ANIMAL", null, "\"{" + tipo + " " + animal + "}\"");
            Core.Instance.loading.SetActive(true);
        }

        public void PurchaseItem(string nome, string tipo)
        {
            // Values are concatenated without quotes, so string arguments must already be valid
            // JSON tokens (for example quoted) for the payload to be valid JSON.
            _SendMessage("API_PURCHASE_ITEM", null, "{\"nome\":" + nome + ",\"tipo\":" + tipo + "}");
            Core.Instance.loading.SetActive(true);
        }

        public void GetLeaderboards(string tipo)
        {
            _SendMessage("GET_LEADERBOARDS", null, "{\"tipo\":" + tipo + "}");
            Core.Instance.loading.SetActive(true);
        }

        public void GetProfile(long id)
        {
            Core.Instance.loading.SetActive(true);
            _SendMessage("GET_PROFILE", null, "{\"id\":" + id + "}");
        }

        public void ChangeIcon(long id_logo)
        {
            Core.Instance.loading.SetActive(true);
            _SendMessage("CHANGE_ICON", null, "{\"id_logo\":" + id_logo + "}");
        }

        public void UpdateSkin(int id_skin, int id_animal)
        {
            Core.Instance.loading.SetActive(true);
            _SendMessage("UPDATE_SKIN", null, "{\"id_skin\":" + id_skin + ",\"id_animal\":" + id_animal + "}");
        }

        public void FacebookRegister(string id, string name)
        {
            Core.Instance.loading.SetActive(true);
            _SendMessage("API_FACEBOOK_REGISTER", null, "{\"id\":" + id + ",\"name\":" + name + "}");
        }

        public void Keep_Facebook(string other, string id, string name)
        {
            Core.Instance.loading.SetActive(true);
            _SendMessage("API_FACEBOOK_OTHER", null, "{\"id\":" + id + ",\"name\":" + name + ",\"other\":" + other + "}");
        }

        private string[] splitResp;

        /// <summary>
        /// Unity calls this on pause and resume; pausing records the time, and resuming counts the
        /// resume before GoToMaximize checks the count.
        /// </summary>
        void OnApplicationPause(bool isGamePause)
        {
            if (isGamePause)
            {
                pauseCounter++;
                GoToMinimize();
            }
            else
            {
                focusCounter++;
                GoToMaximize();
            }
        }

        int pauseCounter;
        int focusCounter;
        DateTime lastMinimize;

        public void GoToMinimize()
        {
            lastMinimize = DateTime.Now;
        }

        /// <summary>
        /// Skips the first resume (focusCounter 1). From the second on, the seconds since the last
        /// minimize are truncated and added: a 45.9 s absence adds 45 to hora_db.
        /// </summary>
        public void GoToMaximize()
        {
            if (focusCounter >= 2)
            {
                var differenceTime = (DateTime.Now - lastMinimize).TotalSeconds;
                Core.main.player.hora_db += (long)differenceTime;
            }
        }

        static Dictionary<string, int> bl;

        /// <summary>
        /// Returns the prefab "Animals/&lt;animal name&gt;_&lt;index&gt;", where index is the
        /// 1-based position of id_skin among the player's skins for that animal, or 0 when id_skin
        /// is 0 or less.
        /// </summary>
        public GameObject GetSkinModel(int id_skin, int id_animal)
        {
            int index = 0;
            if (id_skin > 0)
            {
                // Counts only skins of this animal, stopping at the match: skins 7, 9, 12 for the
                // animal and id_skin 9 give index 2. If no skin matches, index ends at that
                // animal's total skin count.
                for (int i = 0; i < Core.main.player.animalSkins.Count; i++)
                {
                    if (Core.main.player.animalSkins[i].id_animal == id_animal)
                    {
                        index++;
                        if (Core.main.player.animalSkins[i].id_skin == id_skin)
                        {
                            break;
                        }
                    }
                }
            }
            // animalStats is indexed directly by id_animal, so the id must be a valid index into
            // that collection.
            return Resources.Load<GameObject>("Animals/" + Core.main.player.animalStats[id_animal].name + "_" + index);
        }
    }
}
