// Stand-in for the Unity engine's UnityWebRequest and UnityWebRequestAsyncOperation: real HTTP through a shared HttpClient on a background task (stubs/UnityEngine.Networking).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        // Redirects are followed here, one by one, so that redirectLimit and the final url are known.
        private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false,
            UseCookies = false,
            AutomaticDecompression = DecompressionMethods.All
        })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();
        private Dictionary<string, string> _responseHeaders;
        private CancellationTokenSource _cancellation;
        private string _url;
        private bool _sent;
        private volatile bool _isDone;
        private volatile bool _aborted;
        private Result _result = Result.InProgress;
        private string _error;
        private long _responseCode;
        private string _reasonPhrase;
        private long _contentLength = -1;
        private long _downloadedBytes;

        public UnityWebRequest() : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method) : this(url, method, null, null)
        {
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            _url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? string.Empty)) { contentType = contentType };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" };
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? string.Empty));
        }

        // After the request, the address it ended at (following redirects).
        public string url
        {
            get { lock (_lock) { return _url; } }
            set
            {
                CheckNotSent();
                _url = value;
            }
        }

        public string method { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isDone
        {
            get { return _isDone; }
        }

        public bool isModifiable
        {
            get { return !_sent; }
        }

        public Result result
        {
            get { lock (_lock) { return _result; } }
        }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        public string error
        {
            get { lock (_lock) { return _error; } }
        }

        public long responseCode
        {
            get { lock (_lock) { return _responseCode; } }
        }

        public ulong downloadedBytes
        {
            get { return (ulong)Interlocked.Read(ref _downloadedBytes); }
        }

        public float downloadProgress
        {
            get
            {
                if (_isDone)
                {
                    return 1f;
                }
                long total = Interlocked.Read(ref _contentLength);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref _downloadedBytes) / total) : 0f;
            }
        }

        public float uploadProgress
        {
            // Jumps from 0 straight to 1 once response headers arrive or the request finishes,
            // where Unity reports the fraction of the body uploaded so far.
            get { return _isDone || _responseHeaders != null ? 1f : 0f; }
        }

        public void SetRequestHeader(string name, string value)
        {
            CheckNotSent();
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            }
            _requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return _requestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            lock (_lock)
            {
                string value;
                return _responseHeaders != null && _responseHeaders.TryGetValue(name, out value) ? value : null;
            }
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            lock (_lock)
            {
                return _responseHeaders != null ? new Dictionary<string, string>(_responseHeaders, StringComparer.OrdinalIgnoreCase) : null;
            }
        }

        internal string ReasonPhrase
        {
            get { lock (_lock) { return _reasonPhrase; } }
        }

        private void CheckNotSent()
        {
            if (_sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be changed");
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent. You cannot send it again");
            }
            _sent = true;
            _cancellation = new CancellationTokenSource();
            if (timeout > 0)
            {
                _cancellation.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation(this);
            Task.Run(() => RunAsync(_cancellation.Token));
            return operation;
        }

        public void Abort()
        {
            if (_isDone)
            {
                return;
            }
            _aborted = true;
            if (_cancellation != null)
            {
                _cancellation.Cancel();
            }
            else
            {
                Finish(Result.ConnectionError, "Request aborted");
            }
        }

        private async Task RunAsync(CancellationToken token)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(_url, UriKind.Absolute, out uri))
                {
                    Finish(Result.ConnectionError, "Malformed URL");
                    return;
                }
                string currentMethod = method ?? kHttpVerbGET;
                byte[] body = uploadHandler != null ? uploadHandler.data : null;
                int redirects = 0;
                while (true)
                {
                    using (HttpRequestMessage request = BuildRequest(uri, currentMethod, body))
                    using (HttpResponseMessage response = await s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        int status = (int)response.StatusCode;
                        Uri location = response.Headers.Location;
                        if (status >= 300 && status < 400 && location != null)
                        {
                            if (redirects >= redirectLimit)
                            {
                                Finish(Result.ConnectionError, "Redirect limit exceeded");
                                return;
                            }
                            redirects++;
                            uri = location.IsAbsoluteUri ? location : new Uri(uri, location);
                            if (status == 303 || ((status == 301 || status == 302) && currentMethod == kHttpVerbPOST))
                            {
                                currentMethod = kHttpVerbGET;
                                body = null;
                            }
                            continue;
                        }
                        ReceiveHeaders(uri, response);
                        await ReceiveBodyAsync(response, token).ConfigureAwait(false);
                        if (status >= 400)
                        {
                            Finish(Result.ProtocolError, "HTTP/1.1 " + status + " " + response.ReasonPhrase);
                        }
                        else
                        {
                            Finish(Result.Success, null);
                        }
                        return;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Finish(Result.ConnectionError, _aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                SocketException socketError = e.InnerException as SocketException;
                bool unresolved = socketError != null && (socketError.SocketErrorCode == SocketError.HostNotFound || socketError.SocketErrorCode == SocketError.NoData);
                Finish(Result.ConnectionError, unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (IOException)
            {
                Finish(Result.ConnectionError, "Receiving data failed");
            }
            catch (Exception e)
            {
                Finish(Result.ConnectionError, e.Message);
            }
        }

        private HttpRequestMessage BuildRequest(Uri uri, string requestMethod, byte[] body)
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(requestMethod), uri);
            if (body != null)
            {
                request.Content = new ByteArrayContent(body);
                if (!string.IsNullOrEmpty(uploadHandler.contentType))
                {
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
            }
            foreach (KeyValuePair<string, string> header in _requestHeaders)
            {
                if (request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    continue;
                }
                if (request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return request;
        }

        private void ReceiveHeaders(Uri finalUri, HttpResponseMessage response)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
            {
                headers[header.Key] = string.Join(", ", header.Value);
            }
            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
            {
                headers[header.Key] = string.Join(", ", header.Value);
            }
            long? length = response.Content.Headers.ContentLength;
            lock (_lock)
            {
                _url = finalUri.AbsoluteUri;
                _responseCode = (int)response.StatusCode;
                _reasonPhrase = response.ReasonPhrase;
                _responseHeaders = headers;
            }
            Interlocked.Exchange(ref _contentLength, length ?? -1);
        }

        private async Task ReceiveBodyAsync(HttpResponseMessage response, CancellationToken token)
        {
            if (method == kHttpVerbHEAD)
            {
                return;
            }
            DownloadHandler handler = downloadHandler;
            byte[] buffer = new byte[16384];
            using (Stream stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
            {
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                {
                    if (handler != null)
                    {
                        handler.Receive(buffer, read);
                    }
                    Interlocked.Add(ref _downloadedBytes, read);
                }
            }
        }

        private void Finish(Result outcome, string message)
        {
            lock (_lock)
            {
                if (_isDone)
                {
                    return;
                }
                _result = outcome;
                _error = message;
            }
            if (downloadHandler != null)
            {
                downloadHandler.Complete();
            }
            _isDone = true;
        }

        public void Dispose()
        {
            if (!_isDone)
            {
                Abort();
            }
            if (disposeDownloadHandlerOnDispose && downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
            if (disposeUploadHandlerOnDispose && uploadHandler != null)
            {
                uploadHandler.Dispose();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        // Polled from the frame loop; the first poll that sees the request finished raises completed there.
        public override bool isDone
        {
            get
            {
                // Unlike Unity, which raises completed from its own update loop whether or not
                // anyone checks, completed here fires only when some caller reads isDone after the
                // request has ended.
                if (webRequest.isDone)
                {
                    SetDone();
                    return true;
                }
                return false;
            }
        }

        public override float progress
        {
            get { return webRequest.downloadProgress; }
        }
    }
}
