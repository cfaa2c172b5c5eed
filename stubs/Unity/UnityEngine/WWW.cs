// Stand-in for UnityEngine.WWW and WWWForm (and the HTTP transport UnityWebRequest shares): real
// HTTP on a background thread. Every http(s) request goes to the setting GAME_SERVER (default
// http://127.0.0.1:5080) with its path and query kept and its own host in X-Original-Host;
// file:// URLs and bare paths read local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Web;

namespace UnityEngine
{
    /// <summary>One request, run on its own background thread; done is set last.</summary>
    internal sealed class WebJob
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool done, aborted;
        volatile float progress;
        internal byte[] data;
        internal string error;   // null on success
        internal string reason;  // HTTP reason phrase when the status is not 2xx
        internal long code;
        internal bool networkError;
        internal bool IsDone => done;
        internal float Progress => progress;

        internal static string Server
        {
            get { var s = Environment.GetEnvironmentVariable("GAME_SERVER"); return (string.IsNullOrEmpty(s) ? "http://127.0.0.1:5080" : s).TrimEnd('/'); }
        }

        internal static bool IsHttp(string url) =>
            url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

        internal static string LocalPath(string url)
        {
            if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return url;
            string p = url.Substring(5).TrimStart('/');
            return p.Length > 1 && p[1] == ':' ? p : "/" + p; // file:///C:/x or file:///home/x
        }

        /// <summary>Starts at once; <paramref name="finished"/> runs on the background thread when done.</summary>
        internal WebJob(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds, Action finished = null)
        {
            new Thread(() => Run(url, method, body, headers, timeoutSeconds, finished)) { IsBackground = true, Name = "WWW " + url }.Start();
        }

        internal void Abort() { if (!done) { aborted = true; cts.Cancel(); } }

        void Run(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds, Action finished)
        {
            try
            {
                if (!IsHttp(url)) { data = File.ReadAllBytes(LocalPath(url)); code = 200; return; }
                var uri = new Uri(url);
                var req = new HttpRequestMessage(new HttpMethod(method), Server + uri.PathAndQuery);
                req.Headers.TryAddWithoutValidation("X-Original-Host", uri.Authority);
                if (body != null) req.Content = new ByteArrayContent(body);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                if (timeoutSeconds > 0) cts.CancelAfter(timeoutSeconds * 1000);
                using (var resp = client.Send(req, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                using (var s = resp.Content.ReadAsStream(cts.Token))
                {
                    code = (int)resp.StatusCode;
                    long total = resp.Content.Headers.ContentLength ?? -1;
                    var ms = new MemoryStream();
                    var buf = new byte[81920];
                    for (int n; (n = s.Read(buf, 0, buf.Length)) > 0;)
                    {
                        ms.Write(buf, 0, n);
                        if (total > 0) progress = Math.Min(0.99f, ms.Length / (float)total);
                    }
                    data = ms.ToArray();
                    if (!resp.IsSuccessStatusCode) { reason = resp.ReasonPhrase; error = code + " " + reason; }
                }
            }
            catch (OperationCanceledException) { networkError = true; error = aborted ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException) { networkError = true; error = "Cannot connect to destination host"; }
            catch (Exception ex) // a background thread must not throw: every failure becomes the error text
            {
                networkError = true;
                error = ex is ArgumentException || ex is UriFormatException ? "Malformed URL"
                    : "Cannot connect to destination host" + (IsHttp(url) ? "" : ": " + ex.Message);
            }
            finally
            {
                progress = 1f;
                done = true;
                try { finished?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    /// <summary>
    /// Only four of Unity's AudioType members are declared, with Unity's values.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebJob job;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            job = new WebJob(url, postData == null ? "GET" : "POST", postData, headers, 0);
        }

        public string url { get; }
        public bool isDone => job.IsDone;
        public float progress => job.Progress;
        public override bool keepWaiting => !job.IsDone;
        public string error => job.IsDone ? job.error : null;
        public byte[] bytes => job.IsDone ? job.data ?? new byte[0] : new byte[0];
        public string text => Assets.Text(bytes);

        /// <summary>A new texture from the downloaded image (Texture2D.LoadImage).</summary>
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }
        public AssetBundle assetBundle => bundle ??= job.IsDone ? AssetBundle.FromBytes(bytes, Path.GetFileName(url)) : null;

        public AudioClip GetAudioClip() => GetAudioClip(true, false, AudioType.UNKNOWN);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            // threeD and stream are ignored here, and only MPEG among the audio types changes the
            // format passed on.
            string path = UrlPath(url);
            return Assets.Clip(Path.GetFileNameWithoutExtension(path), bytes, audioType == AudioType.MPEG ? "MPEG" : Path.GetExtension(path).ToLowerInvariant());
        }
        static string UrlPath(string u) => WebJob.IsHttp(u) && Uri.TryCreate(u, UriKind.Absolute, out var uri) ? uri.AbsolutePath : u ?? "";

        /// <summary>Downloads every time: the stand-in keeps no bundle cache.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public void Dispose() => job.Abort();
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        bool hasFiles;
        readonly string boundary = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e)
            => fields.Add((fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"" + e.WebName + "\""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        /// <summary>Unity's defaults: file name "file.dat"; image/png when the data starts with the PNG signature.</summary>
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            contents ??= new byte[0];
            bool png = contents.Length >= 8 && contents.Take(8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            hasFiles = true;
            fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? (png ? "image/png" : "application/octet-stream")));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", hasFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" }
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void Put(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                for (int i = 0; i < fields.Count; i++)
                {
                    var f = fields[i];
                    if (!hasFiles)
                    {
                        if (i > 0) Put("&");
                        Put(HttpUtility.UrlEncode(f.name, Encoding.UTF8) + "=");
                        var v = HttpUtility.UrlEncodeToBytes(f.value);
                        ms.Write(v, 0, v.Length);
                        continue;
                    }
                    Put("--" + boundary + "\r\nContent-Type: " + f.mime + "\r\nContent-disposition: form-data; name=\"" + f.name + "\""
                        + (f.file != null ? "; filename=\"" + f.file + "\"" : "") + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    Put("\r\n");
                }
                if (hasFiles) Put("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
