// Stands in for the game's servers on loopback: the /app API (XXTEA Base64 JSON), the config CDN and the switch service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using Xxtea;

namespace GameServer;

// Each instance keeps its own state in memory. Start it, point GAME_SERVER at BaseUrl, Stop or Dispose it when done.
public partial class Server : IDisposable
{
    // The key HClientManager encrypts with.
    public const string XxteaKey = "XXTEA_KEY_PLACEHOLDER";

    private readonly object _lock = new object();
    private HttpListener _listener;
    private readonly Dictionary<string, string> _settings = new Dictionary<string, string> { { "GuildEnable", "1" }, { "login_enable", "1" }, { "login_chapter", "1" }, { "GuildOpenLimiteCatLv", "1" }, { "GuildCreateLimiteCatLv", "1" }, { "GuildCreateStar", "0" }, { "GuildCreateGold", "0" } };
    private readonly SortedDictionary<string, string> _configs = new(StringComparer.Ordinal);
    private int _configVersion;
    private readonly List<KeyValuePair<string, bool>> _switches = new();
    private readonly Dictionary<string, string> _switchExt = new();

    public Server()
    {
        _InitRoutes();
        SetSwitch("isShareEnable", true, string.Empty);
    }

    // Such as http://127.0.0.1:5081, without a trailing slash; null until started.
    public string BaseUrl { get; private set; }

    public int Port { get; private set; }

    // Listens on 127.0.0.1; port 0 picks a free port. Returns BaseUrl.
    public string Start(int port = 0)
    {
        for (int attempt = 0; _listener == null; attempt++)
        {
            int p = port != 0 ? port : _FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException)
            {
                listener.Close();
                if (port != 0 || attempt >= 5) throw;
                continue;
            }
            _listener = listener;
            Port = p;
            BaseUrl = "http://127.0.0.1:" + p;
            Task.Run(() => _Loop(listener));
        }
        return BaseUrl;
    }

    public void Stop()
    {
        var listener = _listener;
        _listener = null;
        if (listener != null) listener.Close();
    }

    public void Dispose() => Stop();

    // A setting answered by /app/Game/Config (HOSManager), such as GuildEnable.
    public void SetSetting(string key, string value)
    {
        lock (_lock) _settings[key] = value;
    }

    // Publishes a config file on the CDN; each call raises the version in ResVersion.json.
    public void PutConfig(string fileName, string text)
    {
        lock (_lock)
        {
            _configs[fileName] = text;
            _configVersion++;
        }
    }

    // A feature switch answered by /querySwitch (HSwitchManager); on is status 0.
    public void SetSwitch(string key, bool on, string ext)
    {
        lock (_lock)
        {
            _switches.RemoveAll(it => it.Key == key);
            _switches.Add(new KeyValuePair<string, bool>(key, on));
            _switchExt[key] = ext ?? string.Empty;
        }
    }

    private static int _FreePort()
    {
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        return port;
    }

    private async Task _Loop(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => _Handle(context));
        }
    }

    // /app/* answers encrypted CmdDown JSON; /config/* and /querySwitch answer plain JSON.
    private void _Handle(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = context.Request.Url.AbsolutePath;
            var query = context.Request.QueryString;
            string text = path.StartsWith("/app/", StringComparison.Ordinal) ? _Api(path, body)
                : path.StartsWith("/config/", StringComparison.Ordinal) ? _Cdn(path)
                : path == "/querySwitch" ? _QuerySwitch(query["game_id"], query["channel"]) : null;
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "refused");
            response.StatusCode = text != null ? 200 : path == "/querySwitch" ? 400 : 404;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("GameServer: " + e.Message);
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    // A body that does not decrypt to a JSON object gets code 1; an unknown path gets null (404).
    private string _Api(string path, string body)
    {
        if (!_IsRoute(path)) return null;
        JsonData up = null;
        try { up = JsonMapper.ToObject(XXTEAUtils.DecryptBase64StringToString(body.Trim(), XxteaKey)); } catch (Exception) { }
        JsonData down;
        lock (_lock)
        {
            down = up != null && up.IsObject ? _Dispatch(path, new Req(up)) : _Down(1, "Bad request.", null);
        }
        return XXTEAUtils.EncryptToBase64String(down.ToJson(), XxteaKey);
    }

    // /config/{app version}/{file}; ResVersion.json lists the published files and their version.
    private string _Cdn(string path)
    {
        string[] parts = path.Split('/');
        if (parts.Length != 4) return null;
        string text;
        lock (_lock)
        {
            if (parts[3] == "ResVersion.json") return O("version", _configVersion, "configs", _configs.Keys).ToJson();
            return _configs.TryGetValue(parts[3], out text) ? text : null;
        }
    }

    private string _QuerySwitch(string gameId, string channel)
    {
        if (string.IsNullOrEmpty(gameId) || channel == null) return null;
        var list = new List<JsonData>();
        lock (_lock)
        {
            foreach (var it in _switches) list.Add(O("event_name", it.Key, "status", it.Value ? 0 : 1, "event_ext", _switchExt[it.Key]));
        }
        return J(list).ToJson();
    }

    private static JsonData _Down(int code, string msg, JsonData data) => O("code", code, "msg", msg, "data", data);

    private static JsonData _Ok(JsonData data) => O("code", 0, "msg", string.Empty, "data", data);

    // A JSON object from key, value pairs.
    private static JsonData O(params object[] kv)
    {
        var o = new JsonData();
        o.SetJsonType(JsonType.Object);
        for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = J(kv[i + 1]);
        return o;
    }

    // A JSON value from a JsonData, a string, a number, a bool, a dictionary or a list.
    private static JsonData J(object v)
    {
        if (v == null || v is JsonData) return (JsonData)v;
        if (v is string || v is int || v is long || v is double || v is bool) return new JsonData(v);
        var a = new JsonData();
        if (v is IDictionary)
        {
            a.SetJsonType(JsonType.Object);
            foreach (DictionaryEntry it in (IDictionary)v) a[(string)it.Key] = J(it.Value);
            return a;
        }
        a.SetJsonType(JsonType.Array);
        foreach (object it in (IEnumerable)v) a.Add(J(it));
        return a;
    }

    // Reads the fields of a request, whatever JSON type the client wrote them as.
    private class Req
    {
        private readonly JsonData _data;

        public Req(JsonData data)
        {
            _data = data;
        }

        public bool Has(string key) => _data.ContainsKey(key) && _data[key] != null;

        public string S(string key)
        {
            if (!Has(key)) return null;
            return _data[key].IsString ? (string)_data[key] : _data[key].ToString();
        }

        public long L(string key)
        {
            if (!Has(key)) return 0;
            var v = _data[key];
            if (v.IsInt) return (int)v;
            if (v.IsLong) return (long)v;
            if (v.IsDouble) return (long)(double)v;
            long result;
            return long.TryParse(S(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public int I(string key) => (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, L(key)));
    }
}
