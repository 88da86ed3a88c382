/*
 * Tests the two request helpers and the listener over real local HTTP. A throwaway HttpListener
 * echoes each request as a JSON array of two strings, the method, raw URL and content type, then
 * the body, and it answers 500 under /api/err. JWebBase.BaseUrl is pointed at it, so request paths
 * resolve under /api. Wait pumps the TestGame until a task completes, then returns its result or
 * rethrows its exception. The JWebListener tests drive the server with HttpClient and check that
 * each reply's body names its status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Xunit;
using Zensator.Network;
using M = Zensator.Network.eWebRequestMethod;

public class NetworkTests
{
    static int FreePort()
    {
        // Binding port 0 lets the system pick a free port, which is read back and released for the
        // real listener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Answers ["METHOD /url contentType", body] (status 500 under /api/err) and points BaseUrl at itself.</summary>
    static HttpListener Echo()
    {
        int port = FreePort();
        var l = new HttpListener();
        l.Prefixes.Add($"http://127.0.0.1:{port}/");
        l.Start();
        JWebBase.BaseUrl = $"http://127.0.0.1:{port}/api";
        // Serves requests one at a time on the thread pool; once the listener is closed, the
        // pending GetContextAsync fails and the loop ends.
        Task.Run(async () =>
        {
            while (true)
            {
                var c = await l.GetContextAsync();
                var q = c.Request;
                string body = new StreamReader(q.InputStream).ReadToEnd();
                // Trim drops the trailing space when there is no content type, so a GET echoes as
                // "GET /api/x?a=1".
                byte[] a = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { $"{q.HttpMethod} {q.RawUrl} {q.ContentType}".Trim(), body }));
                c.Response.StatusCode = q.RawUrl.StartsWith("/api/err") ? 500 : 200;
                c.Response.OutputStream.Write(a, 0, a.Length);
                c.Response.Close();
            }
        });
        return l;
    }

    static T Wait<T>(TestGame game, Task<T> task)
    {
        game.Until(() => task.IsCompleted);
        // GetAwaiter().GetResult() rethrows a failed task's own exception rather than an
        // AggregateException, which ThrowsAny relies on.
        return task.GetAwaiter().GetResult();
    }

    static string[] Echoed(TestGame game, Task<string> task) => JsonConvert.DeserializeObject<string[]>(Wait(game, task));

    [Fact]
    public void WebRequestSendsTheQueryOrTheJsonBodyAndRefusesOtherMethods()
    {
        using var game = new TestGame(build: false);
        var echo = Echo();
        const string json = "application/json; charset=utf-8";
        // The non-generic call returns the first array element, the echoed method and URL; the key
        // and value pairs become the query "?a=1,b=2".
        Assert.Equal("GET /api/x?a=1,b=2", Wait(game, JWebRequest.SendWebMessage(M.Get, "x", "a", "1", "b", "2")));
        Assert.Equal("PUT /api/p " + json, Wait(game, JWebRequest.SendWebMessage(M.Put, "p", new { A = 1 })));
        // An empty echoed body leaves the data null.
        var (msg, none) = Wait(game, JWebRequest.SendWebMessage<Dictionary<string, int>>(M.Delete, "d", "k", "v"));
        Assert.Equal("DELETE /api/d?k=v", msg);
        Assert.Null(none);
        // POST and PATCH send the object as JSON, and the generic call reads the echoed body back,
        // giving A = 7.
        foreach (var m in new[] { M.Post, M.Patch })
        {
            var (text, data) = Wait(game, JWebRequest.SendWebMessage<Dictionary<string, int>>(m, "p", new { A = 7 }));
            Assert.Equal($"{m.ToString().ToUpper()} /api/p {json}", text);
            Assert.Equal(7, data["A"]);
        }

        // With the echo closed, these calls still come back as WrongUse: POST with pairs, GET with
        // an object, PUT with neither, DELETE with an object; the generic form gives default data,
        // here 0.
        echo.Close();
        Assert.Equal("WrongUse", Wait(game, JWebRequest.SendWebMessage(M.Post, "x", "a", "1")));
        Assert.Equal("WrongUse", Wait(game, JWebRequest.SendWebMessage(M.Get, "x", new { A = 1 })));
        Assert.Equal(("WrongUse", 0), Wait(game, JWebRequest.SendWebMessage<int>(M.Put, "x")));
        Assert.Equal(("WrongUse", 0), Wait(game, JWebRequest.SendWebMessage<int>(M.Delete, "x", (object)1)));
    }

    [Fact]
    public void EngineRequestsSendEachBodyFormAndGiveTheBodyOfAnHttpError()
    {
        using var game = new TestGame(build: false);
        var echo = Echo();
        Assert.Equal("GET /api/x?a=1", Wait(game, JUnityWebRequest.SendWebMessage(M.Get, "x", "a", "1")));
        Assert.Equal(new[] { "POST /api/x?a=1 application/x-www-form-urlencoded", "a" }, Echoed(game, JUnityWebRequest.SendWebMessageText(M.Post, "x", "a", "1")));
        var form = new Dictionary<string, string> { ["a"] = "1", ["b"] = "x y" };
        // A dictionary goes out url-encoded, with the space in "x y" sent as '+'.
        Assert.Equal(new[] { "POST /api/f application/x-www-form-urlencoded", "a=1&b=x+y" }, Echoed(game, JUnityWebRequest.SendWebMessageText(M.Post, "f", form)));

        var sections = new List<IMultipartFormSection> { new MultipartFormDataSection("a", "one"), new MultipartFormFileSection("f", Encoding.UTF8.GetBytes("two"), "f.txt", null) };
        // A given boundary appears in the content type and opens the body as "--Bnd123"; the text
        // section gets a text/plain UTF-8 header and the file section its filename.
        var multi = Echoed(game, JUnityWebRequest.SendWebMessageText(M.Post, "m", sections, Encoding.ASCII.GetBytes("Bnd123")));
        Assert.StartsWith("POST /api/m multipart/form-data; boundary=", multi[0]);
        Assert.Contains("Bnd123", multi[0]);
        Assert.StartsWith("--Bnd123", multi[1]);
        Assert.Contains("Content-Type: text/plain; charset=utf-8\r\nContent-Disposition: form-data; name=a\r\n\r\none\r\n", multi[1]);
        Assert.Contains("filename=f.txt", multi[1]);
        Assert.Contains("\r\n\r\ntwo\r\n", multi[1]);
        // Without a boundary argument the multipart body is still sent.
        multi = Echoed(game, JUnityWebRequest.SendWebMessageText(M.Post, "m", sections));
        Assert.StartsWith("POST /api/m multipart/form-data; boundary=", multi[0]);
        Assert.Contains("\r\n\r\none\r\n", multi[1]);

        // An object body goes out as octet-stream, and the string "hi" arrives unchanged.
        Assert.Equal(new[] { "PUT /api/u application/octet-stream", "hi" }, Echoed(game, JUnityWebRequest.SendWebMessageText(M.Put, "u", (object)"hi")));
        var (put, five) = Wait(game, JUnityWebRequest.SendWebMessage<int[]>(M.Put, "u", Encoding.UTF8.GetBytes("[5]")));
        Assert.Equal(("PUT /api/u application/octet-stream", 5), (put, five[0]));

        var req = UnityWebRequest.Get(JWebBase.BaseUrl + "/err");
        // A 500 still returns the download handler, so the error body can be read while the result
        // is ProtocolError.
        var handler = Wait(game, JUnityWebRequest.SendWebRequest(req));
        Assert.Equal(UnityWebRequest.Result.ProtocolError, req.result);
        Assert.Equal("GET /api/err", JsonConvert.DeserializeObject<string[]>(handler.text)[0]);
        echo.Close();
    }

    [Fact]
    public void AnUnreachableServerGivesNoHandlerAndEmptyText()
    {
        using var game = new TestGame(build: false);
        // Nothing listens on a port just released, so the connection fails.
        JWebBase.BaseUrl = $"http://127.0.0.1:{FreePort()}/api";
        var req = UnityWebRequest.Get(JWebBase.BaseUrl + "/x");
        Assert.Null(Wait(game, JUnityWebRequest.SendWebRequest(req)));
        Assert.Equal(UnityWebRequest.Result.ConnectionError, req.result);
        Assert.Contains(req.error, game.Log.ToString());
        // When nothing answers, the text call gives an empty string and the non-generic call gives
        // null.
        Assert.Equal("", Wait(game, JUnityWebRequest.SendWebMessageText(M.Get, "x")));
        Assert.Null(Wait(game, JUnityWebRequest.SendWebMessage(M.Get, "x")));
    }

    class Listener : JWebListener
    {
        /// <summary>
        /// Closing the base class's listener frees its port.
        /// </summary>
        public void Stop() => _http_listener.Close();

        /// <summary>
        /// Only /missing gets 404; any other path goes to the base handler, which answers 200.
        /// </summary>
        protected override HttpStatusCode ReadDataGet(HttpListenerContext ctx) =>
            ctx.Request.Url.AbsolutePath == "/missing" ? HttpStatusCode.NotFound : base.ReadDataGet(ctx);

        /// <summary>
        /// A POST is judged by its body: "ok" gives 201 and anything else 400.
        /// </summary>
        protected override async Task<HttpStatusCode> ReadDataPost(HttpListenerContext ctx) =>
            await new StreamReader(ctx.Request.InputStream).ReadToEndAsync() == "ok" ? HttpStatusCode.Created : HttpStatusCode.BadRequest;
    }

    [Fact]
    public void ListenerAnswersWithTheStatusNameThatItsHandlersDecide()
    {
        using var game = new TestGame(build: false);
        using var http = new HttpClient();
        // The reply body must be the status's name, for example "NotFound".
        void Expect(HttpStatusCode code, Task<HttpResponseMessage> send)
        {
            var r = Wait(game, send);
            Assert.Equal(code, r.StatusCode);
            Assert.Equal(code.ToString(), r.Content.ReadAsStringAsync().Result);
        }

        int port = FreePort();
        var plain = new JWebListener();
        Assert.True(plain.StartHttpListener(port));
        string url = $"http://127.0.0.1:{port}";
        // The plain listener answers 200 whatever the path or body.
        Expect(HttpStatusCode.OK, http.GetAsync(url + "/missing"));
        Expect(HttpStatusCode.OK, http.PostAsync(url + "/x", new StringContent("no")));

        JWebBase.BaseUrl = url + "/api";
        // Its "OK" reply isn't JSON: the non-generic call throws a JsonException, and the generic
        // one returns the parser message with null data.
        Assert.ThrowsAny<JsonException>(() => Wait(game, JWebRequest.SendWebMessage(M.Get, "x")));
        var (msg, data) = Wait(game, JWebRequest.SendWebMessage<int[]>(M.Get, "x"));
        Assert.StartsWith("Unexpected character", msg);
        Assert.Null(data);

        var own = new Listener();
        Assert.True(own.StartHttpListener(port = FreePort()));
        url = $"http://127.0.0.1:{port}";
        Expect(HttpStatusCode.NotFound, http.GetAsync(url + "/missing"));
        Expect(HttpStatusCode.OK, http.GetAsync(url + "/here"));
        Expect(HttpStatusCode.Created, http.PostAsync(url + "/x", new StringContent("ok")));
        Expect(HttpStatusCode.BadRequest, http.PostAsync(url + "/x", new StringContent("no")));
        own.Stop();

        // Holding the port on all addresses beforehand makes the listener's start fail.
        var busy = new TcpListener(IPAddress.Any, port = FreePort());
        busy.Start();
        // Console input becomes an empty reader, so any read from it gets end of input at once.
        Console.SetIn(new StringReader(""));
        Assert.False(new JWebListener().StartHttpListener(port));
        Assert.Contains("Server Start Fail.", game.Log.ToString());
        busy.Stop();
    }
}
