// Stand-in for the Unity engine's platform services: Application, Screen, Input, PlayerPrefs, Debug, Resources, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { ChineseSimplified, ChineseTraditional, English, French, German, Italian, Japanese, Korean, Spanish, Chinese, Unknown }
    public enum KeyCode { None, Escape, Space, Return }

    public static class Application
    {
        public static event Action quitting;
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".catgame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// Platform, editor flag, version, identifier and system language are fixed values here,
        /// whatever machine runs the code; Unity reports the real build and device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.game.cat"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability
        {
            get
            {
                // Reachability depends only on whether the GAME_SERVER environment variable is
                // set, not on any network check as in Unity.
                return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER"))
                    ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Quit only logs and raises quitting: the process keeps running and PlayerPrefs are not
        /// written, whereas Unity closes the player and saves preferences on quit.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size and dpi are fixed to a 1080 by 1920 portrait screen at 440 dpi, unlike
        /// Unity's real display values.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 440f; } }
        public static int sleepTimeout { get; set; }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Input
    {
        /// <summary>
        /// No input ever arrives: touchCount is 0 and every button and key query returns false,
        /// while mousePosition can be set, which Unity's read-only property does not allow.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
    }

    public static class Debug
    {
        /// <summary>
        /// A debug build is always reported, unlike Unity, where this depends on how the player was
        /// built.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
        public static void LogException(Exception e, Object context) { LogException(e); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store _store;
        static string _file;

        static Store Data
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_store == null || file != _file)
                {
                    _file = file;
                    _store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) : new Store();
                }
                return _store;
            }
        }
        internal static void Reload() { _store = null; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value; }
        public static bool HasKey(string key) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { var d = Data; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }
        public static void DeleteAll() { var d = Data; d.ints.Clear(); d.floats.Clear(); d.strings.Clear(); }
        public static void Save() { File.WriteAllText(_file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Data)); }
    }

    public static class Resources
    {
        /// <summary>The game's Resources folder, beside the built game.</summary>
        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static string FindFile(string path)
        {
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            var file = FindFile(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                return SceneRule.LoadAsset(path, type);
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                return SceneRule.Prefab(path, type == typeof(GameObject) ? null : type);
            if (SceneRule.IsArt(type)) return SceneRule.Blank(type, Path.GetFileName(path));
            return null;
        }
        /// <summary>
        /// LoadAll always returns an empty array here, while Unity loads every asset of the type
        /// under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        /// <summary>Every live object of the type, inactive ones included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var gos = PlayerLoop.Objects.Where(g => !g._destroyed && !g._isAsset);
            if (type == typeof(GameObject)) return gos.ToArray();
            return gos.SelectMany(g => g._components).Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }
        public static void UnloadUnusedAssets() { }
    }

    public static class JsonUtility
    {
        sealed class Fields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var list = new List<MemberInfo>();
                // Fields holding Unity objects are left out entirely; Unity's JsonUtility writes
                // them as instance-id references.
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    list.InsertRange(0, bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(SceneRule.IsSerialized).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonContract CreateContract(Type objectType)
            {
                // Dictionaries are written as JSON objects here, while Unity's JsonUtility does
                // not serialize dictionaries at all.
                if (objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return CreateObjectContract(objectType);
                var c = base.CreateContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }
        static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new Fields(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, _settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (type.IsArray || type.IsPrimitive || type == typeof(string)) throw new ArgumentException("JSON must represent an object type.");
            if (string.IsNullOrWhiteSpace(json)) return null;
            try { return JsonConvert.DeserializeObject(json, type, _settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try { JsonConvert.PopulateObject(json, objectToOverwrite, _settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
}
