// Stands in for the Unity engine's WWW: a real HTTP request (System.Net.Http) run in the background.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Texture2D m_Texture;

        public string url { get; }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, System.Collections.Generic.Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Send(postData, headers));
        }

        async Task Send(byte[] postData, System.Collections.Generic.Dictionary<string, string> headers)
        {
            try
            {
                using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                        if (h.Key == "Content-Type" && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await s_Client.SendAsync(req, m_Cancel.Token);
                m_Bytes = await resp.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { m_Error = e is OperationCanceledException ? "Aborted" : e.Message; }
            finally { m_Done = true; }
        }

        public bool isDone => m_Done;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text => m_Done ? Encoding.UTF8.GetString(m_Bytes) : "";
        public Texture2D texture
        {
            get
            {
                // The texture is cached on first read and stays empty if read before the request
                // ends. Unity's WWW allocates a new texture on each read.
                if (m_Texture == null) { m_Texture = new Texture2D(); if (m_Done) m_Texture.LoadImage(m_Bytes); }
                return m_Texture;
            }
        }
        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
    }
}
