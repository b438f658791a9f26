using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AldeTra
{
    [Serializable]
    public class HelpPageVO
    {
        public int id;
        public string img;
        public string title;
        public string desc;
    }
    //==========================================================
    //                       LOCALIZATION SETTINGS
    // JSON object to handles localization data
    //==========================================================
    [Serializable]
    public class LocalizationSettings
    {
        public Action<bool, string> LanguageLoadedEvent;

        // needs to be public so that JSON from net works?
        public LocalizationLine[] texts;
        private Dictionary<string, string> _dict;

        private FileManager _fileManager;
        private string _language;

        public LocalizationSettings(FileManager fileManager) {
            _fileManager = fileManager;
        }

        /// <summary>
        /// Handles only the content stage; it unsubscribes, so a later reload with this instance
        /// does not parse again.
        /// </summary>
        public void OnCoreLoaded(bool success, bool coreLoad)
        {
            if (success)
            {
                if (!coreLoad)
                {
                    _fileManager.LoadedEvent -= OnCoreLoaded;

                    // Localizations() with no folder is looked up by file name in the cache, so it
                    // returns the text downloaded earlier from the language folder.
                    AddJsonFile(_fileManager.Localizations());

                    _dict = new Dictionary<string, string>();
                    // Later lines overwrite earlier ones, so translated lines replace default ones
                    // with the same id. A file with no texts leaves the dictionary empty.
                    if (texts != null)
                        foreach (var line in texts)
                            _dict[line.id] = line.text;
                }
                
            }
        }

        /// <summary>
        /// FromJsonOverwrite replaces texts, so the old lines are kept first and the new ones
        /// appended. Example: 3 old lines plus 2 new give 5 entries, with new ones last.
        /// </summary>
        public void AddJsonFile(string file)
        {
            List<LocalizationLine> defaultLang = null;
            if (texts != null && texts.Length > 0)
            {
                defaultLang = new List<LocalizationLine>(texts);
            }

            // Parse the loaded JSON into the lines structure
            JsonUtility.FromJsonOverwrite(file, this);

            // If the lang dictionary is not complete, add the default language lines
            if (defaultLang != null)
            {
                defaultLang.AddRange(texts);
                texts = defaultLang.ToArray();
            }
        }

        public string this[string key]
        {
            get
            {
                // Throws if used before OnCoreLoaded has built _dict.
                if (!_dict.ContainsKey(key))
                {
                    Log.doLog(this + " WARNING: No text for id :" + key);
                    return "???";
                }
                return _dict[key];
            }
            set { _dict[key] = value; }
        }
    }

    [Serializable]
    public class LocalizationLine
    {
        public string id;
        public string text;

        public override string ToString()
        {
            return id;
        }
    }
}
