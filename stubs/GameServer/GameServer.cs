// Stand-in for the game's web server (the PHP endpoints on www.kartserver.example and www.kartsgame.example): an HTTP server on 127.0.0.1 answering from GameServerState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace StandIn
{
    public static class GameServer
    {
        public static readonly string[] Hosts = { "www.kartserver.example", "www.kartsgame.example" };

        static readonly object gate = new object();
        static HttpListener listener;
        static string address;

        public static GameServerState State { get; private set; } = GameServerState.Sample();
        public static string BaseUrl { get; private set; }
        public static bool Running => listener != null;

        // Starts listening (a free port when 0), maps both game hosts to it and returns the base URL.
        public static string Start(int port = 0)
        {
            lock (gate)
            {
                if (listener != null) return BaseUrl;
                for (int attempt = 0; ; attempt++)
                {
                    int p = port != 0 ? port : FreePort();
                    var l = new HttpListener();
                    l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                    try { l.Start(); listener = l; port = p; break; }
                    catch (HttpListenerException) when (attempt < 10) { l.Close(); if (port != 0) throw; }
                }
                address = "127.0.0.1:" + port;
                BaseUrl = "http://" + address + "/";
                foreach (string host in Hosts) UnityWebRequest.HostMap[host] = address;
                HttpListener current = listener;
                Task.Run(() => Serve(current));
                return BaseUrl;
            }
        }

        public static void Stop()
        {
            lock (gate)
            {
                if (listener == null) return;
                foreach (string host in Hosts) ((ICollection<KeyValuePair<string, string>>)UnityWebRequest.HostMap).Remove(new KeyValuePair<string, string>(host, address));
                listener.Close();
                listener = null;
                BaseUrl = address = null;
            }
        }

        // Back to the sample data with counters at zero.
        public static void Reset()
        {
            lock (State) State = GameServerState.Sample();
        }

        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        static async Task Serve(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync().ConfigureAwait(false); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                Dictionary<string, string> fields = ReadFields(ctx.Request);
                (int status, string type, byte[] body) = Answer(path, fields);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException) { }
        }

        static (int, string, byte[]) Answer(string path, Dictionary<string, string> fields)
        {
            GameServerState s = State;
            lock (s)
            {
                s.Received.Add(new ServerRequest { Path = path, Fields = fields });
                switch (path)
                {
                    case "/TK_Resources/eventos_carreras5.php": return Text(s.InfoAnswer(DateTime.UtcNow));
                    case "/TK_Resources/tk_waiting.php": return Text(s.WaitingAnswer());
                    case "/TK_Resources/tk_playDay.php": return Text((++s.WaitingDailyEvent).ToString());
                    case "/TK_Resources/tk_playRapida.php": return Text((++s.WaitingQuickRace).ToString());
                    case "/TK_Resources/tk_abandonDay.php": return Text((s.WaitingDailyEvent = Math.Max(0, s.WaitingDailyEvent - 1)).ToString());
                    case "/TK_Resources/tk_abandonRapida.php": return Text((s.WaitingQuickRace = Math.Max(0, s.WaitingQuickRace - 1)).ToString());
                    case "/promocode.php": return Text("NO");           // a promo code is never valid
                    case "/TK_Resources/getCodeTK.php": return Text(""); // no code is ever handed out
                }
                const string resources = "/TK_Resources/";
                if (path.StartsWith(resources, StringComparison.Ordinal) && s.Images.TryGetValue(path.Substring(resources.Length), out byte[] png))
                    return (200, "image/png", png);
                return (404, "text/html; charset=UTF-8", Encoding.UTF8.GetBytes("Not Found"));
            }
        }

        static (int, string, byte[]) Text(string text) => (200, "text/html; charset=UTF-8", Encoding.UTF8.GetBytes(text));

        static Dictionary<string, string> ReadFields(HttpListenerRequest request)
        {
            var fields = new Dictionary<string, string>();
            foreach (string key in request.QueryString.AllKeys) if (key != null) fields[key] = request.QueryString[key];
            if (!request.HasEntityBody) return fields;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            if ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
            return fields;
        }
    }
}
