// Stand-in for the game's server, login only: answers POST {BaseUrl}/Login on 127.0.0.1 in the JSON-array shape the game reads.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public class GameServer
    {
        readonly HttpListener _listener = new HttpListener();

        public int Port { get; private set; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/api";

        /// <summary>port 0 picks a free one.</summary>
        public static GameServer Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new GameServer { Port = port };
            server._listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            server._listener.Start();
            Task.Run(server.Serve);
            return server;
        }

        public void Stop() => _listener.Close();

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(ctx);
            }
        }

        static void Answer(HttpListenerContext ctx)
        {
            object[] answer = { "NotFound" };
            ctx.Response.StatusCode = 404;
            if (ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath == "/api/Login")
            {
                JObject user = null;
                try { user = JObject.Parse(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd()); }
                catch (JsonException) { }
                answer = string.IsNullOrEmpty((string)user?["Name"]) ? new object[] { "Fail" } : new object[] { "Success", user };
                ctx.Response.StatusCode = 200;
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
