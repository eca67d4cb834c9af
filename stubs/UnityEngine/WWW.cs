// Part of the Unity engine stand-in: WWW, a background GET over http(s) or a local file.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWW : IDisposable
{
    static readonly HttpClient http = new();
    volatile bool done;
    byte[] b = Array.Empty<byte>();
    public bool isDone => done;
    public string error { get; private set; }
    public byte[] bytes => done ? b : Array.Empty<byte>();
    public string text => done && error == null ? Encoding.UTF8.GetString(b) : "";

    public WWW(string url)
    {
        Task.Run(async () =>
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using var r = await http.GetAsync(url);
                    if (r.IsSuccessStatusCode) b = await r.Content.ReadAsByteArrayAsync();
                    else error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                else b = await File.ReadAllBytesAsync(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }
            catch (Exception e) { error = e.Message; }
            done = true;
        });
    }

    public void Dispose() { }
}
