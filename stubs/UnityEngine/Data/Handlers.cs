// Stand-in for the Unity engine (not Unity's code): UnityWebRequest's download and upload handlers
// and WWWForm (fields posted as application/x-www-form-urlencoded).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        volatile byte[] received;

        protected DownloadHandler() { }

        public string text => GetText();

        protected virtual byte[] GetData() => received;

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            if (bytes == null) return "";
            return Encoding.UTF8.GetString(bytes);
        }

        // Called by UnityWebRequest with the whole body once the response is read.
        internal void Complete(byte[] body)
        {
            received = body;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;

        protected UploadHandler() { }

        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data == null ? Array.Empty<byte>() : (byte[])data.Clone();
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            if (fieldName == null) throw new ArgumentNullException(nameof(fieldName));
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
