// Stand-in for the Unity player: creates each scene's root objects, steps frames and takes typed commands.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Player
{
    public const float Frame = 1f / 60f;

    /// <summary>The root objects each scene held: scene 0 the title, scene 1 the game.</summary>
    public static readonly string[][] SceneRoots =
    {
        new[] { "HUnityCallbacks", "SplashScreen", "Title" },
        new[] { "GameSystem", "SpawnBox", "MenuButton", "GuildUIMenuRoot", "UIRedBag", "UINetEarned", "PopupNewCat", "PopupTutorial",
            "PopupShop", "CatObjectGroup", "HCanvasShare", "HBusinessHomeUI", "HBusinessShopHomeUI", "HApartmentHomeUI", "HBusinessSceneGroup", "HApartmentSceneGroup" },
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

    /// <summary>The live component of a game class, active ones first; "Class[n]" is the n-th of them (from 0), as a tap on one of several in the scene.</summary>
    public static Component Find(string className)
    {
        int n = 0, at = className.IndexOf('[');
        if (at > 0) { n = int.Parse(className.Substring(at + 1).TrimEnd(']')); className = className.Substring(0, at); }
        var type = FindType(className) ?? throw new ArgumentException("No class " + className);
        return Resources.FindObjectsOfTypeAll(type).Cast<Component>().OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ElementAtOrDefault(n);
    }

    /// <summary>Taps a Button field's onClick, or calls a method with the argument, as a button bound to it would.</summary>
    public static object Tap(string target, string arg = null)
    {
        // Class.member, or Class.field.member for a member of a part the component holds.
        var path = target.Split('.');
        object comp = Find(path[0]) ?? throw new ArgumentException("No live " + path[0]);
        var member = path[path.Length - 1];
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        for (int i = 1; i < path.Length - 1; i++)
        {
            FieldInfo part = null;
            for (var t = comp.GetType(); t != null && part == null; t = t.BaseType) part = t.GetField(path[i], all | BindingFlags.DeclaredOnly);
            comp = part?.GetValue(comp) ?? throw new ArgumentException("No " + path[i] + " in " + target);
        }
        for (var t = comp.GetType(); t != null; t = t.BaseType)
        {
            var field = t.GetField(member, all | BindingFlags.DeclaredOnly);
            if (field == null) continue;
            var value = field.GetValue(comp);
            var onClick = value?.GetType().GetProperty("onClick")?.GetValue(value) ?? value?.GetType().GetField("onClick")?.GetValue(value);
            var go = value as GameObject ?? (value as Component)?.gameObject;
            if (onClick == null && go == null) throw new ArgumentException(target + " is not a button");
            // A hidden object, or one whose graphics all let touches through, is not hit.
            var graphics = go?.GetComponents<UnityEngine.UI.Graphic>();
            if (onClick == null && (!go.activeSelf || graphics.Length > 0 && graphics.All(g => !g.raycastTarget))
                || value is UnityEngine.UI.Selectable button && (!button.interactable || !button.enabled)) throw new ArgumentException(target + " takes no touch");
            onClick?.GetType().GetMethod("Invoke", Type.EmptyTypes).Invoke(onClick, null);
            if (go != null) Point(go);
            return null;
        }
        var methods = comp.GetType().GetMethods(all).Where(m => m.Name == member).ToArray();
        int given = arg == null ? 0 : 1;
        var method = methods.FirstOrDefault(m => m.GetParameters().Length == given)
            ?? methods.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= given && given <= m.GetParameters().Length)
            ?? throw new ArgumentException("No member " + target);
        var ps = method.GetParameters();
        var args = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
        object result;
        try { result = method.Invoke(method.IsStatic ? null : comp, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        if (result is IEnumerator e2 && comp is MonoBehaviour mb) mb.StartCoroutine(e2);
        return result;
    }

    /// <summary>A touch on a UI object as the event system sends it: pointer down, up and click to each handler on the object.</summary>
    static void Point(GameObject go)
    {
        var data = new PointerEventData(EventSystem.current) { pointerPress = go };
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
    }

    /// <summary>The active object at a path: its first name anywhere in the scene, the rest its children.</summary>
    public static GameObject FindPath(string path)
    {
        var parts = path.Split('/');
        var t = GameObject.Find(parts[0])?.transform;
        foreach (var part in parts.Skip(1))
            t = t == null ? null : t.Cast<Transform>().FirstOrDefault(c => c.name == part && c.gameObject.activeInHierarchy);
        return t?.gameObject ?? throw new ArgumentException("No object " + path);
    }

    /// <summary>A mouse press on what lies at a path (the first object there with OnMouse handlers, as over its collider),
    /// moved onto the object at another path before release.</summary>
    public static void Press(string path, string to = null)
    {
        var at = FindPath(path);
        var end = to == null ? at : FindPath(to);
        var mouse = new[] { "OnMouseDown", "OnMouseDrag", "OnMouseUp" };
        var hit = at.GetComponentsInChildren<MonoBehaviour>().FirstOrDefault(c => mouse.Any(m => c.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null))
            ?? throw new ArgumentException("Nothing to press at " + path);
        Input.mousePosition = Camera.main.WorldToScreenPoint(at.transform.position);
        hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        PlayerLoop.Step(Frame);
        Input.mousePosition = Camera.main.WorldToScreenPoint(end.transform.position);
        if (hit != null) hit.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
        PlayerLoop.Step(Frame);
        if (hit != null) hit.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        if (hit != null && end == at) hit.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The app going to the background (true) or back to the front (false), as Unity tells every object.</summary>
    public static void Pause(bool pause)
    {
        if (pause) { PlayerLoop.Broadcast("OnApplicationFocus", false); PlayerLoop.Broadcast("OnApplicationPause", true); }
        else { PlayerLoop.Broadcast("OnApplicationPause", false); PlayerLoop.Broadcast("OnApplicationFocus", true); }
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
                    case "press": Press(words[1], words.Length > 2 ? words[2] : null); PlayerLoop.Step(Frame); break;
                    case "pause": Pause(true); PlayerLoop.Step(Frame); break;
                    case "resume": Pause(false); PlayerLoop.Step(Frame); break;
                    case "wait": Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "show": Console.WriteLine(Show(words[1])); break;
                    case "quit": quitting = true; break;
                    default: Console.WriteLine("commands: tap Class.member [arg] | press PATH [TO] | wait SECONDS | show Class | pause | resume | quit"); break;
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
