// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, its upload/download handlers) and
// UnityEngine.WWW: plain HTTP over one HttpClient, loopback only (plain replacement for the engine, not Unity's code).
// Setting UNITY_HOSTS ("host=127.0.0.1:port,host2=...") sends a named host's requests to that address.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] payload;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }

    public class DownloadHandler
    {
        internal byte[] body = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(body); }
        }

        // Takes the response body (on the request's thread); returns an error text when it is unusable.
        internal virtual string Receive(byte[] data)
        {
            body = data;
            return null;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private int width = -1, height = -1;
        private Texture2D tex;

        // Made on first use, on the caller's (main) thread.
        public Texture2D texture
        {
            get
            {
                if (tex == null && width >= 0)
                {
                    // Only the width and height are taken from the data, and the pixels are never
                    // loaded; Unity decodes the whole image into the texture.
                    tex = new Texture2D(width, height);
                }
                return tex;
            }
        }

        internal override string Receive(byte[] data)
        {
            base.Receive(data);
            // PNG: 8-byte signature, then the IHDR chunk (length, "IHDR", width, height big-endian).
            if (data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature)
                || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
            {
                // JPEG data is refused here as well, unlike Unity, where DownloadHandlerTexture
                // decodes JPEG images as well as PNG.
                return "Failed to decode texture: the data is not a PNG image";
            }
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16, 4));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20, 4));
            return null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone
        {
            get { return request.isDone; }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        // Shorter than the frame driver's 10 s wait, so a stalled request ends (with an error) within it.
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private volatile bool done;
        private bool sent;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public bool isDone
        {
            get { return done; }
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        // Lets go of the handlers and the data they hold.
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one.");
            }
            sent = true;
            FrameDriver.Track(Run());
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Run()
        {
            try
            {
                Uri target = Route(url);
                if (target == null)
                {
                    error = "Cannot resolve destination host";
                    return;
                }
                using (var msg = new HttpRequestMessage(new HttpMethod(method), target))
                {
                    if (uploadHandler != null && uploadHandler.payload != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.payload);
                    }
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        // Content-Type and the like belong to the body; without a body they are dropped.
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                        {
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await client.SendAsync(msg).ConfigureAwait(false))
                    {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        responseCode = (long)resp.StatusCode;
                        string handlerError = downloadHandler != null ? downloadHandler.Receive(body) : null;
                        error = responseCode >= 400
                            ? $"HTTP/{resp.Version.Major}.{resp.Version.Minor} {responseCode} {resp.ReasonPhrase}"
                            : handlerError;
                    }
                }
            }
            catch (HttpRequestException)
            {
                error = "Cannot connect to destination host";
            }
            catch (TaskCanceledException)
            {
                error = "Request timeout";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        // The address actually contacted: UNITY_HOSTS applied; null unless it is http(s) on loopback.
        internal static Uri Route(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return null;
            }
            string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
            if (!string.IsNullOrEmpty(hosts))
            {
                foreach (string pair in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)
                        && Uri.TryCreate("http://" + pair.Substring(eq + 1).Trim(), UriKind.Absolute, out Uri to))
                    {
                        uri = new UriBuilder(uri) { Scheme = "http", Host = to.Host, Port = to.Port }.Uri;
                        break;
                    }
                }
            }
            bool web = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
            // Any host that is not loopback gives null, so the request ends with "Cannot resolve
            // destination host"; Unity contacts any reachable host.
            return web && uri.IsLoopback ? uri : null;
        }
    }
}

namespace UnityEngine
{
    // The old one-shot GET; a coroutine that yields it resumes once the response is in.
    public class WWW : CustomYieldInstruction
    {
        private readonly Networking.UnityWebRequest request;

        public WWW(string url)
        {
            request = new Networking.UnityWebRequest(url, Networking.UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new Networking.DownloadHandlerBuffer();
            request.SendWebRequest();
        }

        public bool isDone
        {
            get { return request.isDone; }
        }

        public string error
        {
            get { return request.isDone ? request.error : null; }
        }

        public string text
        {
            get { return request.isDone ? request.downloadHandler.text : ""; }
        }

        public override bool keepWaiting
        {
            get { return !request.isDone; }
        }
    }
}
