// Stand-in for the Unity engine, not Unity's code: time, input, screen, application, settings
// kept in a file, resources, scenes and the console, with values the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Engine services hold values the host sets or moves forward. Time changes only when advance
    /// is called. A key pressed or released reads as down or up until endFrame clears it.
    /// PlayerPrefs are read lazily from a tab-separated, escaped file and written back only by
    /// Save. Resources returns only TextAssets read from disk. Scene loading only logs an error.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            time += deltaTime;
        }
    }

    public enum KeyCode { None = 0, Tab = 9, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    // The host presses and releases keys (by Unity's names: "a", "left", "escape", ...) and moves
    // the mouse and touches; a key pressed or released counts as down or up for one frame.
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Count; } }

        public static void Press(string key) { if (held.Add(key)) down.Add(key); }
        public static void Release(string key) { if (held.Remove(key)) up.Add(key); }
        internal static void endFrame() { down.Clear(); up.Clear(); }

        static string keyName(KeyCode key) { return key.ToString().ToLowerInvariant(); }

        public static bool GetKey(string name) { return held.Contains(name); }
        public static bool GetKeyDown(string name) { return down.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(keyName(key)); }
        public static bool GetKeyUp(string name) { return up.Contains(name); }
        public static bool GetKeyUp(KeyCode key) { return GetKeyUp(keyName(key)); }
        /// <summary>
        /// An axis that was never set gives 0 here, whereas Unity throws an ArgumentException for
        /// an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 800;
        public static float dpi { get; set; } = 96;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, WindowsEditor, IPhonePlayer, Android,
        LinuxPlayer, LinuxEditor, WebGLPlayer, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, PSP2, PS4, PSM,
        XboxOne, SamsungTVPlayer, WiiU, tvOS, TizenPlayer
    }

    public static class Application
    {
        /// <summary>
        /// This is always true here, whereas Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This is fixed to LinuxPlayer whatever the host runs on, whereas Unity reports the real
        /// platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// This is settable here so the host can move the prefs file, whereas Unity's property is
        /// read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "racegame-player");

        // Ends the host's frame loop.
        public static void Quit() { PlayerLoop.quitRequested = true; }

        // No browser here: the address is logged.
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    // Kept in the file "playerprefs" under Application.persistentDataPath, one key a line.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs"); } }

        static Dictionary<string, string> prefs
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] kv = line.Split('\t');
                        if (kv.Length == 2) values[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
                    }
                return values;
            }
        }

        public static void SetInt(string key, int value) { prefs[key] = value.ToString(); }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v; int i; return prefs.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
        public static string GetString(string key, string defaultValue) { string v; return prefs.TryGetValue(key, out v) ? v : defaultValue; }

        /// <summary>
        /// Only this call writes the file, whereas Unity also saves prefs when the application
        /// quits and Quit here does not.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(file, prefs.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }

        // Forgets what was read, so the file is read again (a new run of the player).
        public static void Reload() { values = null; }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public override string ToString() { return text; }
    }

    // Serves TextAssets from the Resources folder beside the build (path plus .bytes or .txt);
    // prefabs, sprites and clips are engine content and load as null.
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in new[] { ".bytes", ".txt", "" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        /// <summary>
        /// This searches only GameObject.all and their components, whereas Unity's call also
        /// returns loaded assets and hidden objects.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            IEnumerable<Object> found = GameObject.all.Where(type.IsInstanceOfType).Cast<Object>()
                .Concat(GameObject.all.SelectMany(g => g.components).Where(type.IsInstanceOfType));
            Object[] list = found.ToArray();
            Array typed = Array.CreateInstance(type, list.Length);
            Array.Copy(list, typed, list.Length);
            return (Object[])typed;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// Both are always false, so any scene found by name reads as invalid and not loaded.
        /// </summary>
        public bool isLoaded { get { return false; } }
        public bool IsValid() { return false; }
    }

    // No scene is in the build: loading one logs it and gives nothing, as Unity does.
    public static class SceneManager
    {
        static void missing(string sceneName)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
        }

        public static void LoadScene(string sceneName) { missing(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { missing(sceneName); return null; }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Debug.LogError("Scene to unload is invalid");
            return null;
        }

        public static Scene GetSceneByName(string name) { return new Scene(); }
    }
}
