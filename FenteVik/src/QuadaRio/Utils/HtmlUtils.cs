using System.Net;
using System.Text.RegularExpressions;

namespace QuadaRio.Utils
{
    /// <summary>
    /// Reads the error page the server sends with a 401:
    /// &lt;span id="errorType"&gt;…&lt;/span&gt;&lt;span id="errorMessage"&gt;…&lt;/span&gt;.
    /// </summary>
    public static class HtmlUtils
    {
        public static string GetErrorTypeFromHTML(string html)
        {
            return GetElementText(html, "errorType");
        }

        public static string GetErrorMessageFromHTML(string html)
        {
            return GetElementText(html, "errorMessage");
        }

        /// <summary>
        /// Text of the element with the given id, without tags and entities; blank when absent.
        /// </summary>
        private static string GetElementText(string html, string id)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }
            Match match = Regex.Match(html, "<(\\w+)[^>]*\\sid\\s*=\\s*[\"']" + id + "[\"'][^>]*>(.*?)</\\1\\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return match.Success ? WebUtility.HtmlDecode(Regex.Replace(match.Groups[2].Value, "<[^>]*>", "")).Trim() : "";
        }
    }
}
