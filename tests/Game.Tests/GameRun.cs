using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts the game as the player stand-in does, in a fresh data folder; Restart keeps the folder, as a new launch would.</summary>
public sealed class GameRun : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "catgame-test-" + Guid.NewGuid().ToString("N"));
    GameServer.Server _server;
    static string _lastDir;
    static readonly System.Collections.Generic.Dictionary<FieldInfo, object> _initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();

    public GameRun(bool online = false)
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        if (online)
        {
            _server = new GameServer.Server();
            Environment.SetEnvironmentVariable("GAME_SERVER", _server.Start());
        }
        else Environment.SetEnvironmentVariable("GAME_SERVER", null);
        Launch();
    }

    public GameServer.Server Server { get { return _server; } }

    /// <summary>Clears the engine and the game's static singletons, then launches scene 0 and waits for the game scene.</summary>
    public void Launch()
    {
        PlayerLoop.Reset();
        // A new process starts with empty statics: singletons gone, static tables and lists empty.
        foreach (var t in typeof(HTabel<>).Assembly.GetTypes())
        {
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(Singleton<>) || b.GetGenericTypeDefinition() == typeof(SingletonMono<>)))
                    b.GetProperty("Instance").SetValue(null, null);
            if (t.IsGenericTypeDefinition) continue;
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral) continue;
                var v = f.GetValue(null);
                if (v is System.Collections.IDictionary d) d.Clear();
                else if (v is System.Collections.IList l && !l.IsFixedSize) l.Clear();
                else if (!f.IsInitOnly && !t.Name.StartsWith("<") && f.FieldType.IsValueType)
                {
                    // Plain values (flags, counters) go back to what they held when first seen.
                    if (_initial.TryGetValue(f, out var first)) f.SetValue(null, first);
                    else _initial[f] = v;
                }
                // A path in the last data folder points into this one.
                else if (!f.IsInitOnly && v is string path && _lastDir != null && path.StartsWith(_lastDir)) f.SetValue(null, DataDir + path.Substring(_lastDir.Length));
            }
        }
        _lastDir = DataDir;
        // The ad controller's single instance keeps when the last video ended, on a clock that restarts here.
        typeof(PrironorAdController).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(typeof(PrironorAdController), true));
        Player.Launch();
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().buildIndex == 0; i++) PlayerLoop.Step(Player.Frame);
        Player.Wait(1f);
    }

    public void Restart()
    {
        Player.Quit();
        Launch();
    }

    public void Dispose()
    {
        _server?.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
