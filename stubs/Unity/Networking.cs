// Stand-in for the Unity engine (no Unity here): web requests and forms, handed on to System.Net.Http.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Form fields, posted as application/x-www-form-urlencoded.
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        // The reply body (null until it is in).
        public string text { get; internal set; }
    }

    // Yielded by a coroutine: done when the reply is in.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest
    {
        private static readonly HttpClient Client = new HttpClient();
        private static int _inFlight;

        // Host API: requests sent and not yet answered, so a host running frames faster than real
        // time can let the replies in between frames.
        public static int InFlight => _inFlight;

        private readonly WWWForm _form;
        private volatile bool _done;
        private UnityWebRequestAsyncOperation _operation;

        private UnityWebRequest(string url, string method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            _form = form;
        }

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => _done;
        // Null on success; the transport error or "HTTP/1.1 <code> <reason>" otherwise.
        public string error { get; private set; }

        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST", form);

        // Starts the request in the background; the caller is not blocked.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation == null)
            {
                _operation = new UnityWebRequestAsyncOperation(this);
                Interlocked.Increment(ref _inFlight);
                Task.Run(RunAsync);
            }
            return _operation;
        }

        private async Task RunAsync()
        {
            try
            {
                var content = new FormUrlEncodedContent(_form != null ? _form.Fields : new List<KeyValuePair<string, string>>());
                using var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
                using HttpResponseMessage response = await Client.SendAsync(message).ConfigureAwait(false);
                downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            _done = true;
            Interlocked.Decrement(ref _inFlight);
        }
    }
}
