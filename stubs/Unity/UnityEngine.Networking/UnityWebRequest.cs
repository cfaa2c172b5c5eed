// Stand-in for UnityEngine.Networking.UnityWebRequest (Get, Post with a WWWForm, SendWebRequest):
// the same background HTTP and GAME_SERVER routing as the WWW stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        readonly string method;
        readonly byte[] body;
        readonly Dictionary<string, string> headers;
        WebJob job;

        UnityWebRequest(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            this.url = url; this.method = method; this.body = body; this.headers = headers;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData.data, formData.headers);

        public string url { get; set; }
        /// <summary>Seconds; 0 means no limit.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// This property is get-only in the stub, whereas Unity lets a different handler be
        /// assigned.
        /// </summary>
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => job != null && job.IsDone;
        public bool isNetworkError => isDone && job.networkError;
        public bool isHttpError => isDone && job.code >= 400;
        public string error => !isDone ? null : job.networkError ? job.error : job.code >= 400 ? "HTTP/1.1 " + job.code + " " + job.reason : null;

        /// <summary>Starts the request; the operation is done (and the body in downloadHandler) when it ends.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            // Each call here starts a new request, whereas Unity throws if the request has already
            // been sent.
            downloadHandler.job = job = new WebJob(url, method, body, headers, timeout, op.Complete);
            return op;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        internal WebJob job;
        public byte[] data => job != null && job.IsDone ? job.data : null;
        public string text => Assets.Text(data);
    }
}
