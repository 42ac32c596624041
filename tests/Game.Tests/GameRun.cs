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
    static string _previousDir, _firstDir;
    static readonly System.Collections.Generic.Dictionary<FieldInfo, object> _initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();
    bool _ownsServer;

    /// <summary>A server given is shared with other runs (other players' devices) and left running; files the device already holds are written by before.</summary>
    public GameRun(bool online = false, GameServer.Server server = null, Action<string> before = null)
    {
        Directory.CreateDirectory(DataDir);
        before?.Invoke(DataDir);
        _server = server;
        if (online && server == null)
        {
            _server = new GameServer.Server();
            _server.Start();
            _ownsServer = true;
        }
        Launch();
    }

    public GameServer.Server Server { get { return _server; } }

    /// <summary>Clears the engine and the game's static singletons, then launches scene 0 and waits for the game scene.</summary>
    public void Launch()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_SERVER", _server?.BaseUrl);
        PlayerLoop.Reset();
        // A new process starts with empty statics: singletons gone, static tables, lists and events empty.
        foreach (var t in typeof(HTabel<>).Assembly.GetTypes())
        {
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(Singleton<>) || b.GetGenericTypeDefinition() == typeof(SingletonMono<>)))
                    b.GetProperty("Instance").SetValue(null, null);
            if (t.IsGenericTypeDefinition) continue;
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral) continue;
                var v = f.GetValue(null);
                if (v is System.Collections.IDictionary d) d.Clear();
                else if (v is System.Collections.IList l && !l.IsFixedSize) l.Clear();
                else if (!f.IsInitOnly && !t.Name.StartsWith("<") && (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    // Plain values (flags, counters) and events go back to what they held when first seen; paths built
                    // from an earlier run's data folder point at this one.
                    if (_initial.TryGetValue(f, out var first)) f.SetValue(null, v = first);
                    else _initial[f] = v;
                    foreach (var dir in new[] { _firstDir, _previousDir })
                        if (v is string path && dir != null && path.StartsWith(dir)) { f.SetValue(null, DataDir + path.Substring(dir.Length)); break; }
                }
            }
        }
        // The ad controller is made once per process, with the type.
        typeof(PrironorAdController).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(typeof(PrironorAdController), true));
        _firstDir = _firstDir ?? DataDir;
        _previousDir = DataDir;
        Player.Launch();
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().buildIndex == 0; i++) PlayerLoop.Step(Player.Frame);
        Player.Wait(1f);
    }

    public void Restart()
    {
        Player.Quit();
        // What the quit sent reaches the server before the next launch asks it.
        PlayerLoop.Step(Player.Frame);
        Launch();
    }

    public void Dispose()
    {
        if (_ownsServer) _server.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
