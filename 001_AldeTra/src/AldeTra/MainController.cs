/*
 * A Unity component that owns the MossBA connection, starts it when Init is called and reacts to
 * its events. Awake makes sure a MossBA exists, Start wraps it in a HelperFactory and applies the
 * saved sound setting, and Init hooks the connection events before connecting with the server
 * settings from Core. A login builds the GenericPlayer and loads the Menu scene. Errors and
 * disconnects schedule a reconnect two seconds later through Unity's Invoke, with a counter that
 * limits automatic retries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using BestHTTP;

namespace AldeTra
{
    [AddComponentMenu("AldeTra/Moss/MainController")]
    public class MainController : MonoBehaviour
    {
        public MossBA moss;
        public HelperFactory helper;
        public bool TryingAutoLogin;
        public bool LogHTTP;

        public Action InitializedEvent;

        private GenericPlayer _player;
        private int _autoLoginTries;

        public GenericPlayer player
        {
            get { return _player; }
        }

        void Awake()
        {
            // Created here, before any Start runs, so Start and other components find a MossBA
            // even when none was assigned.
            if (moss == null)
                moss = new MossBA();

            
        }

        void Start()
        {
            if (moss == null)
            {
                Log.doLogError(this + ": Moss instance not found!");
                return;
            }

            helper = new HelperFactory(moss);

            // A missing "sound" key marks the first run. Sound is turned on and saved, so the read
            // below always finds a value.
            if (!PlayerPrefs.HasKey("sound"))
            {
                //Player not played before, first run.
                PlayerPrefs.SetInt("sound", 1);
                PlayerPrefs.Save();
            }

            //Set audio from the saved setting
            if (PlayerPrefs.GetInt("sound") == 1)
                AudioListener.volume = 1;
            else
                AudioListener.volume = 0;

            
        }

        /// <summary>
        /// Init moss (connect to server)
        /// </summary>
        public void Init()
        {
            // With LogHTTP off, BestHTTP logging is silenced before the connection starts.
            if (!LogHTTP)
                HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.None;
            if (moss == null)
                moss = new MossBA();

            // Invoked directly, so InitializedEvent must be assigned before Init is called;
            // otherwise a NullReferenceException is thrown and nothing after it runs.
            InitializedEvent();

            // Handlers are attached before MossInit connects, so events raised during the
            // connection reach them.
            moss.doubleLoginEvent += OnDoubleLogin;
            moss.disconnectEvent += OnMossDisconnect;
            moss.errorEvent += OnMossError;
            moss.openEvent += OnWsOpenHandler;
            moss.userLogin_Evt += OnUserLoginHandler;

            MossInit();
        }

        /// <summary>
        /// Manipulate user login request
        /// </summary>
        /// <param name="response"></param>
        private void OnUserLoginHandler(LoginResponseVO response)
        {
            // Each login builds a fresh GenericPlayer from the response before the Menu scene is
            // loaded.
            _player = new GenericPlayer(response);

            Core.Instance.loading.SetActive(true);
            SceneManager.LoadScene("Menu");
            Core.Instance.loading.SetActive(false);
        }

        /// <summary>
        /// Coroutine form of the Menu load: it loads the scene asynchronously and yields one frame
        /// at a time until Unity reports the load done. It must be run with StartCoroutine.
        /// </summary>
        public IEnumerator LoadMenu()
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Menu");
            asyncLoad.allowSceneActivation = true;

            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Connect to Moss
        /// </summary>
        void MossInit()
        {
            // ReloadLogin also calls this, so every reconnect rereads the scheme, address, port
            // and keep-alive times from Core.settings.
            moss.serverScheme = Core.settings.ServerScheme();
            moss.Connect(Core.settings.ServerIP, Core.settings.ServerPort, Core.settings.Sockets.KeepAliveTime,
                    Core.settings.Sockets.KeepAliveTimeLocal);

            Debug.Log("moss connect");
        }

        /// <summary>
        /// Runs when the socket opens and moves to Core.Instance.StartScene.
        /// </summary>
        void OnWsOpenHandler()
        {
            Log.doLog(this + ": OnWsOpenHandler");
            SceneManager.LoadScene(Core.Instance.StartScene);
        }

        /// <summary>
        /// Connect to Moss with the default data.
        /// </summary>
        [ContextMenu("Dev. Connect")]
        void DevConnect()
        {
            Log.doLogWarning("Connecting with default data");
        }

        void OnDoubleLogin()
        {
            // Setting the counter to 0 means the next error drops it to -1 and goes straight to
            // the ReloadLoginAndReset branch.
            TryingAutoLogin = true;
            _autoLoginTries = 0;
        }

        void OnMossError(string error)
        {
            // No new reload is scheduled while either one is pending, so errors arriving within
            // those two seconds are ignored. The first error starts auto-login with 5 tries, and
            // each later error decrements it. When the count falls below 0 (the sixth error after
            // the first), auto-login stops and ReloadLoginAndReset is scheduled; the error after
            // that starts again at 5.
            if (!IsInvoking("ReloadLogin") && !IsInvoking("ReloadLoginAndReset"))
            {
                if (TryingAutoLogin == false)
                {
                    TryingAutoLogin = true;
                    _autoLoginTries = 5;
                }
                else
                {
                    _autoLoginTries--;
                    if (_autoLoginTries<0)
                    {
                        TryingAutoLogin = false;
                        Log.doLogError("connection_error - server_error");
                        // Invoke finds methods by their string name, so renaming ReloadLogin or
                        // ReloadLoginAndReset breaks these calls without a compile error.
                        this.Invoke("ReloadLoginAndReset", 2f);
                        return;
                    }
                }

                Log.doLog(this + " OnMossError! " + error);
                Log.doLogError("connection_error - server_error");
                Log.doLog(this + " invoke reload!!");
                this.Invoke("ReloadLogin", 2f);
            }
        }

        void OnMossDisconnect()
        {
            Log.doLogError("server_disconnect");
            // Uses the same pending-reload guard as OnMossError, and a disconnect leaves the retry
            // counter unchanged.
            if (!IsInvoking("ReloadLogin") && !IsInvoking("ReloadLoginAndReset"))
            {
                this.Invoke("ReloadLoginAndReset", 2f);
            }
        }

        public bool IsInvokingReload
        {
            // Counts only a pending ReloadLogin. A scheduled ReloadLoginAndReset is not seen here
            // and is not cancelled by CancelReloadLogin.
            get { return IsInvoking("ReloadLogin"); }
        }

        public void CancelReloadLogin()
        {
            if (IsInvoking("ReloadLogin"))
                CancelInvoke("ReloadLogin");
        }

        /// <summary>
        /// Forwards to ReloadLogin. Its separate name lets IsInvoking tell a reset reconnect apart
        /// from a plain retry.
        /// </summary>
        void ReloadLoginAndReset()
        {
            ReloadLogin();
        }

        void ReloadLogin()
        {
            Log.doLog(this + " reload login!");
            MossInit();
        }
    }
}
