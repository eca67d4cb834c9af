// Stand-in for the game's server: serves ServerData/ (binds and tables), its clock, chip totals and share limits, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class GameServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, long> chips = new Dictionary<string, long>();
        private readonly Dictionary<string, int> shares = new Dictionary<string, int>();
        private string dataDir;

        public static int Port => EnvInt("GAME_SERVER_PORT", 8765);

        public static GameServer Start(int port, string dataDir)
        {
            GameServer s = new GameServer();
            s.dataDir = dataDir;
            s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            s.listener.Start();
            new Thread(s.Loop) { IsBackground = true }.Start();
            return s;
        }

        public void Stop()
        {
            listener.Close();
        }

        public static string FindDataDir()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "ServerData");
                    if (Directory.Exists(p))
                    {
                        return p;
                    }
                }
            }
            return null;
        }

        public static void Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : FindDataDir();
            Start(Port, dir);
            Console.WriteLine("GameServer: listening on http://127.0.0.1:" + Port + "/ data " + dir);
            Thread.Sleep(Timeout.Infinite);
        }

        private static int EnvInt(string name, int def)
        {
            int v;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out v) ? v : def;
        }

        private void Loop()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }
            catch
            {
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            int status = 500;
            string body = null;
            try
            {
                body = Answer(path, ctx.Request);
                status = body == null ? 404 : 200;
            }
            catch
            {
            }
            Console.WriteLine("GameServer: GET " + path + " -> " + status);
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch
            {
            }
        }

        private string Answer(string path, HttpListenerRequest r)
        {
            if (path == "/time")
            {
                return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            }
            if (path == "/timeformat")
            {
                return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            string user = r.QueryString["user"] ?? "";
            if (path == "/chip")
            {
                long n = long.Parse(r.QueryString["value"] ?? "0", CultureInfo.InvariantCulture);
                Console.WriteLine("GameServer: " + r.QueryString["api"] + " " + user + " " + n);
                lock (chips)
                {
                    long t;
                    chips.TryGetValue(user, out t);
                    return (chips[user] = t + n).ToString(CultureInfo.InvariantCulture);
                }
            }
            if (path == "/share")
            {
                lock (shares)
                {
                    int c;
                    shares.TryGetValue(user, out c);
                    shares[user] = ++c;
                    return c <= EnvInt("GAME_SHARE_LIMIT", 3) ? "1" : "0";
                }
            }
            bool csv = path == "/bind.csv" || path.StartsWith("/CSVAndroid/") && path.EndsWith(".csv");
            if (!csv || path.Contains("..") || dataDir == null)
            {
                return null;
            }
            string file = Path.Combine(dataDir, path.Substring(1));
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
    }
}
