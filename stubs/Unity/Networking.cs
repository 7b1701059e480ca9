/*
 * Stand-in for UnityEngine.Networking.UnityWebRequest and WWW over HttpClient. The request
 * runs on a worker thread; isDone turns true when it ends, and the async operation's completed
 * event and waiting coroutines go on in the next frame, as in Unity. A host map setting sends the
 * fixed hosts the code names to a local server:
 *   UNITY_HOST_MAP   host=address:port pairs separated by commas,
 *                    e.g. storage.example=127.0.0.1:5080 (the request goes there over http)
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_data = new byte[0];

        public byte[] data
        {
            get { return m_data; }
        }

        public string text
        {
            // The bytes are always decoded as UTF-8 here, while Unity takes the charset from the
            // response's Content-Type header and falls back to UTF-8 only when none is named.
            get { return Encoding.UTF8.GetString(m_data); }
        }

        public bool isDone { get; internal set; }

        internal virtual void Receive(byte[] bytes)
        {
            m_data = bytes;
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www)
        {
            return www.downloadHandler.text;
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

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
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
        private CancellationTokenSource m_cancel;
        private volatile bool m_isDone;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method) : this(url)
        {
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public string method { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        /// <summary>Seconds before the request is given up; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public Result result { get; private set; }

        public bool isDone
        {
            get { return m_isDone; }
        }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static string EscapeURL(string s)
        {
            return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public void SetRequestHeader(string name, string value)
        {
            m_requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            return m_responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>The request's address after the host map setting.</summary>
        internal static Uri MapHost(string address)
        {
            Uri uri = new Uri(address);
            string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            if (string.IsNullOrEmpty(map))
                return uri;
            foreach (string pair in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return new Uri("http://" + parts[1].Trim() + uri.PathAndQuery);
            }
            return uri;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.Begin();
            m_cancel = new CancellationTokenSource();
            if (timeout > 0)
                m_cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                Fail(Result.ConnectionError, e.Message, operation);
                return operation;
            }
            CancellationToken token = m_cancel.Token;
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await s_client.SendAsync(message, token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
                            headers[header.Key] = string.Join(", ", header.Value);
                        m_responseHeaders = headers;
                        responseCode = (long)response.StatusCode;
                        downloadHandler?.Receive(body);
                        if (responseCode >= 400)
                            Fail(Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase, operation);
                        else
                            Finish(Result.Success, operation);
                    }
                }
                catch (OperationCanceledException)
                {
                    Fail(Result.ConnectionError, timeout > 0 ? "Request timeout" : "Request aborted", operation);
                }
                catch (Exception)
                {
                    Fail(Result.ConnectionError, "Cannot connect to destination host", operation);
                }
            });
            return operation;
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), MapHost(url));
            if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null)
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
            }
            foreach (KeyValuePair<string, string> header in m_requestHeaders)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content == null)
                        message.Content = new ByteArrayContent(new byte[0]);
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                }
                else if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        private void Fail(Result failure, string message, AsyncOperation operation)
        {
            error = message;
            Finish(failure, operation);
        }

        private void Finish(Result outcome, AsyncOperation operation)
        {
            result = outcome;
            m_isDone = true;
            operation.SetDone();
        }

        public void Abort()
        {
            m_cancel?.Cancel();
        }

        public void Dispose()
        {
            // Only the cancellation source is disposed, and a request still in flight is not
            // cancelled. By default, Unity's Dispose also disposes the download and upload
            // handlers; here the handlers and their data are left untouched.
            m_cancel?.Dispose();
        }
    }
}

namespace UnityEngine
{
    /// <summary>The old request class, over UnityWebRequest; a coroutine can yield it until it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_request;
        private bool m_completed;

        /// <summary>A coroutine that yields the request goes on in a frame after it ends, never in the one it was made in.</summary>
        public WWW(string url)
        {
            m_request = UnityWebRequest.Get(url);
            m_request.SendWebRequest().completed += operation => m_completed = true;
        }

        public string url
        {
            get { return m_request.url; }
        }

        public bool isDone
        {
            get { return m_request.isDone; }
        }

        public string error
        {
            get { return m_request.isDone ? m_request.error : null; }
        }

        public byte[] bytes
        {
            get { return m_request.isDone ? m_request.downloadHandler.data : new byte[0]; }
        }

        public string text
        {
            get { return m_request.isDone ? m_request.downloadHandler.text : string.Empty; }
        }

        /// <summary>Images are not decoded here: a finished download gives a blank texture.</summary>
        public Texture2D texture
        {
            get { return m_request.isDone ? new Texture2D(0, 0) { name = url } : null; }
        }

        public override bool keepWaiting
        {
            get { return !m_completed; }
        }

        public static string EscapeURL(string s)
        {
            return UnityWebRequest.EscapeURL(s);
        }

        public void Dispose()
        {
            m_request.Dispose();
        }
    }
}
