/*
 * Boots the game as a persistent singleton and drives startup in two load stages. Awake keeps the
 * first Core alive across scenes, or replaces it after a forced reload. StartCore creates the
 * FileManager and LocalizationSettings, subscribes both to FileManager.LoadedEvent and starts
 * loading settings.json. The first LoadedEvent, with coreLoad true, yields CoreSettings and
 * requests the localization file. The second, with coreLoad false, saves the language, sets the
 * frame rate, marks IsSet and initializes MainController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Events;

using Random = UnityEngine.Random;

namespace AldeTra
{
    //==========================================================
    //                       GAME MANAGER
    // Call only handlers of systems
    //==========================================================
    [AddComponentMenu("AldeTra/Moss/Core")]
    [RequireComponent(typeof(MainController))]
    [RequireComponent(typeof(MossBA))]
    public class Core : MonoBehaviour
    {
        public bool tryAutoLogin = true;

        [Header("Start Scene")]
        public string StartScene = "Intro";

        [Header("Game Scene")]
        public string LobbyScene = "Lobby";
        [Header("Game Scene")]
        public string GameScene = "Game";

        public GameObject internetBad;
        public GameObject loading;


        // Managers
        public static FileManager file { get; private set; } //This is easy to get for whatever we have

        public static CoreSettings settings { get; private set; }

        public static LocalizationSettings locale { get; private set; }

        public string forcedLanguage;
        public bool aptoide = false;
        public bool PlayerPrefsSettings = false;

        //Singleton

        protected static Core _instance = null;
        private static bool _isSet = false;

        protected static bool _forceReload = false;

        protected string _language;

        public static Core Instance
        {
            get
            {
                return _instance;
            }
        }

        public static bool IsSet
        {
            get { return _isSet; }
        }

        public static string Language
        {
            get { return _instance._language; }
        }

        //DONT HARDCODE FOLDER PATH IN A BUILD
        //AT ALL TIMES IT MUST BE A SETTING....

        public static MainController main { get; private set; }

        /// <summary>
        /// A later Core arriving with a new scene destroys itself. The exception is a reload
        /// requested through UpdateLanguageAndRestart: then the old instance is destroyed and this
        /// one restarts the load sequence.
        /// </summary>
        void Awake()
        {
            // If singleton does not exist
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                StartCore();
            }
            else if (_forceReload)
            {
                DestroyImmediate(_instance.gameObject);
                _instance = this;
                DontDestroyOnLoad(gameObject);
                StartCore();
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        private void StartCore()
        {
            main = GetComponentInChildren<MainController>();

            // forcedLanguage overrides the saved choice; otherwise the PlayerPrefs value is used,
            // defaulting to "en" when none is stored.
            if (string.IsNullOrEmpty(forcedLanguage))
                _language = PlayerPrefs.GetString("Language", "en");
            else
                _language = forcedLanguage;

            // load data
            file = new FileManager(this);
            locale = new LocalizationSettings(file);

            // locale subscribes before OnLoadEvent, and delegates run in subscription order, so on
            // the second load its dictionary is filled before OnLoadEvent starts MainController.
            file.LoadedEvent += locale.OnCoreLoaded;
            file.LoadedEvent += OnLoadEvent;
            file.Init(_language);
        }

        private void OnLoadEvent(bool success, bool coreLoad)
        {
            // When success is false nothing here runs, so startup goes no further in either stage.
            if (success)
            {
                Log.doLog("OnLoadEvent : " + success + " coreLoad: " + coreLoad);
                //method called only once - core JSONs file
                if (coreLoad)
                {
                    // Settings saved in PlayerPrefs take priority over settings.json, and
                    // PlayerPrefsSettings records that they were used. ClearPlayerPrefs removes
                    // that key so the file is read again.
                    if (PlayerPrefs.HasKey("Settings"))
                    {
                        Log.doLog("Load Setting from Player Prefs");
                        settings = JsonUtility.FromJson<CoreSettings>(PlayerPrefs.GetString("Settings"));
                        PlayerPrefsSettings = true;
                    }
                    else
                    {
                        // Init already fetched settings.json, so CoreSettings() returns its cached
                        // text instead of starting a new download.
                        settings = JsonUtility.FromJson<CoreSettings>(file.CoreSettings());
                        Log.doLog("Load Setting from File");
                    }

                    //load data for connection with CMS; main init starts on the content stage
                    file.LoadJsonFiles(_language, settings.JsonsFolder);
                }
                else
                {
                    Log.doLog("Main init!");
                    // The language is persisted only after the localization load has succeeded.
                    PlayerPrefs.SetString("Language", _language);

                    Application.targetFrameRate = settings.FrameRate; //Programabilty

                    //finally, initialize main (first scene)
                    _isSet = true;
                    StartCoroutine(StartMoss());
                }
            }
        }

        IEnumerator StartMoss()
        {
            main.InitializedEvent += OnMainControllerInitialized;
            main.Init();

            yield return null;
        }
        private void OnMainControllerInitialized()
        {
            Log.doLog("OnMainControllerInitialized()");
            Cursor.visible = settings.MouseVisibility;


            // Unsubscribing keeps a later InitializedEvent from running this handler again.
            main.InitializedEvent -= OnMainControllerInitialized;
        }

        /// <summary>
        /// Used to change language when emulator is not set
        /// </summary>
        public static void UpdateLanguageAndRestart(string language)
        {
            // A null or empty language is ignored. Otherwise the choice is saved and CoreSetup is
            // loaded with _forceReload set, so a Core awakening in that scene replaces this one in
            // Awake and reads the new language from PlayerPrefs.
            if (!string.IsNullOrEmpty(language))
            {
                _instance._language = language;
                PlayerPrefs.SetString("Language", language);
                _forceReload = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene("CoreSetup");
            }
        }

        public void Internet(bool enable)
        {
            // Shows the internetBad object when enable is true and hides it when enable is false.
            internetBad.SetActive(enable);
        }

        public void AtualizarHora()
        {
            // Cancelling first keeps repeated calls from stacking several repeating invokes. After
            // this, hora_db goes up by one every second, starting one second from now.
            CancelInvoke("AtualizarHoraDB");
            InvokeRepeating("AtualizarHoraDB", 1, 1);
        }

        public void AtualizarHoraDB()
        {
            Core.main.player.hora_db += 1;
        }


        [ContextMenu("ClearPlayerPrefs")]
        private void ClearPlayerPrefs()
        {
            // Only the Settings key is removed, so the next startup reads settings.json again.
            PlayerPrefs.DeleteKey("Settings");
            
        }
    }


    #region CORE SETTINGS
    //==========================================================
    //                      CORE SETTINGS
    //==========================================================
    [Serializable]
    public class CoreSettings
    {
        /// <summary>
        /// JsonUtility fills these fields from settings.json or from the PlayerPrefs Settings
        /// string. Fields with initializers keep those values when the JSON leaves their key out.
        /// </summary>
        public int FrameRate;

        public bool IsSecure;

        public bool TestBuy;

        public SocketsSettings Sockets;
        public PhidgetsSettings Phidgets;

        // This don't go in the file necessarily... Eh
        public bool DoLogs = true;

        public bool Debug = true;

        public bool DebugLocal = true;

        public int dbVersion;

        public int maxHistoryLevels;

        public float MusicVolume = 1f, FXVolume = 1f;

        public bool MouseVisibility = true;

        /// <summary>
        /// IsSecure picks the socket scheme here and the HTTP scheme in UrlScheme.
        /// </summary>
        public string ServerScheme()
        {
            return IsSecure ? "wss://" : "ws://";
        }

        public string UrlScheme()
        {
            return IsSecure ? "https://" : "http://";
        }

        public string ServerIP
        {
            get
            {
                // Debug false selects production. Debug true selects local when DebugLocal is true
                // and dev otherwise. ServerPort and JsonsFolder follow the same choice.
                return Debug ? (DebugLocal ? Sockets.ServerIp_Local : Sockets.ServerIp_Dev) : Sockets.ServerIp_Prod;
            }
        }

        public int ServerPort
        {
            get
            {
                return Debug ? (DebugLocal ? Sockets.Port_Local : Sockets.Port_Dev) : Sockets.Port_Prod;
            }
        }

        public string JsonsFolder
        {
            get
            {
                return Debug ? (DebugLocal ? JsonsFolder_Local : JsonsFolder_Dev) : JsonsFolder_Prod;
            }
        }
        private string JsonsFolder_Prod
        {
            get
            {
                return UrlScheme() + ServerIP + "/jsons/";
            }
        }
        private string JsonsFolder_Dev
        {
            get
            {
                return UrlScheme() + ServerIP + "/jsons/";
            }
        }
        private string JsonsFolder_Local
        {
            get
            {
                return JsonsFolder_Dev;
            }
        }
    }
    #endregion


}
