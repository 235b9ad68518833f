// Stand-in for Unity's WWW (not Unity's code): a blocking HTTP GET. Every request goes to the origin in
// the setting WWW_HOST (http://127.0.0.1:5080 when unset), keeping the URL's path and query: the hosts
// written in the scripts are never contacted.
using System;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text = string.Empty;
        public string error;
        public byte[] bytes;

        public WWW(string url)
        {
            try
            {
                string host = Environment.GetEnvironmentVariable("WWW_HOST") ?? "http://127.0.0.1:5080";
                HttpResponseMessage response = http.GetAsync(host.TrimEnd('/') + new Uri(url).PathAndQuery).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                text = Encoding.UTF8.GetString(bytes);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }
}
