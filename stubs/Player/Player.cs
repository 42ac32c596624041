// Stand-in for the Unity player: creates each scene's root objects, steps frames and takes typed commands.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    public const float Frame = 1f / 60f;

    /// <summary>The root objects each scene held: scene 0 the title, scene 1 the game.</summary>
    public static readonly string[][] SceneRoots =
    {
        new[] { "HUnityCallbacks", "SplashScreen", "Title" },
        new[] { "GameSystem", "SpawnBox", "MenuButton", "GuildUIMenuRoot", "UIRedBag", "UINetEarned", "PopupNewCat", "PopupTutorial",
            "PopupShop", "HCanvasShare", "DailyVideoHeartRewardButton", "DirectHeartButton", "HBusinessHomeUI", "HBusinessShopHomeUI", "HApartmentHomeUI", "HBusinessSceneGroup", "HApartmentSceneGroup" },
    };

    static Assembly Game { get { return typeof(HTabel<>).Assembly; } }

    public static Type FindType(string name) { return Game.GetType(name); }

    /// <summary>Loads scene 0 as the player does at launch, with each later scene's roots created on load.</summary>
    public static void Launch()
    {
        SceneManager.CreateRoots = CreateRoots;
        CreateRoots(0);
    }

    static void CreateRoots(int scene)
    {
        foreach (var name in SceneRoots[scene])
        {
            var type = FindType(name);
            if (type == null) { Debug.LogError("Scene " + scene + ": no class " + name); continue; }
            if (Resources.FindObjectsOfTypeAll(type).Length > 0) continue;
            new GameObject(name).AddComponent(type);
        }
    }

    /// <summary>Steps frames until the given game time has passed.</summary>
    public static void Wait(float seconds) { PlayerLoop.Run(seconds, Frame); }

    /// <summary>The live component of a game class, active ones first.</summary>
    public static Component Find(string className)
    {
        var type = FindType(className) ?? throw new ArgumentException("No class " + className);
        return (Component)UnityEngine.Object.FindObjectOfType(type)
            ?? (Component)Resources.FindObjectsOfTypeAll(type).FirstOrDefault();
    }

    /// <summary>Taps a Button field's onClick, or calls a method with the argument, as a button bound to it would.</summary>
    public static object Tap(string target, string arg = null)
    {
        int dot = target.LastIndexOf('.');
        var comp = Find(target.Substring(0, dot)) ?? throw new ArgumentException("No live " + target.Substring(0, dot));
        var member = target.Substring(dot + 1);
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        for (var t = comp.GetType(); t != null; t = t.BaseType)
        {
            var field = t.GetField(member, all | BindingFlags.DeclaredOnly);
            if (field == null) continue;
            var value = field.GetValue(comp);
            var onClick = value?.GetType().GetProperty("onClick")?.GetValue(value) ?? value?.GetType().GetField("onClick")?.GetValue(value);
            var go = value as GameObject ?? (value as Component)?.gameObject;
            // A hidden object of the scene takes no tap (a placeholder prefab, whose state the scene held, does).
            if (go != null && !go.activeInHierarchy && Resources.FindObjectsOfTypeAll(typeof(GameObject)).Contains(go))
                throw new ArgumentException(target + " is not shown");
            if (onClick == null && go != null && go.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>().Length > 0)
            {
                // A pointer press and release on the object, as a finger tap sends them.
                var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerPress = go };
                foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>()) h.OnPointerDown(data);
                foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>()) h.OnPointerUp(data);
                foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>()) h.OnPointerClick(data);
                return null;
            }
            if (onClick == null) throw new ArgumentException(target + " is not a button");
            // A button that is disabled or not interactable ignores a tap, as Unity's does.
            if (value is Behaviour b && (!b.enabled || value.GetType().GetProperty("interactable")?.GetValue(value) is false))
                throw new ArgumentException(target + " is not interactable");
            onClick.GetType().GetMethod("Invoke", Type.EmptyTypes).Invoke(onClick, null);
            return null;
        }
        var methods = comp.GetType().GetMethods(all).Where(m => m.Name == member).ToArray();
        var method = methods.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1))
            ?? methods.FirstOrDefault(m => m.GetParameters().All(p => p.IsOptional) || m.GetParameters().Skip(1).All(p => p.IsOptional))
            ?? throw new ArgumentException("No member " + target);
        var ps = method.GetParameters();
        var args = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
        object result;
        try { result = method.Invoke(method.IsStatic ? null : comp, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        if (result is IEnumerator e2 && comp is MonoBehaviour mb) mb.StartCoroutine(e2);
        return result;
    }

    static object Convert(string arg, Type type)
    {
        if (type == typeof(string)) return arg;
        if (type.IsEnum) return int.TryParse(arg, out var n) ? Enum.ToObject(type, n) : Enum.Parse(type, arg);
        return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Each Text under the component's object: its path and text.</summary>
    public static string Show(string className)
    {
        var comp = Find(className) ?? throw new ArgumentException("No live " + className);
        var textType = Type.GetType("UnityEngine.UI.Text, UnityEngine");
        var lines = comp.GetComponentsInChildren<Component>(true).Where(c => textType.IsInstanceOfType(c))
            .Select(c => Path(c.transform, comp.transform) + ": " + textType.GetProperty("text").GetValue(c));
        return string.Join("\n", lines);
    }

    static string Path(Transform t, Transform root)
    {
        var path = t.name;
        while (t != root && t.parent != null) { t = t.parent; path = t.name + "/" + path; }
        return path;
    }

    /// <summary>What Unity does when the application quits: OnApplicationQuit everywhere, then PlayerPrefs saved.</summary>
    public static void Quit()
    {
        PlayerLoop.Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    public static int Main(string[] argv)
    {
        bool quitting = false;
        Application.quitting += () => quitting = true;
        GameServer.Server server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
        {
            server = new GameServer.Server();
            Environment.SetEnvironmentVariable("GAME_SERVER", server.Start());
        }
        Launch();
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().buildIndex == 0; i++) PlayerLoop.Step(Frame);
        Wait(1f);
        Console.WriteLine("> ready");
        string line;
        while (!quitting && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                switch (words[0])
                {
                    case "tap": Tap(words[1], words.Length > 2 ? words[2] : null); PlayerLoop.Step(Frame); break;
                    case "wait": Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "show": Console.WriteLine(Show(words[1])); break;
                    case "quit": quitting = true; break;
                    default: Console.WriteLine("commands: tap Class.member [arg] | wait SECONDS | show Class | quit"); break;
                }
            }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            Console.WriteLine("> ok");
        }
        Quit();
        server?.Stop();
        return 0;
    }
}
