// Stand-in for the Unity engine (not Unity's code): UnityWebRequest over one shared HttpClient.
// SendWebRequest starts the HTTP task and returns at once; the completion fills the result and
// only then marks the request and its async operation done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result also has DataProcessingError, which this stub lacks and never reports.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.All,
            PooledConnectionLifetime = TimeSpan.FromMinutes(2),
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        static int pendingRequests;

        // Requests in flight; the player loop keeps game time from running ahead of wall-clock time while > 0.
        internal static int PendingRequests => Volatile.Read(ref pendingRequests);

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string urlValue;
        string methodValue;
        int timeoutValue;
        UploadHandler upload;
        DownloadHandler download;
        bool sent, disposed;
        volatile bool done, aborted;
        volatile int resultValue;
        volatile string errorValue;
        CancellationTokenSource cancel;

        public UnityWebRequest(string url, string method)
        {
            urlValue = url;
            methodValue = string.IsNullOrEmpty(method) ? "GET" : method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            byte[] body = formData?.data ?? Array.Empty<byte>();
            // Unity copies the form's own headers, so a form with binary fields goes out as
            // multipart/form-data; this stub always labels the body
            // application/x-www-form-urlencoded.
            request.uploadHandler = new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" };
            return request;
        }

        public string url { get => urlValue; set { CheckNotSent(); urlValue = value; } }
        // Seconds; 0 means no timeout.
        public int timeout { get => timeoutValue; set { CheckNotSent(); timeoutValue = Math.Max(0, value); } }
        public UploadHandler uploadHandler { get => upload; set { CheckNotSent(); upload = value; } }
        public DownloadHandler downloadHandler { get => download; set { CheckNotSent(); download = value; } }

        public Result result => (Result)resultValue;
        public string error => errorValue;

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name.");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value.");
            CheckNotSent();
            requestHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again.");
            sent = true;
            var operation = new UnityWebRequestAsyncOperation();
            Interlocked.Increment(ref pendingRequests);

            HttpRequestMessage message;
            try { message = BuildMessage(); }
            catch (Exception e) when (e is UriFormatException || e is FormatException || e is ArgumentException)
            {
                Finish(operation, Result.ConnectionError, "Malformed URL: " + e.Message);
                return operation;
            }
            if (message == null)
            {
                Finish(operation, Result.ConnectionError, "Cannot resolve destination host");
                return operation;
            }
            cancel = new CancellationTokenSource();
            if (timeoutValue > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutValue));
            _ = RunAsync(message, operation, cancel);
            return operation;
        }

        HttpRequestMessage BuildMessage()
        {
            if (!TryMakeUri(urlValue, out Uri uri)) return null;
            var message = new HttpRequestMessage(new HttpMethod(methodValue.ToUpperInvariant()), uri);
            if (upload != null)
            {
                var content = new ByteArrayContent(upload.payload ?? Array.Empty<byte>());
                string type = requestHeaders.TryGetValue("Content-Type", out string set) ? set : upload.contentType ?? "application/octet-stream";
                content.Headers.TryAddWithoutValidation("Content-Type", type);
                message.Content = content;
            }
            foreach (KeyValuePair<string, string> header in requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                if (message.Content != null && !header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        static bool TryMakeUri(string text, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(text)) return false;
            text = text.Trim();
            if (Uri.TryCreate(text, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return true;
            uri = null;
            return false;
        }

        async Task RunAsync(HttpRequestMessage message, UnityWebRequestAsyncOperation operation, CancellationTokenSource cts)
        {
            Result outcome;
            string errorText;
            try
            {
                using (message)
                using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    download?.Complete(body);
                    if (code >= 200 && code < 300) { outcome = Result.Success; errorText = null; }
                    else
                    {
                        outcome = Result.ProtocolError;
                        string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? ((HttpStatusCode)code).ToString() : response.ReasonPhrase;
                        errorText = $"HTTP/1.1 {code} {reason}";
                    }
                }
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                errorText = aborted ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                outcome = Result.ConnectionError;
                errorText = e.HttpRequestError switch
                {
                    HttpRequestError.NameResolutionError => "Cannot resolve destination host",
                    HttpRequestError.ConnectionError => "Cannot connect to destination host",
                    HttpRequestError.SecureConnectionError => "Unable to complete SSL connection",
                    _ => "Request failed: " + e.Message,
                };
            }
            catch (Exception e)
            {
                outcome = Result.ConnectionError;
                errorText = "Request failed: " + e.Message;
            }
            finally
            {
                cts.Dispose();
            }
            Finish(operation, outcome, errorText);
        }

        void Finish(UnityWebRequestAsyncOperation operation, Result outcome, string errorText)
        {
            errorValue = errorText;
            resultValue = (int)outcome;
            done = true;
            Thread.MemoryBarrier();
            operation.progress = 1f;
            operation.isDone = true;
            Interlocked.Decrement(ref pendingRequests);
        }

        void CheckNotSent()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be changed.");
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (sent && !done)
            {
                aborted = true;
                try { cancel?.Cancel(); } catch (ObjectDisposedException) { }
            }
            download?.Dispose();
            upload?.Dispose();
        }
    }
}
