// Stand-in for the Unity engine's UnityWebRequest (UnityEngine.Networking): a real HTTP GET through HttpClient to loopback hosts only, for running the game's code outside Unity.
// An outside host that another stand-in plays (a sign-in service's web API) is answered by that stand-in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private static readonly HttpClient s_client = new HttpClient();

        private readonly string m_url;

        // Stand-in only: the outside addresses other stand-ins play, by how they begin (a host's, or a hidden address's
        // key as it stands); an answer of null is an HTTP error.
        public static readonly Dictionary<string, Func<string, byte[]>> Hosts = new Dictionary<string, Func<string, byte[]>>();

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            m_url = url;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; private set; }

        // Seconds; 0 waits as long as the answer takes.
        public int timeout { get; set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandler());
        }

        // Done when the answer (or the failure) has arrived, on a frame of the engine loop.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            bool valid = Uri.TryCreate(m_url, UriKind.Absolute, out Uri uri);
            foreach (KeyValuePair<string, Func<string, byte[]>> host in Hosts)
            {
                if (!m_url.StartsWith(host.Key, StringComparison.Ordinal))
                {
                    continue;
                }
                byte[] body = host.Value(m_url);
                isHttpError = body == null;
                downloadHandler.Receive(body ?? new byte[0]);
                EngineLoop.Post(operation.Complete);
                return operation;
            }
            // Only loopback (the stand-in servers) is reached; any other host fails as an unreachable one does.
            if (!valid || !uri.IsLoopback)
            {
                isNetworkError = true;
                EngineLoop.Post(operation.Complete);
                return operation;
            }
            Task.Run(async () =>
            {
                using (var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                {
                    try
                    {
                        using (HttpResponseMessage response = await s_client.GetAsync(m_url, cancel.Token))
                        {
                            byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                            isHttpError = (int)response.StatusCode >= 400;
                            downloadHandler.Receive(body);
                        }
                    }
                    catch (Exception)
                    {
                        isNetworkError = true;
                    }
                }
                EngineLoop.Post(operation.Complete);
            });
            return operation;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }

        internal virtual void Receive(byte[] body)
        {
            data = body;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_texture;

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).m_texture;
        }

        // The pixels are not decoded (nothing is drawn); the size is read from a PNG or JPEG header.
        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            if (ImageSize(body, out int width, out int height))
            {
                m_texture = new Texture2D(width, height);
            }
        }

        private static bool ImageSize(byte[] image, out int width, out int height)
        {
            width = height = 0;
            if (image.Length >= 24 && image[0] == 0x89 && image[1] == 'P' && image[2] == 'N' && image[3] == 'G')
            {
                width = BigEndian(image, 16, 4);
                height = BigEndian(image, 20, 4);
                return true;
            }
            if (image.Length >= 4 && image[0] == 0xFF && image[1] == 0xD8)
            {
                for (int i = 2; i + 9 < image.Length; i += 2 + BigEndian(image, i + 2, 2))
                {
                    if (image[i] != 0xFF)
                    {
                        return false;
                    }
                    byte marker = image[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = BigEndian(image, i + 5, 2);
                        width = BigEndian(image, i + 7, 2);
                        return true;
                    }
                }
            }
            return false;
        }

        private static int BigEndian(byte[] bytes, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | bytes[offset + i];
            }
            return value;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }
}
