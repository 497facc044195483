// Stand-in for the game's cloud-save server: an HttpListener on http://127.0.0.1:{port}/ keeping the posted data by e-mail with the time it came, in memory. POST /upload (email, data), POST /download (email) -> {"player_data","last_update"} or "Data not found", GET /test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

public class CloudServer
{
    public class Entry
    {
        public string Data { get; }
        public DateTime Time { get; }
        public Entry(string data, DateTime time) { Data = data; Time = time; }
    }

    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, Entry> saves = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

    public int Port { get; private set; }
    public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

    public IReadOnlyDictionary<string, Entry> Saves { get { lock (saves) return new Dictionary<string, Entry>(saves, saves.Comparer); } }

    public static CloudServer Start(int port = 0)
    {
        for (int attempt = 0; ; attempt++)
        {
            var server = new CloudServer { Port = port != 0 ? port : FreePort() };
            server.listener.Prefixes.Add(server.BaseUrl);
            try { server.listener.Start(); }
            catch (HttpListenerException) when (port == 0 && attempt < 5) { continue; }
            Task.Run(server.Serve);
            Console.WriteLine("[cloud] listening on " + server.BaseUrl);
            return server;
        }
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int p = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return p;
    }

    public void Stop()
    {
        if (!listener.IsListening) return;
        listener.Stop();
        listener.Close();
        Console.WriteLine("[cloud] stopped");
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Handle(ctx); }
            catch (Exception e) { Reply(ctx, 500, e.Message); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var form = new Dictionary<string, string>();
        if (req.HasEntityBody)
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
        form.TryGetValue("email", out string email);
        string path = req.Url.AbsolutePath.TrimEnd('/');

        if (path == "/test")
        {
            int count;
            lock (saves) count = saves.Count;
            Reply(ctx, 200, "Cloud server is up: " + count + " saved player(s)");
        }
        else if (path == "/upload" && req.HttpMethod == "POST")
        {
            if (string.IsNullOrEmpty(email) || !form.TryGetValue("data", out string data) || data.Length == 0) { Reply(ctx, 400, "Missing email or data"); return; }
            bool update;
            lock (saves) { update = saves.ContainsKey(email); saves[email] = new Entry(data, DateTime.Now); }
            Console.WriteLine("[cloud] " + (update ? "updated" : "saved") + " data of " + email);
            Reply(ctx, 200, update ? "Data updated" : "Data saved");
        }
        else if (path == "/download" && req.HttpMethod == "POST")
        {
            if (string.IsNullOrEmpty(email)) { Reply(ctx, 400, "Missing email"); return; }
            Entry entry;
            lock (saves) saves.TryGetValue(email, out entry);
            Console.WriteLine("[cloud] download for " + email + (entry == null ? ": not found" : ""));
            if (entry == null) { Reply(ctx, 200, "Data not found"); return; }
            var json = new Dictionary<string, string> { ["player_data"] = entry.Data, ["last_update"] = entry.Time.ToString("yyyy-MM-dd HH:mm:ss") };
            Reply(ctx, 200, JsonSerializer.Serialize(json, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }), "application/json");
        }
        else Reply(ctx, 404, "Not found");
    }

    static void Reply(HttpListenerContext ctx, int status, string text, string type = "text/plain")
    {
        byte[] body = Encoding.UTF8.GetBytes(text);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type + "; charset=utf-8";
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }
}
