// Plain stand-in for the game engine's API (UnityEngine): Debug, Application, Screen, Cursor, Handheld, AudioListener, Input (set by the host), PlayerPrefs, WWW, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public enum SystemLanguage { English = 10, Portuguese = 28, Spanish = 34 }

    public static class Application
    {
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// Always false in this stub, whereas Unity returns true inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Only prints the address in this stub, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class Cursor { public static bool visible { get; set; } = true; }
    /// <summary>
    /// Does nothing in this stub, unlike Unity, which vibrates supported devices.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }
    public static class AudioListener { public static float volume { get; set; } = 1f; }

    public enum KeyCode { None = 0, A = 97, D = 100, S = 115, W = 119, Mouse0 = 323, Mouse1, Mouse2 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // What the player presses: the host sets the keys, buttons and touches.
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;

        // Host side: a key or button pressed before a Step reads as "down" during that Step.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed) held.Remove(key);
            else if (!held.ContainsKey(key)) held[key] = Time.frameCount + 1;
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        public static bool GetKey(KeyCode key) => held.ContainsKey(key);
        public static bool GetMouseButtonDown(int button) => held.TryGetValue(KeyCode.Mouse0 + button, out int frame) && frame == Time.frameCount;
        /// <summary>
        /// Only WASD feed the two axes here and any other name gives 0, whereas Unity's default
        /// axes also read arrow keys and joysticks and an axis that is not set up throws.
        /// </summary>
        public static float GetAxisRaw(string axisName) =>
            axisName == "Horizontal" ? (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0) :
            axisName == "Vertical" ? (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0) : 0;

        internal static void Reset()
        {
            held.Clear();
            touches = new Touch[0];
        }
    }

    // Kept in the JSON file whose path the host sets (EngineHost.PlayerPrefsPath), in memory when it sets none.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data = new Dictionary<string, object>();
        internal static string path;

        internal static void Load(string file)
        {
            path = file;
            data = new Dictionary<string, object>();
            if (file == null || !File.Exists(file)) return;
            foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : (object)(string)p.Value;
        }

        public static void Save() { if (path != null) File.WriteAllText(path, JsonConvert.SerializeObject(data)); }
        /// <summary>
        /// Each set rewrites the whole file in this stub, whereas Unity keeps changes until Save or
        /// quitting.
        /// </summary>
        static void Set(string key, object value) { data[key] = value; Save(); }
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static bool HasKey(string key) => data.ContainsKey(key);
        public static void DeleteKey(string key) { data.Remove(key); Save(); }
    }

    // The Android layout jar:file://{dataPath}!/assets/{path} reads {dataPath}/StreamingAssets/{path}; http(s) goes through HttpClient.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;
        volatile string err;
        byte[] data;

        public WWW(string url)
        {
            string jar = "jar:file://" + Application.dataPath + "!/assets/";
            string file = url.StartsWith(jar) ? Path.Combine(Application.dataPath, "StreamingAssets", url.Substring(jar.Length))
                : url.StartsWith("file://") ? url.Substring(7) : null;
            // A local file is read at once and is done on return in this stub, whereas Unity's WWW
            // loads it asynchronously.
            if (file != null)
            {
                if (File.Exists(file)) data = File.ReadAllBytes(file);
                else err = "Couldn't open file " + file;
                done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    var r = await http.GetAsync(url);
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { err = e.Message; }
                done = true;
            });
        }

        public bool isDone => done;
        public string error => err;
        public string text => data == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public void Dispose() { data = null; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    // A TextAsset from {dataPath}/Resources; a GameObject from the prefabs the host registered.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(TextAsset))
            {
                string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return Engine.prefabs.TryGetValue(path, out var g) && g != null && systemTypeInstance.IsInstanceOfType(g) ? g : null;
        }
    }
}
