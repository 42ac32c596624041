// Stands in for Unity's WWW: HTTP GET and POST of bytes through HttpClient, sent to GAME_SERVER when set, and file:// reads.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A download that coroutines can yield on; isDone is set once the reply is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static int _inFlight;
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;
        Texture2D _texture;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            // A file read, or a URL this stub refuses, finishes inside the constructor, so isDone
            // is already true on return, unlike Unity, where it finishes on a later frame.
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url)) ReadFile(url);
            else if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) Finish(null, "Unsupported URL: " + url);
            else
            {
                var server = Environment.GetEnvironmentVariable("GAME_SERVER");
                if (string.IsNullOrEmpty(server)) Finish(null, "Cannot resolve destination host: offline");
                else
                {
                    System.Threading.Interlocked.Increment(ref _inFlight);
                    // Only the path and query of the URL are kept; its host is replaced by the
                    // GAME_SERVER address, unlike Unity, which contacts the URL's own host.
                    _ = Fetch(server.TrimEnd('/') + new Uri(url).PathAndQuery, postData);
                }
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Unity reports fractional progress while downloading; here it is only 0 until done, then
        /// 1.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Texture2D texture
        {
            get
            {
                if (_texture == null && _done && _error == null)
                {
                    // A PNG keeps its size from its header; other data gives Unity's 8 x 8 error texture.
                    var b = _bytes;
                    bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                    _texture = png ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) : new Texture2D(8, 8);
                }
                return _texture;
            }
        }
        public override bool keepWaiting { get { return !_done; } }
        /// <summary>
        /// Dispose does nothing and a request in flight still completes, unlike Unity, where
        /// Dispose aborts the download.
        /// </summary>
        public void Dispose() { }

        void ReadFile(string url)
        {
            var path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(path.Substring(7));
                if (Path.DirectorySeparatorChar == '/') path = "/" + path.TrimStart('/');
                else path = path.TrimStart('/');
            }
            try { Finish(File.ReadAllBytes(path), null); }
            catch (Exception e) { Finish(null, "Cannot read " + path + ": " + e.Message); }
        }

        async Task Fetch(string target, byte[] postData)
        {
            try
            {
                HttpResponseMessage reply;
                if (postData == null) reply = await _http.GetAsync(target).ConfigureAwait(false);
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    reply = await _http.PostAsync(target, content).ConfigureAwait(false);
                }
                using (reply)
                {
                    var body = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Finish(body, reply.IsSuccessStatusCode ? null : (int)reply.StatusCode + " " + reply.ReasonPhrase);
                }
            }
            catch (Exception e) { Finish(null, e.Message); }
            finally { System.Threading.Interlocked.Decrement(ref _inFlight); }
        }

        /// <summary>For the host's frame stepping: waits up to the given time for requests in flight, as frames take real time.</summary>
        internal static void WaitInFlight(int milliseconds)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (_inFlight > 0 && DateTime.UtcNow < end) System.Threading.Thread.Sleep(1);
        }

        void Finish(byte[] body, string error)
        {
            _bytes = body ?? new byte[0];
            _error = error;
            _done = true;
        }
    }
}
