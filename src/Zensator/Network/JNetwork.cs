/*
 * Wraps HTTP traffic in both directions. JWebListener runs a small HTTP server that handles each
 * request on its own task. It answers with the name of the status code that its overridable GET or
 * POST handler returns. JWebRequest and JUnityWebRequest send calls to JWebBase.BaseUrl, through
 * JWebClient or through UnityWebRequest: the URL is built with MakeUrl and the reply is read with
 * ParseWebResponse. Replies are expected as a JSON array with a message first and optional data
 * second.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;

using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using System.Runtime.CompilerServices;

namespace Zensator.Network
{
    public class JWebListener
    {
        protected HttpListener _http_listener;

        /// <summary>
        /// Returns false, without starting the accept loop, when Start throws
        /// HttpListenerException. Otherwise it returns true as soon as the loop is queued, not once
        /// a request has been served.
        /// </summary>
        public bool StartHttpListener(int port)
        {
            _http_listener = new HttpListener();
            // The * host matches requests for any host name on that port.
            _http_listener.Prefixes.Add(string.Format("http://*:{0}/", port));

            try
            {
                // This is a process-wide ServicePointManager setting for outgoing connections
                // created afterwards; it does not limit incoming requests to this listener.
                ServicePointManager.DefaultConnectionLimit = 30;
                _http_listener.Start();
            }
            catch (HttpListenerException e)
            {
                JLogger.Write("Server Start Fail.");
                JLogger.Write("Please check administrator rights or port numbers.");
                JLogger.Write(e.ToString());

                // Blocks until a console read completes before returning false.
                Console.Read();
                return false;
            }

            // The accept loop runs forever on a pool thread, and GetContext blocks until the next
            // request arrives. Each request goes to its own task, so a slow handler does not hold
            // up accepting the next one.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = _http_listener.GetContext();
                    Task.Run(async () =>
                    {
                        HttpStatusCode code;
                        // Only POST goes to ReadDataPost; every other method, including PUT and
                        // DELETE, goes to ReadDataGet.
                        if (ctx.Request.HttpMethod == "POST")
                            code = await ReadDataPost(ctx);
                        else
                            code = ReadDataGet(ctx);

                        // The body is the enum name of the code. For example, HttpStatusCode.OK is
                        // sent as the text OK with status 200.
                        byte[] buffer = Encoding.UTF8.GetBytes($"{code}");
                        ctx.Response.StatusCode = (int)code;
                        ctx.Response.ContentEncoding = Encoding.UTF8;
                        // The length must be set before the first write to the output stream.
                        ctx.Response.ContentLength64 = buffer.Length;
                        ctx.Response.OutputStream.Write(buffer, 0, buffer.Length);

                        // Closing the stream and then the response completes the reply.
                        ctx.Response.OutputStream.Close();
                        ctx.Response.Close();
                    });
                }
            });

            return true;
        }

        /// <summary>
        /// Both handlers return OK unless overridden. Whatever code an override returns becomes
        /// both the reply status and the reply body.
        /// </summary>
        protected virtual HttpStatusCode ReadDataGet(HttpListenerContext ctx)
        {
            return HttpStatusCode.OK;
        }

        protected virtual async Task<HttpStatusCode> ReadDataPost(HttpListenerContext ctx)
        {
            return await Task.Run(() =>
            {
                return HttpStatusCode.OK;
            });
        }

        /// <summary>
        /// An attribute that only stores a name string.
        /// </summary>
        public class Document : System.Attribute
        {
            public string Name;
            public Document(string s)
            {
                Name = s;
            }
        }
    }

    //WebRequest를 이용하는 웹 요청 방식
    public static class JWebRequest
    {
        /// <summary>
        /// This overload sends only GET and DELETE, turning the parameters into a query string. Any
        /// other method returns "WrongUse" without sending anything.
        /// </summary>
        public async static Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);

            string response = "";
            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    response = await JWebClient.GetStringAsync(url);
                    break;
                case eWebRequestMethod.Delete:
                    response = await JWebClient.DeleteStringAsync(url);
                    break;
                default:
                    return "WrongUse";
            }

            return JWebBase.ParseWebResponse(response);
        }
        
        /// <summary>
        /// This overload sends data as a JSON body and accepts only POST, PUT and PATCH. The
        /// content is built before the method is checked, even when the method is then rejected.
        /// </summary>
        public async static Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, object data)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name);

            StringContent content = JWebClient.MakeJsonContent(data);
            string response = "";
            switch (method_type)
            {
                case eWebRequestMethod.Post:
                    response = await JWebClient.PostStringAsync(url, content);
                    break;
                case eWebRequestMethod.Put:
                    response = await JWebClient.PutStringAsync(url, content);
                    break;
                case eWebRequestMethod.Patch:
                    response = await JWebClient.PatchStringAsync(url, content);
                    break;
                default:
                    return "WrongUse";
            }

            return JWebBase.ParseWebResponse(response);
        }

        /// <summary>
        /// The generic form also returns the second array element deserialized as T. When the
        /// method does not fit, it returns "WrongUse" with default(T).
        /// </summary>
        public async static Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);

            string response = "";
            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    response = await JWebClient.GetStringAsync(url);
                    break;
                case eWebRequestMethod.Delete:
                    response = await JWebClient.DeleteStringAsync(url);
                    break;
                default:
                    return ("WrongUse", default(T));
            }

            return JWebBase.ParseWebResponse<T>(response);
        }

        public async static Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, object data)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name);

            StringContent content = JWebClient.MakeJsonContent(data);
            string response = "";
            switch (method_type)
            {
                case eWebRequestMethod.Post:
                    response = await JWebClient.PostStringAsync(url, content);
                    break;
                case eWebRequestMethod.Put:
                    response = await JWebClient.PutStringAsync(url, content);
                    break;
                case eWebRequestMethod.Patch:
                    response = await JWebClient.PatchStringAsync(url, content);
                    break;
                default:
                    return ("WrongUse", default(T));
            }

            return JWebBase.ParseWebResponse<T>(response);
        }
    }

    //UnityWebRequest를 이용하는 웹 요청 방식 (모바일 등에서 WebRequest가 작동하지 않는 경우)
    public class JUnityWebRequest
    {
        /// <summary>
        /// Only a connection error gives null. Other failures, such as an HTTP error status, still
        /// return the download handler, so callers read whatever body came back.
        /// </summary>
        public async static Task<DownloadHandler> SendWebRequest(UnityWebRequest req)
        {
            await req.SendWebRequest();

            if (req.result == UnityWebRequest.Result.ConnectionError)
            {
                JLogger.WriteError(req.error);
                return null;
            }
            else
            {
                return req.downloadHandler;
            }
        }

        /// <summary>
        /// For POST, the first parameter becomes the form body, while all parameters also go into
        /// the URL through MakeUrl. Methods other than GET and POST return an empty string without
        /// sending anything.
        /// </summary>
        public async static Task<string> SendWebMessageText(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name, parameters);
            UnityWebRequest req = null;

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    req = UnityWebRequest.Get(url);
                    break;
                case eWebRequestMethod.Post:
                    req = UnityWebRequest.Post(url, parameters.Length > 0 ? parameters[0] : "");
                    break;
                default:
                    return "";
            }

            // Disposing the request at the end of the block releases it once the text has been
            // read.
            using (req)
            {
                DownloadHandler handler = await JUnityWebRequest.SendWebRequest(req);

                return handler != null ? handler.text : "";
            }
        }

        public async static Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            return JWebBase.ParseWebResponse(await SendWebMessageText(method_type, method_name, parameters));
        }

        public async static Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, params string[] parameters)
        {
            return JWebBase.ParseWebResponse<T>(await SendWebMessageText(method_type, method_name, parameters));
        }

        /// <summary>
        /// How data1 is used depends on the method. GET ignores it. POST takes a string dictionary
        /// as a form, or a list of multipart sections with an optional byte[] boundary in data2.
        /// PUT takes a string or a byte array, and a string is checked first.
        /// </summary>
        public async static Task<string> SendWebMessageText(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            string url = JWebBase.MakeUrl(JWebBase.BaseUrl, method_name);
            UnityWebRequest req = null;

            switch (method_type)
            {
                case eWebRequestMethod.Get:
                    req = UnityWebRequest.Get(url);
                    break;
                case eWebRequestMethod.Post:
                    {
                        var form = data1 as System.Collections.Generic.Dictionary<string, string>;
                        if (form != null)
                        {
                            req = UnityWebRequest.Post(url, form);
                        }
                        else
                        {
                            var sections = data1 as List<IMultipartFormSection>;
                            var boundary = data2 as byte[];
                            if (sections != null && boundary != null)
                            {
                                req = UnityWebRequest.Post(url, sections, boundary);
                            }
                            else if (sections != null)
                            {
                                req = UnityWebRequest.Post(url, sections);
                            }
                        }
                    }
                    break;
                case eWebRequestMethod.Put:
                    {
                        var raw = data1 as byte[];
                        var str = data1 as string;
                        if (str != null)
                        {
                            req = UnityWebRequest.Put(url, str);
                        }
                        else if (raw != null)
                        {
                            req = UnityWebRequest.Put(url, raw);
                        }
                    }
                    break;
                default:
                    return "";
            }

            // If data1 matched none of the expected types, nothing is sent.
            if (null == req)
                return "";

            using (req)
            {
                DownloadHandler handler = await JUnityWebRequest.SendWebRequest(req);

                return handler != null ? handler.text : "";
            }
        }

        public async static Task<string> SendWebMessage(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            var message = await SendWebMessageText(method_type, method_name, data1, data2);
            return JWebBase.ParseWebResponse(message);
        }

        public async static Task<(string, T)> SendWebMessage<T>(eWebRequestMethod method_type, string method_name, object data1, object data2 = null)
        {
            var message = await SendWebMessageText(method_type, method_name, data1, data2);
            return JWebBase.ParseWebResponse<T>(message);
        }
    }

    public static class JWebBase
    {
        /// <summary>
        /// 600000 milliseconds is 10 minutes, so ServicePoint-based clients in the process reuse
        /// resolved addresses that long.
        /// </summary>
        static JWebBase()
        {
            ServicePointManager.DnsRefreshTimeout = 600000;
        }

        /// <summary>
        /// Every request method here builds its URL from this value, so changing it redirects all
        /// later calls.
        /// </summary>
        public static string BaseUrl { get; set; } = "http://127.0.0.1/api";

        public static string MakeUrl(string base_url, string method_name, params string[] segments)
        {
            //Segment는 각 Arguments의 구분 문자열

            //ex)
            //MakeUrl("BaseUrl", "method_name", "name", "abc", "age", "25")
            //결과 : BaseUrl/method_name?name=abc,age=25
            var url = base_url + "/" + method_name;
            // Segments must come in name/value pairs. An odd count makes segments[j + 1] run past
            // the end and throws IndexOutOfRangeException.
            if (segments.Length > 0)
            {
                url += "?";
                // j steps by 2, so each pass takes one name and its value.
                for (int j = 0; j < segments.Length; j += 2)
                {
                    if (j > 0)
                        url += ",";
                    url += string.Format("{0}={1}", segments[j], segments[j + 1]);
                }
            }

            return url;
        }

        /// <summary>
        /// Expects a JSON array whose first element is the message string; an empty answer gives
        /// null, while malformed JSON or an empty array throws here, unlike the generic overload.
        /// </summary>
        public static string ParseWebResponse(string response)
        {
            var response_obj = JsonConvert.DeserializeObject<object[]>(response);
            return response_obj?[0] as string;
        }

        /// <summary>
        /// Any parse failure, including an empty or null reply, comes back as the exception's
        /// message with default data. A first element that is not a string gives a null message.
        /// For ["Success", {"Id":3}] the message is Success and the object is read into T; for
        /// ["Fail"] the data is default.
        /// </summary>
        public static (string, T) ParseWebResponse<T>(string response)
        {
            string message = null;
            T data;

            try
            {
                var response_obj = JsonConvert.DeserializeObject<object[]>(response);
                message = response_obj[0] as string;

                if (response_obj.Length > 1)
                    data = JsonConvert.DeserializeObject<T>(response_obj[1].ToString());
                else
                    data = default;
            }
            catch (Exception e)
            {
                message = e.Message;

                data = default;
            }

            return (message, data);
        }

        public class WebJsonResponse<T>
        {
            public string Result { get; set; }
            public T Data { get; set; }
        }
    }
}
