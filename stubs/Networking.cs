// Stand-in for UnityEngine.Networking: UnityWebRequest and its parts, doing real requests over HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data) { sectionName = name; sectionData = Encoding.UTF8.GetBytes(data); }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => "text/plain; charset=utf-8";
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType ?? "application/octet-stream";
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// The shared HttpClient keeps its default 100-second timeout, so a slow request ends as a
        /// ConnectionError here. Unity's default timeout of 0 waits without limit.
        /// </summary>
        static readonly HttpClient _client = new HttpClient();
        readonly string _url;
        readonly HttpMethod _method;
        readonly HttpContent _content;

        UnityWebRequest(string url, HttpMethod method, HttpContent content) { _url = url; _method = method; _content = content; }

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        static HttpContent Raw(byte[] data, string type)
        {
            var c = new ByteArrayContent(data);
            c.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
            return c;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, HttpMethod.Get, null);
        /// <summary>
        /// postData is sent as raw UTF-8 bytes here, whereas Unity's UnityWebRequest.Post with a
        /// string URL-escapes the data first.
        /// </summary>
        public static UnityWebRequest Post(string url, string postData) =>
            new UnityWebRequest(url, HttpMethod.Post, Raw(Encoding.UTF8.GetBytes(postData), "application/x-www-form-urlencoded"));
        public static UnityWebRequest Post(string url, Dictionary<string, string> formFields) =>
            new UnityWebRequest(url, HttpMethod.Post, new FormUrlEncodedContent(formFields));
        public static UnityWebRequest Post(string url, List<IMultipartFormSection> multipartFormSections) =>
            Post(url, multipartFormSections, Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N")));
        public static UnityWebRequest Post(string url, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var content = new MultipartFormDataContent(Encoding.ASCII.GetString(boundary));
            foreach (var s in multipartFormSections)
            {
                if (s.fileName == null) content.Add(Raw(s.sectionData, s.contentType), s.sectionName);
                else content.Add(Raw(s.sectionData, s.contentType), s.sectionName, s.fileName);
            }
            return new UnityWebRequest(url, HttpMethod.Post, content);
        }
        public static UnityWebRequest Put(string url, string bodyData) => Put(url, Encoding.UTF8.GetBytes(bodyData));
        public static UnityWebRequest Put(string url, byte[] bodyData) =>
            new UnityWebRequest(url, HttpMethod.Put, Raw(bodyData, "application/octet-stream"));

        public void Dispose() => _content?.Dispose();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    using var response = await _client.SendAsync(new HttpRequestMessage(_method, _url) { Content = _content });
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if (response.IsSuccessStatusCode) result = Result.Success;
                    else { result = Result.ProtocolError; error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}"; }
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
                Engine.Post(() => op.Complete());
            });
            return op;
        }
    }
}
