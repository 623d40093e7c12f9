// Stand-in for UnityEngine.WWW and WWWForm (Unity 4): file:// read from disk, read at once; http:// to this machine only, loaded in the background.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder _fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_fields.Length > 0)
            {
                _fields.Append('&');
            }
            _fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(_fields.ToString()); } }
    }

    public partial class WWW : IDisposable
    {
        /// <summary>
        /// Redirects are not followed here, so a 3xx reply ends with its status code as the error;
        /// Unity's WWW follows redirects.
        /// </summary>
        static readonly HttpClient _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false });

        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        readonly Task _task;
        byte[] _bytes;
        string _error;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data)
        {
        }

        WWW(string url, byte[] postData)
        {
            this.url = url;
            _task = Load(postData);
        }

        public string url { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }

        async Task Load(byte[] postData)
        {
            Uri uri;
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring(7);
                    if (!File.Exists(path))
                    {
                        path = Uri.UnescapeDataString(path);
                    }
                    if (File.Exists(path))
                    {
                        _bytes = File.ReadAllBytes(path);
                    }
                    else
                    {
                        _error = "Couldn't open file " + path;
                    }
                }
                else if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                {
                    _error = "Unsupported protocol";
                }
                else if (uri.Host != "127.0.0.1" && uri.Host != "localhost")
                {
                    _error = "Network unreachable";
                }
                else
                {
                    HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }
    }
}
