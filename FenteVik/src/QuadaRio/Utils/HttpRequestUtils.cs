using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace QuadaRio.Utils
{
    public static class HttpRequestUtils
    {
        /// <summary>
        /// Header that carries the anti-CSRF token (from the anticsrfattr cookie) of a session.
        /// </summary>
        public const string ANTI_CSRF_HEADER = "X-Anti-CSRF-Token";

        private static readonly MediaTypeWithQualityHeaderValue JsonAccept = new MediaTypeWithQualityHeaderValue("application/json");

        /// <summary>
        /// A client counts as authorised when its default headers carry an Authorization header,
        /// the anti-CSRF header or a JSESSIONID cookie.
        /// </summary>
        public static void ValidateAuthorisedHttpClient(HttpClient httpClient)
        {
            if (httpClient == null)
            {
                throw new ArgumentNullException("httpClient");
            }
            HttpRequestHeaders headers = httpClient.DefaultRequestHeaders;
            if (headers.Authorization == null && !headers.Contains(ANTI_CSRF_HEADER)
                && !(headers.TryGetValues("Cookie", out var cookies) && cookies.Any(c => c.Contains("JSESSIONID="))))
            {
                throw new InvalidOperationException("The HttpClient is not authorised.");
            }
        }

        public static void RemoveAcceptHeader(HttpRequestHeaders headers)
        {
            headers.Accept.Remove(JsonAccept);
        }

        public static void AddAcceptHeader(HttpRequestHeaders headers)
        {
            if (!headers.Accept.Contains(JsonAccept))
            {
                headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
        }
    }
}
