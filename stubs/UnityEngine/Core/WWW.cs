// Stand-in for Unity: UnityEngine.WWW (a real HTTP GET in the background; a CustomYieldInstruction).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // Extra: when set (e.g. "http://127.0.0.1:8080"), it replaces the scheme, host and port of every URL.
        public static string HostOverride;

        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task m_Task;
        readonly int m_Frame;
        byte[] m_Bytes;
        Texture2D m_Texture;

        public WWW(string url)
        {
            m_Frame = Engine.s_Frame;
            m_Task = Fetch(Redirect(url));
        }

        static string Redirect(string requested)
        {
            Uri u;
            if (!string.IsNullOrEmpty(HostOverride) && Uri.TryCreate(requested, UriKind.Absolute, out u))
                return HostOverride.TrimEnd('/') + u.PathAndQuery;
            return requested;
        }

        // A failed request leaves no bytes.
        async Task Fetch(string target)
        {
            try
            {
                using (HttpResponseMessage r = await s_Client.GetAsync(target).ConfigureAwait(false))
                {
                    if (r.IsSuccessStatusCode)
                        m_Bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }
        }

        // Done one frame after it was made: the loop waits for the reply then, so runs repeat exactly.
        public override bool keepWaiting
        {
            get
            {
                if (Engine.s_Frame == m_Frame)
                    return true;
                m_Task.Wait();
                return false;
            }
        }

        public string text
        {
            get { return m_Task.IsCompleted && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : ""; }
        }

        // A blank texture once the download succeeded (no image decoding); null otherwise.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && m_Task.IsCompleted && m_Bytes != null)
                    m_Texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                return m_Texture;
            }
        }

        public static string EscapeURL(string s)
        {
            return HttpUtility.UrlEncode(s, Encoding.UTF8);
        }

        public void Dispose()
        {
        }
    }
}
