// Stand-in for the Unity player: creates each scene's root objects, steps frames and takes typed commands.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Player
{
    public const float Frame = 1f / 60f;

    /// <summary>The root objects each scene held: scene 0 the title, scene 1 the game.</summary>
    public static readonly string[][] SceneRoots =
    {
        new[] { "HUnityCallbacks", "SplashScreen", "Title" },
        new[] { "GameSystem", "SpawnBox", "MenuButton", "GuildUIMenuRoot", "UIRedBag", "UINetEarned", "PopupNewCat", "PopupTutorial",
            "PopupShop", "CatObjectGroup", "HCanvasShare", "DailyVideoHeartRewardButton", "DirectHeartButton", "HBoardHomeUI", "HBusinessHomeUI", "HBusinessShopHomeUI",
            "HApartmentHomeUI", "HApartmentSceneGroup", "HBusinessSceneGroup", "HApartmentMenuButton", "ToBeContinueButton",
            "HUserProfileButton", "NotificationManager", "OpenVerifyIDPanel" },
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

    /// <summary>
    /// The live component of a game class: of the active ones the one drawn on top. "Class[n]" is the n-th of them (from 0,
    /// active ones first), "Class:name" the one on the object of that name, "Class:#n" the n-th in creation order.
    /// </summary>
    public static Component Find(string className)
    {
        int at = className.IndexOf('['), colon = className.IndexOf(':');
        int cut = at > 0 ? at : colon > 0 ? colon : className.Length;
        var type = FindType(className.Substring(0, cut)) ?? throw new ArgumentException("No class " + className);
        var all = Resources.FindObjectsOfTypeAll(type).Cast<Component>().ToArray();
        if (at > 0) return all.OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ElementAtOrDefault(int.Parse(className.Substring(at + 1).TrimEnd(']')));
        if (colon > 0)
        {
            var name = className.Substring(colon + 1);
            if (name.StartsWith("#")) return all.ElementAtOrDefault(int.Parse(name.Substring(1)));
            var named = all.Where(c => c.gameObject.name == name);
            return named.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? named.FirstOrDefault();
        }
        return all.Where(c => c.gameObject.activeInHierarchy).OrderByDescending(c => DrawOrder(c.transform), StringComparer.Ordinal).FirstOrDefault()
            ?? all.FirstOrDefault();
    }

    // Sibling indices from the root: a later one is drawn over an earlier one.
    static string DrawOrder(Transform t)
    {
        var key = "";
        for (; t.parent != null; t = t.parent) key = t.GetSiblingIndex().ToString("D5") + "/" + key;
        return key;
    }

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

    /// <summary>
    /// Class.member [arg]: a method called with the argument; or a part the component holds (a field or property, through
    /// further .names, [i] or .i list indices): a button tapped, the argument typed into an input field, or an object
    /// touched (pointer down, up and click to its handlers), as a finger on the screen would.
    /// </summary>
    public static object Tap(string target, string arg = null)
    {
        // A touch lands in a frame: what the last one showed has started by then.
        PlayerLoop.Step(Frame);
        var parts = target.Split('.');
        object obj = Find(parts[0]) ?? throw new ArgumentException("No live " + parts[0]);
        for (int i = 1; i < parts.Length; i++)
        {
            var part = parts[i];
            if (i == parts.Length - 1 && obj.GetType().GetMethods(All).Any(m => m.Name == part))
            {
                // A button bound in the scene sits on what is shown: the component's object, and a popup's MainGroup.
                var shown = obj is Component c && c.gameObject.activeInHierarchy
                    && !(obj.GetType().GetField("MainGroup", All) is FieldInfo main && main.GetValue(obj) is GameObject group && !group.activeInHierarchy);
                if (obj is Component && !shown) throw new ArgumentException(target + " is not shown");
                // A method the scene bound to buttons is reached through one of them that is shown.
                var bound = Resources.FindObjectsOfTypeAll(typeof(Button)).Cast<Button>().Where(b => BindsTo(b, obj, part)).ToArray();
                if (bound.Length > 0 && !bound.Any(b => b.gameObject.activeInHierarchy)) throw new ArgumentException(target + " is not shown");
                return Call(obj, part, arg);
            }
            obj = Member(obj, part) ?? throw new ArgumentException("No " + string.Join(".", parts, 0, i + 1));
        }
        Touch(obj, target, arg);
        return null;
    }

    static bool BindsTo(Button button, object target, string method)
    {
        for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++)
            if (button.onClick.GetPersistentTarget(i) == (UnityEngine.Object)target && button.onClick.GetPersistentMethodName(i) == method) return true;
        return false;
    }

    static object Member(object obj, string part)
    {
        if (int.TryParse(part, out var index)) return obj is IList l && index < l.Count ? l[index] : null;
        int br = part.IndexOf('[');
        var name = br < 0 ? part : part.Substring(0, br);
        FieldInfo f = null;
        for (var t = obj.GetType(); t != null && f == null; t = t.BaseType) f = t.GetField(name, All | BindingFlags.DeclaredOnly);
        var p = f == null ? obj.GetType().GetProperty(name, All) : null;
        var value = f != null ? f.GetValue(obj) : p?.GetValue(obj);
        if (br >= 0 && value is IList list) value = list[int.Parse(part.Substring(br + 1).TrimEnd(']'))];
        return value;
    }

    static object Call(object obj, string member, string arg)
    {
        var methods = obj.GetType().GetMethods(All).Where(m => m.Name == member).ToArray();
        int given = arg == null ? 0 : 1;
        var method = methods.FirstOrDefault(m => m.GetParameters().Length == given)
            ?? methods.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= given && given <= m.GetParameters().Length)
            ?? methods.FirstOrDefault(m => given <= m.GetParameters().Length)
            ?? throw new ArgumentException("No member " + member);
        var ps = method.GetParameters();
        // Arguments not given are their defaults (null for an event's data).
        var args = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType)
            : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        object result;
        try { result = method.Invoke(method.IsStatic ? null : obj, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        if (result is IEnumerator e2 && obj is MonoBehaviour mb) mb.StartCoroutine(e2);
        return result;
    }

    static void Touch(object value, string target, string arg)
    {
        var go = value as GameObject ?? (value as Component)?.gameObject ?? throw new ArgumentException(target + " is not a button");
        // An object that is hidden, under a hidden parent, or not in the scene takes no touch.
        if (!go.activeInHierarchy) throw new ArgumentException(target + " is not shown");
        if (arg != null && (value as InputField ?? go.GetComponents<InputField>().FirstOrDefault()) is InputField input)
        {
            // Typed in, then the edit ends.
            input.text = arg;
            input.onEndEdit.Invoke(arg);
            return;
        }
        // GetComponents: a placeholder prefab would add a missing component to answer GetComponent.
        var button = value as Button ?? go.GetComponents<Button>().FirstOrDefault();
        var handlers = go.GetComponents<IEventSystemHandler>();
        // Nothing on the object takes a touch: it does nothing.
        if (button == null && handlers.Length == 0) return;
        // A disabled or non-interactable button ignores the touch; other handlers on the object still get it.
        bool pressable = button != null && button.enabled && button.interactable;
        if (button != null && !pressable && handlers.Length == 0) throw new ArgumentException(target + " is not interactable");
        // Pointer events reach an object only through a graphic that takes raycasts.
        var graphics = go.GetComponents<Graphic>();
        if (!pressable && graphics.Length > 0 && graphics.All(g => !g.raycastTarget)) throw new ArgumentException(target + " takes no touch");
        if (pressable) button.onClick.Invoke();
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
            // Another player may join it by naming it in GAME_SERVER.
            Console.WriteLine("Game server: " + server.BaseUrl);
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
                    default: Console.WriteLine("commands: tap Class.member [arg] | press PATH [TO] | pause | resume | wait SECONDS | show Class | quit"); break;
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
