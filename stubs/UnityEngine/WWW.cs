// Stand-in for the engine's WWW and WWWForm (UnityEngine): local files and the in-process server stand-in, done at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        byte[] data = new byte[0];

        public string error { get; private set; }
        /// <summary>
        /// The whole load happens in the constructor, so this is always true, unlike Unity's WWW,
        /// which stays not done until the download ends.
        /// </summary>
        public bool isDone { get { return true; } }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public WWW(string url) { Fetch(url, null); }
        public WWW(string url, WWWForm form) { Fetch(url, form); }
        /// <summary>
        /// The post data and headers are ignored and the URL is only fetched, unlike Unity, which
        /// sends them with a POST.
        /// </summary>
        public WWW(string url, byte[] postData) { Fetch(url, null); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Fetch(url, null); }

        public void Dispose() { }

        void Fetch(string u, WWWForm form)
        {
            if (string.IsNullOrEmpty(u)) { error = "empty url"; return; }
            string lower = u.ToLowerInvariant();
            if (lower.StartsWith("http://") || lower.StartsWith("https://"))
            {
                string body, err;
                // http and https URLs go to HttpStandIn instead of the network; only its body or
                // its error is kept.
                if (HttpStandIn.TryGet(u, form, out body, out err)) data = Encoding.UTF8.GetBytes(body ?? "");
                else error = err ?? "request failed";
                return;
            }
            string path = null;
            const string Jar = "!/assets/";
            if (lower.StartsWith("jar:file://") && u.Contains(Jar))
                path = Application.streamingAssetsPath + "/" + u.Substring(u.IndexOf(Jar) + Jar.Length);
            else if (lower.StartsWith("file://"))
                path = Uri.UnescapeDataString(u.Substring("file://".Length));
            if (path == null) { error = "unsupported url: " + u; return; }
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                error = "Couldn't open file " + path;
            }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        // The first value under that name, or null.
        internal string Field(string name) { return fields.Find(f => f.Key == name).Value; }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
