using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace AldeTra
{
    /// <summary>
    /// UnityEvent exposes no listener count, so this wrapper tracks one itself. It only counts
    /// calls made through this type; adding the same call twice counts twice, and removing a call
    /// that was never added still decrements.
    /// </summary>
    public class LoadJsonEvent : UnityEvent<string, string>
    {
        private int _listenerCount;

        public LoadJsonEvent()
        {
            _listenerCount = 0;
        }

        public int ListenerCount
        {
            get { return _listenerCount; }
        }

        /// <summary>
        /// "new" hides the base method, so calls made through a UnityEvent reference bypass the
        /// counter.
        /// </summary>
        public new void AddListener(UnityAction<string, string> call)
        {
            base.AddListener(call);
            _listenerCount++;
        }

        public new void RemoveListener(UnityAction<string, string> call)
        {
            base.RemoveListener(call);
            _listenerCount--;
        }
    }

    //==========================================================
    //                       FILE MANAGER
	//   Class Responsible for opening and updating JSONs from any resource or the web
    //==========================================================
    public class FileManager
    {
        // External loaders
        private string _remote_jsons_folder;
        private MonoBehaviour _behaviour;

        // Called when the files are loaded
        public Action<Boolean, Boolean> LoadedEvent;

        // JSONs management
        private Dictionary<string, string> _jsonsCache;
        /// <summary>
        /// A batch is complete when _nLoaded reaches _nToLoad; every loader increments _nLoaded,
        /// including cache-missing resource loads.
        /// </summary>
        private int _nToLoad;
        private int _nLoaded;
        private bool _loadFailed;

        // Local folders
        private string _dataFolder = "data/";

        // FILE NAMES
        public const string FILE_NAME_APPSETTINGS = "appSettings.json";
        public const string FILE_NAME_LOCALIZATION = "localization.json";
        public const string FILE_NAME_SETTINGS = "settings.json";

        /// <summary>
        /// True only during the first settings.json load, so LoadedEvent can tell listeners whether
        /// this is the core stage or the content stage.
        /// </summary>
        bool _coreLoad = false;

        public FileManager(MonoBehaviour behaviour)   {
            _behaviour = behaviour;
        }

        /// <summary>
        /// The core stage expects exactly one file (settings.json), so the batch completes after
        /// that single download. lang is not used here.
        /// </summary>
        public void Init(string lang)
        {
            _nToLoad = 1;
            _nLoaded = 0;
            _loadFailed = false;
            _jsonsCache = new Dictionary<string, string>();
            _coreLoad = true;
            // This clears the cache first, so settings.json is always fetched again rather than
            // read from an earlier cache.
            CoreSettings(null);
        }

        //Load Jsons from specific language
        public void LoadJsonFiles(string lang, string remoteDataFolder)
        {
            _remote_jsons_folder = remoteDataFolder;
            _coreLoad = false;
            _nLoaded = 0;
            _loadFailed = false;
            // only the localization file is requested
            _nToLoad = 1;
            var langFolder = _dataFolder + lang + "/";
            //Localization files
            Localizations(langFolder);
        }

        public string StreamingFolder
        {
            // This is an Android APK path: StreamingAssets live inside the jar, so they can only
            // be read through a URL-style request, not through System.IO.
            get { return "jar:file://" + Application.dataPath + "!/assets/"; }
        }

        /// <summary>
        /// langFolder is ignored; appSettings always comes from Resources/common.
        /// </summary>
        public string AppSettings(string langFolder = null)
        {
            return LoadResourceFile("common", FILE_NAME_APPSETTINGS);
        }

        public string Localizations(string langFolder = null)
        {
            return LoadStreamingFile(StreamingFolder + langFolder, FILE_NAME_LOCALIZATION);
        }

        /// <summary>
        /// langFolder is ignored; settings.json always sits at the root of the streaming folder.
        /// </summary>
        public string CoreSettings(string langFolder = null)
        {
            return LoadStreamingFile(StreamingFolder, FILE_NAME_SETTINGS);
        }

        /// <summary>
        /// * IMPORTANTE *
        /// USAR SOMENTE PARA CARREGAR COISAS EXTERNAS (IMAGENS, MODELOS 3D, ETC...)
        /// </summary>
        public string URLAntiCacheRandomizer(string url)
        {
            // Two values from 1000000 to 7999999 give a 14-digit number, for example
            // "?p=12345677654321". The query string makes each request URL different so caches are
            // skipped. A url that already has a query string would end up with a second "?".
            var random = "";
            random += UnityEngine.Random.Range(1000000, 8000000).ToString();
            random += UnityEngine.Random.Range(1000000, 8000000).ToString();
            return url + "?p=" + random;
        }

        #region LOAD JSONS
        /// <summary>
        /// The coroutine runs only while _behaviour is alive. On a non-URL folder it still caches
        /// an empty string and counts the file as loaded; a download error caches an empty string
        /// and the batch completes with success false.
        /// </summary>
        public IEnumerator LoadJsonWeb(string fileFolder, string fileName)
        {
            string fileText = string.Empty;

            if (fileFolder.Contains("://"))
            { //string is a url
                WWW download = new WWW(fileFolder + fileName);

                while (!download.isDone)
                    yield return null;

                if (string.IsNullOrEmpty(download.error))   //no errors
                    fileText = download.text;
                else
                {
                    Log.doLog("download error: " + download.error);
                    _loadFailed = true;
                }
                download.Dispose();
            }
            else
                Log.doLog("FileManager: " + fileFolder + fileName + " is not a valid URL");

            // This only logs; if LoadedEvent is null, invoking it when the batch completes throws.
            if (LoadedEvent == null)
                Log.doLog("FileManager: Warning! Async loading requires callback on constructor");

            _jsonsCache[fileName] = fileText; 
            _nLoaded++;
            // Uses >= so extra loads beyond the target (for example cached resource loads) still
            // trigger completion.
            if (_nLoaded >= _nToLoad) {
                if (_coreLoad)
                {
                    // _coreLoad is reset after the callback, so listeners see true exactly once. A
                    // listener that starts the next batch inside the callback has that batch's
                    // flag set to false again here.
                    LoadedEvent(!_loadFailed, _coreLoad);
                    _coreLoad = false;
                }
                else
                {
                    LoadedEvent(!_loadFailed, _coreLoad);
                }
            }
        }

       // Load jsons from Resources
        private string LoadResourceFile(string fileFolder, string filename)
        {
            // Entries are keyed by file name only, so the same name in different folders shares
            // one cache entry.
            if (_jsonsCache.ContainsKey(filename))
                return _jsonsCache[filename];

            // Remove extension from filename
            var fileName_noext = filename.Replace(".json", string.Empty);
            var path = System.IO.Path.Combine(fileFolder, fileName_noext);
            // Resources.Load needs a path without an extension. If the asset is missing, textAsset
            // is null and the next line throws.
            TextAsset textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            _jsonsCache[filename] = textAsset.text;
            _nLoaded++;
            return textAsset.text;
        }

        /// <summary>
        /// This always returns empty on a cache miss. The text arrives later through LoadedEvent,
        /// and the caller must read it again once the cache is filled. Both branches do the same
        /// thing.
        /// </summary>
        private string LoadStreamingFile(string fileFolder, string filename, bool forceWebDownload=false)
        {
            if (_jsonsCache.ContainsKey(filename))
                return _jsonsCache[filename];

            if (forceWebDownload)
            {
                _behaviour.StartCoroutine(LoadJsonWeb(fileFolder, filename));
                return string.Empty;
            }
            else
            {
                _behaviour.StartCoroutine(LoadJsonWeb(fileFolder, filename));
                return string.Empty;
            }
        }

        #endregion

        #region LOAD IMAGES

        public void DownloadImage(string url, BestHTTP.OnDownloadProgressDelegate onProgress, UnityAction<string, Texture2D> callback)
        {
            // Every completion path below calls callback exactly once, with a null texture on
            // failure.
            var request = new BestHTTP.HTTPRequest(new Uri(url), (req, resp) =>
            {
                switch (req.State)
                {
                    // The request finished without any problem.
                    case BestHTTP.HTTPRequestStates.Finished:
                        if (resp.IsSuccess)
                        {
                            // Texture width and height values don't mean anything, because they will be overwritten by LoadImage
                            Texture2D tex = new Texture2D(100, 150);
                            tex.LoadImage(resp.Data);
                            callback(req.Tag as string, tex);
                        }
                        else
                        {
                            Log.doLogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                    resp.StatusCode,
                                                    resp.Message,
                                                    resp.DataAsText));
                            callback(req.Tag as string, null);
                        }
                        break;

                    // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                    case BestHTTP.HTTPRequestStates.Error:
                        Log.doLogWarning("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                        callback(req.Tag as string, null);
                        break;

                    // The request aborted, initiated by the user.
                    case BestHTTP.HTTPRequestStates.Aborted:
                        Log.doLogWarning("Request Aborted!");
                        callback(req.Tag as string, null);
                        break;

                    // Ceonnecting to the server is timed out.
                    case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                        Log.doLogError("Connection Timed Out!");
                        callback(req.Tag as string, null);
                        break;

                    // The request didn't finished in the given time.
                    case BestHTTP.HTTPRequestStates.TimedOut:
                        Log.doLogError("Processing the request Timed Out!");
                        callback(req.Tag as string, null);
                        break;
                }
            });
            // Tag carries the url back to the callback so that several downloads can share one
            // handler.
            request.Tag = url;
            request.OnProgress += onProgress;
            request.Send();
        }
        #endregion
    }

}
