// Stand-in for the Unity engine, not Unity's code: WWW and WWWForm make real HTTP(S) requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A WWWForm posts its fields as a UTF-8 body of percent-escaped pairs joined by ampersands; a
    /// WWW fetches on a worker task, counts bytes for progress and puts a status or exception
    /// message in error.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public byte[] data
        {
            get
            {
                return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
            }
        }
    }

    // The request starts when the WWW is made and runs off the main thread; a coroutine can
    // yield it until it is done.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool finished;
        byte[] data;
        long received, total;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() => fetch(form));
        }

        public string url { get; }
        public override bool keepWaiting { get { return !finished; } }
        public bool isDone { get { return finished; } }
        public string error { get; private set; }
        public byte[] bytes { get { return data ?? new byte[0]; } }
        public int bytesDownloaded { get { return (int)received; } }
        public float progress { get { return finished ? 1 : total > 0 ? (float)received / total : 0; } }

        async Task fetch(WWWForm form)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null)
                {
                    request.Content = new ByteArrayContent(form.data);
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    total = response.Content.Headers.ContentLength ?? 0;
                    MemoryStream body = new MemoryStream();
                    using (Stream s = await response.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            body.Write(buffer, 0, n);
                            received += n;
                        }
                    }
                    data = body.ToArray();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
            finished = true;
        }

        // A body that is no image leaves the texture as it was.
        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        /// <summary>
        /// Ignores all three arguments and returns a clip with only its name set to the url, while
        /// Unity builds the clip from the downloaded audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return new AudioClip { name = url }; }
    }
}
