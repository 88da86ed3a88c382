/*
 * Async string wrappers for each HTTP verb, all funnelled into SendAsync, which returns the
 * response body as text. MakeJsonContent serialises any object with Newtonsoft.Json into a UTF-8
 * JSON body for the Post, Put and Patch calls.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Zensator.Network
{
    public enum eWebRequestMethod { Get, Post, Put, Patch, Delete }

    public static class JWebClient
    {
        /// <summary>
        /// One static client serves every request, so connections are reused across calls.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();

        public static Task<string> GetStringAsync(string url) => SendAsync(HttpMethod.Get, url, null);
        public static Task<string> DeleteStringAsync(string url) => SendAsync(HttpMethod.Delete, url, null);
        public static Task<string> PostStringAsync(string url, HttpContent content) => SendAsync(HttpMethod.Post, url, content);
        public static Task<string> PutStringAsync(string url, HttpContent content) => SendAsync(HttpMethod.Put, url, content);
        public static Task<string> PatchStringAsync(string url, HttpContent content) => SendAsync(HttpMethod.Patch, url, content);

        public static StringContent MakeJsonContent(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        // An HTTP error status still gives its body; only a failed connection throws.
        private static async Task<string> SendAsync(HttpMethod method, string url, HttpContent content)
        {
            // Disposing the request also disposes the content passed in, so a StringContent from
            // MakeJsonContent cannot be sent twice.
            using (var request = new HttpRequestMessage(method, url) { Content = content })
            using (var response = await _client.SendAsync(request))
            {
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
