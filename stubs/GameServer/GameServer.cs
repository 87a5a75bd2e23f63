// Stand-in for the game server and sign-in service: form posts in, JSON out, data kept in memory on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Serves sign-in, the star record and stage clears until Stop. Start(0) picks a free port.
/// </summary>
public class GameServer
{
    private readonly Dictionary<string, string> _uuids = new Dictionary<string, string>(); // user id -> uuid
    private readonly Dictionary<string, string> _stars = new Dictionary<string, string>(); // uuid/gameId -> starData
    private readonly List<string> _clears = new List<string>(); // "uuid gameId grade stage level"
    private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private HttpListener _listener;

    public int Port { get; private set; }

    public string[] Clears
    {
        get { lock (_uuids) return _clears.ToArray(); }
    }

    public void Start(int port)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        _listener = new HttpListener();
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
        _ = serve(_listener);
    }

    public void Stop()
    {
        _listener?.Close();
    }

    private async Task serve(HttpListener listener)
    {
        while (true)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return; // stopped
            }

            string path = ctx.Request.Url.AbsolutePath.Trim('/');
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            object reply;
            lock (_uuids)
                reply = answer(path, HttpUtility.ParseQueryString(body));

            string json = JsonSerializer.Serialize(reply, _json);
            Console.WriteLine(ctx.Request.HttpMethod + " /" + path + " " + body + " -> " + json);
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }

    private object answer(string path, NameValueCollection form)
    {
        string key = form["uuid"] + "/" + form["gameId"];
        switch (path)
        {
            case "user/login":
                string userId = form["userId"];
                if (string.IsNullOrEmpty(userId))
                    return error("no user id");
                if (!_uuids.TryGetValue(userId, out string uuid))
                    _uuids[userId] = uuid = Guid.NewGuid().ToString("N");
                return new { code = 1, data = new { uuid } };

            case "game/prog/detail/save":
                if (form["starData"] == null)
                    return error("no starData");
                _stars[key] = form["starData"];
                return new { code = 1 };

            case "game/get/prog/detail":
                if (!_stars.TryGetValue(key, out string stars))
                    return error("no progress saved for this user and game");
                return new { code = 1, data = new { progDetailContent = stars } };

            case "game/stage/clear":
                _clears.Add(string.Join(" ", form["uuid"], form["gameId"], form["grade"], form["stage"], form["level"]));
                return new { code = 1 };
        }
        return error("unknown path: " + path);
    }

    private static object error(string message)
    {
        return new { code = 0, error = message };
    }
}
