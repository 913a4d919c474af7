// Plain stand-in for the Edge WebView2 engine, which can't run here: it renders nothing, follows a URL's HTTP
// redirects (NavigationStarting/NavigationCompleted per hop) and hands out the cookies it received.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
        /// <summary>
        /// Unlike the real options class, this constructor drops the browser arguments, language
        /// and target version, and there are no AdditionalBrowserArguments, Language or
        /// TargetCompatibleBrowserVersion properties to read them back.
        /// </summary>
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments = null, string language = null,
            string targetCompatibleBrowserVersion = null, bool allowSingleSignOnUsingOSPrimaryAccount = false)
        {
            AllowSingleSignOnUsingOSPrimaryAccount = allowSingleSignOnUsingOSPrimaryAccount;
        }

        public bool AllowSingleSignOnUsingOSPrimaryAccount { get; set; }
    }

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment() { }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null,
            CoreWebView2EnvironmentOptions options = null)
        {
            // Folders and options are ignored and no runtime is looked for, so this stub never
            // fails, unlike the real CreateAsync, which fails when no WebView2 Runtime is
            // installed.
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public string Uri { get; internal set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        public bool IsSuccess { get; internal set; }
        public int HttpStatusCode { get; internal set; }
    }

    public class CoreWebView2DOMContentLoadedEventArgs : EventArgs { }

    public enum CoreWebView2CookieSameSiteKind { None, Lax, Strict }

    public class CoreWebView2Cookie
    {
        internal CoreWebView2Cookie() { }

        public string Name { get; internal set; }
        public string Value { get; set; }
        public string Domain { get; internal set; }
        public string Path { get; internal set; }
        public DateTime Expires { get; set; }
        public bool IsSecure { get; set; }
        public bool IsHttpOnly { get; set; }
        public CoreWebView2CookieSameSiteKind SameSite { get; set; } = CoreWebView2CookieSameSiteKind.Lax;
        public bool IsSession => Expires == DateTime.MinValue;

        public Cookie ToSystemNetCookie()
        {
            return WithFlags(new Cookie(Name, Value, Path, Domain));
        }

        internal Cookie WithFlags(Cookie cookie)
        {
            cookie.Expires = Expires;
            cookie.Secure = IsSecure;
            cookie.HttpOnly = IsHttpOnly;
            return cookie;
        }
    }

    public class CoreWebView2CookieManager
    {
        internal CookieContainer Container = new CookieContainer();

        internal CoreWebView2CookieManager() { }

        public CoreWebView2Cookie CreateCookie(string name, string value, string Domain, string Path)
        {
            return new CoreWebView2Cookie { Name = name, Value = value, Domain = Domain, Path = Path };
        }

        // A domain without a leading dot means a host-only cookie, stored as the cookies the hosts set are, so a
        // later Set-Cookie of the same name replaces it.
        public void AddOrUpdateCookie(CoreWebView2Cookie cookie)
        {
            if (cookie.Domain.StartsWith("."))
                Container.Add(cookie.ToSystemNetCookie());
            else
                Container.Add(new UriBuilder(cookie.IsSecure ? "https" : "http", cookie.Domain) { Path = cookie.Path }.Uri,
                    cookie.WithFlags(new Cookie(cookie.Name, cookie.Value, cookie.Path)));
        }

        public void DeleteAllCookies()
        {
            Container = new CookieContainer();
        }

        public Task<List<CoreWebView2Cookie>> GetCookiesAsync(string uri)
        {
            var cookies = new List<CoreWebView2Cookie>();
            foreach (Cookie c in Container.GetCookies(new Uri(uri)))
            {
                cookies.Add(new CoreWebView2Cookie { Name = c.Name, Value = c.Value, Domain = c.Domain, Path = c.Path,
                    Expires = c.Expires, IsSecure = c.Secure, IsHttpOnly = c.HttpOnly });
            }
            return Task.FromResult(cookies);
        }
    }

    public class CoreWebView2
    {
        private const int MaxRedirects = 20;
        private readonly List<string> history = new List<string>();
        private int current = -1;
        private CancellationTokenSource navigation;

        internal CoreWebView2() { }

        public string Source { get; private set; } = "about:blank";
        public CoreWebView2CookieManager CookieManager { get; } = new CoreWebView2CookieManager();
        public bool CanGoBack => current > 0;
        public bool CanGoForward => current < history.Count - 1;

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2DOMContentLoadedEventArgs> DOMContentLoaded;

        public void Navigate(string uri)
        {
            var target = new Uri(uri);
            history.RemoveRange(current + 1, history.Count - current - 1);
            history.Add(target.AbsoluteUri);
            Load(target, ++current);
        }

        public void GoBack()
        {
            if (CanGoBack)
                Load(new Uri(history[--current]), current);
        }

        public void GoForward()
        {
            if (CanGoForward)
                Load(new Uri(history[++current]), current);
        }

        public void Stop()
        {
            navigation?.Cancel();
        }

        // Follows the redirects by hand, so every hop raises NavigationStarting and NavigationCompleted; only the
        // final document raises DOMContentLoaded. A newer navigation or Stop ends this one silently.
        private async void Load(Uri url, int entry)
        {
            navigation?.Cancel();
            navigation = new CancellationTokenSource();
            CancellationToken token = navigation.Token;
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = CookieManager.Container }))
            {
                for (int hop = 0; hop <= MaxRedirects; hop++)
                {
                    // Handlers cannot cancel here because the args carry only Uri, unlike the real
                    // args, whose Cancel property stops the navigation.
                    NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs { Uri = url.AbsoluteUri });
                    int status;
                    Uri location;
                    try
                    {
                        using (HttpResponseMessage response = await client.GetAsync(url, token))
                        {
                            status = (int)response.StatusCode;
                            location = status >= 300 && status < 400 ? response.Headers.Location : null;
                        }
                    }
                    catch (Exception)
                    {
                        // The real control reports a navigation ended by Stop or by a newer
                        // navigation through NavigationCompleted with IsSuccess false; this stub
                        // raises nothing then.
                        if (!token.IsCancellationRequested)
                            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
                        return;
                    }
                    if (token.IsCancellationRequested)
                        return;
                    Source = url.AbsoluteUri;
                    if (location == null)
                    {
                        if (entry < history.Count)
                            history[entry] = Source;
                        DOMContentLoaded?.Invoke(this, new CoreWebView2DOMContentLoadedEventArgs());
                        if (token.IsCancellationRequested)
                            return;
                    }
                    // This stub raises NavigationCompleted once per redirect hop, whereas the real
                    // control raises it once per navigation, after the final document.
                    NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs { IsSuccess = status < 400, HttpStatusCode = status });
                    if (location == null || token.IsCancellationRequested)
                        return;
                    url = new Uri(url, location);
                }
            }
        }
    }
}
