// Part of the stand-in Outlook: turns mail HTML into its plain-text body, keeping where each character came from,
// and plain text back into HTML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace OutlookHost.Model
{
    static class HtmlText
    {
        static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "tr", "li", "table", "blockquote", "h1", "h2", "h3", "h4", "h5", "h6" };
        static readonly HashSet<string> Hidden = new HashSet<string> { "head", "style", "script", "title" };

        /// <summary>Text of the HTML; character i comes from html[Pos[i], Pos[i]+Len[i]) (Len 0: made by a tag or shares the next span).</summary>
        internal sealed class Map
        {
            public string Text;
            public List<int> Pos, Len;
            public int End; // where text appended at the end goes: before </body>
            public int HtmlAt(int p) => p < Text.Length ? Pos[p] : End;
            public int HtmlAfter(int p) => p > 0 ? Pos[p - 1] + Len[p - 1] : HtmlAt(0);
            public int TextAt(int h) { int i = Pos.FindIndex(x => x >= h); return i < 0 ? Text.Length : i; }
        }

        internal static string ToText(string html) => Parse(html).Text;

        internal static Map Parse(string html)
        {
            var sb = new StringBuilder();
            var pos = new List<int>();
            var len = new List<int>();
            bool run = false; // the last character is a collapsed whitespace run
            void Emit(char c, int p, int l) { sb.Append(c); pos.Add(p); len.Add(l); run = false; }
            void Break(int p) { if (sb.Length > 0 && sb[sb.Length - 1] != '\n') { Emit('\r', p, 0); Emit('\n', p, 0); } }
            int i = 0, n = html.Length, end = n;
            while (i < n)
            {
                char c = html[i];
                if (c == '<' && i + 1 < n && (char.IsLetter(html[i + 1]) || html[i + 1] == '/' || html[i + 1] == '!'))
                {
                    if (string.CompareOrdinal(html, i, "<!--", 0, 4) == 0) { int k = html.IndexOf("-->", i + 4, StringComparison.Ordinal); i = k < 0 ? n : k + 3; continue; }
                    int j = html.IndexOf('>', i);
                    if (j < 0) j = n - 1;
                    int s = i + 1;
                    bool closing = html[s] == '/';
                    if (closing) s++;
                    int e = s;
                    while (e < j && char.IsLetterOrDigit(html[e])) e++;
                    string name = html.Substring(s, e - s).ToLowerInvariant();
                    if (closing && (name == "body" || name == "html")) { end = i; break; }
                    if (!closing && Hidden.Contains(name))
                    {
                        int k = html.IndexOf("</" + name, j, StringComparison.OrdinalIgnoreCase);
                        j = k < 0 ? n - 1 : Math.Max(k, html.IndexOf('>', k));
                    }
                    else if (name == "br") { Emit('\r', i, 0); Emit('\n', i, j + 1 - i); }
                    else if (name == "td" || name == "th") { if (closing) Emit('\t', i, 0); }
                    else if (Blocks.Contains(name)) Break(i);
                    i = j + 1;
                    continue;
                }
                if (c == '&')
                {
                    int k = html.IndexOf(';', i);
                    if (k > i && k - i <= 10)
                    {
                        string entity = html.Substring(i, k - i + 1), d = WebUtility.HtmlDecode(entity);
                        if (d != entity)
                        {
                            for (int q = 0; q < d.Length; q++) Emit(d[q] == '\u00A0' ? ' ' : d[q], i, q == d.Length - 1 ? entity.Length : 0);
                            i = k + 1;
                            continue;
                        }
                    }
                }
                if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f')
                {
                    int s = i;
                    while (i < n && (html[i] == ' ' || html[i] == '\t' || html[i] == '\r' || html[i] == '\n' || html[i] == '\f')) i++;
                    if (sb.Length > 0 && !char.IsWhiteSpace(sb[sb.Length - 1])) { Emit(' ', s, i - s); run = true; }
                    continue;
                }
                Emit(c == '\u00A0' ? ' ' : c, i, 1);
                i++;
            }
            if (run) { sb.Length--; pos.RemoveAt(pos.Count - 1); len.RemoveAt(len.Count - 1); }
            return new Map { Text = sb.ToString(), Pos = pos, Len = len, End = end };
        }

        /// <summary>Plain text as HTML: escaped, line breaks as &lt;br&gt;, repeated and leading spaces kept.</summary>
        internal static string Escape(string text)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\t': sb.Append("&#9;"); break;
                    case '\r': if (i + 1 < text.Length && text[i + 1] == '\n') i++; sb.Append("<br>"); break;
                    case '\n': case '\v': sb.Append("<br>"); break;
                    case ' ': sb.Append(i == 0 || char.IsWhiteSpace(text[i - 1]) ? "&nbsp;" : " "); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        internal static string Wrap(string text) => "<html><body>" + Escape(text) + "</body></html>";

        internal static string Inner(string html)
        {
            var m = Regex.Match(html, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : html;
        }

        static Regex Attribute(string name) => new Regex(@"\s" + name + @"\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);

        internal static string GetAttr(string html, int tag, string name)
        {
            var m = Attribute(name).Match(html.Substring(tag, html.IndexOf('>', tag) - tag));
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value.Trim('"', '\'')) : null;
        }

        /// <summary>Sets an attribute of the tag that starts at html[tag].</summary>
        internal static string SetAttr(string html, int tag, string name, string value)
        {
            int close = html.IndexOf('>', tag);
            string t = html.Substring(tag, close - tag), attr = " " + name + "=\"" + WebUtility.HtmlEncode(value) + "\"";
            var rx = Attribute(name);
            t = rx.IsMatch(t) ? rx.Replace(t, attr, 1) : t + attr;
            return html.Substring(0, tag) + t + html.Substring(close);
        }

        internal static string SetStyle(string html, int tag, string property, string value)
        {
            var parts = (GetAttr(html, tag, "style") ?? "").Split(';').Select(x => x.Trim())
                .Where(x => x.Length > 0 && !x.StartsWith(property + ":", StringComparison.OrdinalIgnoreCase)).ToList();
            parts.Add(property + ":" + value);
            return SetAttr(html, tag, "style", string.Join(";", parts));
        }

        /// <summary>A Word colour (0x00BBGGRR; negative = automatic) as CSS.</summary>
        internal static string Css(int color) => color < 0 ? "inherit" : "#" + (color & 0xFF).ToString("X2") + ((color >> 8) & 0xFF).ToString("X2") + ((color >> 16) & 0xFF).ToString("X2");
    }
}
