/*
 * Runs an interactive SAML sign-in inside an embedded WebView2 browser and captures the server
 * session cookies it produces. The constructor creates the browser environment and starts
 * initialization; the initialization-completed handler replays any saved identity-provider
 * cookies, attaches the navigation handlers and loads the login URL. Navigation handlers mark the
 * identity provider as visited once any host other than the server's has loaded, and swap between
 * the browser and a loading image. When a server page finishes loading after that visit, the
 * session cookies and a snapshot of the provider's cookies are stored and the form closes. Closing
 * turns the stored values into Result and wipes the browser's cookies, so callers read the public
 * properties only after the form has closed.
 */
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    public partial class SAMLAuthenticationForm: Form
    {
        /// <summary>
        /// Default login path, used by GetSamlLoginUrl when the profile gives none and by the
        /// clear-and-reload button directly.
        /// </summary>
        private const string SAML_LOGIN_SUFFIX = "saml/login";
        /// <summary>
        /// Both cookie names are matched case-insensitively against the server's cookies; each must
        /// end up non-blank for a Success result.
        /// </summary>
        private const string JSESSIONID_COOKIE_NAME = "JSESSIONID";
        private const string ANTICSRFTOKEN_COOKIE_NAME = "anticsrfattr";
        private static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Uri serverUrl;
        private Uri idpUrl;
        /// <summary>
        /// Becomes true in CheckIdpVisited once a completed navigation lands on a foreign host;
        /// DocumentCompleted requires it, so a server page loaded before the redirect to the
        /// provider does not end the login.
        /// </summary>
        private bool idpVisited;
        /// <summary>
        /// Set only by DocumentCompleted just before it closes the form; any other close leaves it
        /// false.
        /// </summary>
        private bool closedByLogin = false;
        /// <summary>
        /// Kept until initialization completes, because navigation needs CoreWebView2, which does
        /// not exist yet in the constructor.
        /// </summary>
        private string loginUrl;
        private Microsoft.Web.WebView2.Core.CoreWebView2Environment environment;

        public string JSessionId { get; private set; }
        public string AntiCsrfToken { get; private set; }
        public SolrivikSession IdpSession { get; private set; }
        /// <summary>
        /// Null until FormClosing runs.
        /// </summary>
        public SolrivikClientResult Result { get; private set; }

        /// <summary>
        /// False only when the capture path closed the form, which does not imply success: that
        /// path closes even when the cookies are missing, so check Result as well.
        /// </summary>
        public bool CancelledByUser
        {
            get
            {
                return !closedByLogin;
            }
        }

        public SAMLAuthenticationForm(string serverUrl, string loginUrl, SolrivikSession existingIdpSession = null)
        {
            InitializeComponent();
            Task<Microsoft.Web.WebView2.Core.CoreWebView2Environment> environmentTask;
            // With conditional access on, the environment may sign in with the operating system's
            // primary account; both branches use the same data folder from ConfigurationHelper.
            if (ApplicationSettings.Default.EnableConditionalAccess)
            {
                log.Info("Enable conditional access.");
                var options = new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions(null, null, null, false)
                {
                    AllowSingleSignOnUsingOSPrimaryAccount = true
                };
                // The browser environment is awaited before EnsureCoreWebView2Async, which needs it.
                environmentTask = Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, ConfigurationHelper.GetSamlWebCacheDirectory(),
                    options);
            }
            else
            {
                log.Info("Disable conditional access.");
                environmentTask = Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, ConfigurationHelper.GetSamlWebCacheDirectory(),
                    null);
            }

            this.loginUrl = loginUrl;
            // Subscribed before initialization starts so the completion event cannot be missed;
            // that handler carries on the startup.
            webBrowser.CoreWebView2InitializationCompleted += WebBrowser_CoreWebView2InitializationCompleted;

            // Not awaited, since a constructor cannot await; the rest of the constructor runs
            // while the environment is still being created.
            InitializeWebViewAsync(environmentTask);
            log.Debug($"WebBrowser Version: {webBrowser.ProductVersion}");
            // A saved session with URL and cookies starts the form minimized so a silent re-login
            // can finish unseen, and presets idpUrl so its cookies are replayed; DocumentCompleted
            // restores the window on any page that does not complete the login.
            if (existingIdpSession != null && existingIdpSession.Url != null && existingIdpSession.Cookies != null)
            {
                log.Debug("Found existing Idp session");
                WindowState = FormWindowState.Minimized;
                IdpSession = existingIdpSession;
                idpVisited = false;
                idpUrl = existingIdpSession.Url;
            }
            else
            {
                log.Debug("No existing Idp session exists.");
                WindowState = FormWindowState.Normal; 
            }

            // localized strings 
            Text = SOLRIVIKStrings.SAMLAuthenticationForm_Title; 
            btnBack.Text = SOLRIVIKStrings.SAMLAuthenticationForm_btnBack;
            btnFoward.Text = SOLRIVIKStrings.SAMLAuthenticationForm_btnForward;
            btnClear.Text = SOLRIVIKStrings.SAMLAuthenticationForm_btnClearCache;

            this.serverUrl = new Uri(serverUrl);
        }

        /// <summary>
        /// Awaits the environment and binds it to the control, which then raises
        /// CoreWebView2InitializationCompleted.
        /// </summary>
        private async Task InitializeWebViewAsync(Task<Microsoft.Web.WebView2.Core.CoreWebView2Environment> environmentTask)
        {
            environment = await environmentTask;
            await webBrowser.EnsureCoreWebView2Async(environment);
        }

        public static string GetSamlLoginUrl(SolrivikUserAccount userAccount, string serverUrl)
        {
            string suffix = SAML_LOGIN_SUFFIX;
            if(userAccount?.ProfileData?.Profile?.SamlLoginUrl != null)
            {
                suffix = userAccount?.ProfileData?.Profile?.SamlLoginUrl;
                log.Debug($"Override the hardcoded SAML Login suffix: '{suffix}'");
            }

            if (suffix.StartsWith("/"))
            {
                suffix = suffix.Substring(1); // remove leading /
                log.Debug("Remove leading / from suffix.");
            }

            if (serverUrl.EndsWith("/"))
            {
                serverUrl = serverUrl.Substring(0, serverUrl.Length - 1); // remove tailing /
                log.Debug("Remove tailing / from server url.");
            }
            serverUrl = $"{serverUrl}/{suffix}";
            log.Debug($"Use server URL: '{serverUrl}'");
            return serverUrl;
        }

        /// <summary>
        /// Stops any navigation in flight and deletes every cookie in the browser profile, not just
        /// the server's; does nothing before the browser is initialized.
        /// </summary>
        public void ClearSessionCookies()
        {
            if (webBrowser.CoreWebView2 != null)
            {
                webBrowser.CoreWebView2.Stop();
                webBrowser.CoreWebView2.CookieManager.DeleteAllCookies();
            }
        }

        /// <summary>
        /// Brackets each button action; the browser calls in between start navigation without
        /// waiting for it, so the buttons come back straight away.
        /// </summary>
        private void EnableInput(bool enable)
        {
            btnBack.Enabled = enable;
            btnFoward.Enabled = enable;
            btnClear.Enabled = enable;
        }

        /// <summary>
        /// Any host that differs from the server host, ignoring case, counts as the identity
        /// provider. idpUrl keeps the first such URL (or the saved session's), so a later hop to a
        /// third host does not replace it.
        /// </summary>
        private void CheckIdpVisited(Uri url)
        {
            if (!url.Host.Equals(serverUrl.Host, StringComparison.InvariantCultureIgnoreCase))
            {
                idpVisited = true;
                idpUrl = idpUrl == null ? url : idpUrl;
                log.Debug($"Idp {idpUrl.Host} Visited");
            }
            else
            {
                if(idpVisited)
                    log.Debug("Idp already visited");
                else
                    log.Debug("Idp not yet visited");
            }
        }

        private string ExtractJSessionId(List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> cookies)
        {
            return ExtractCookie(cookies, JSESSIONID_COOKIE_NAME);
        }

        private string ExtractAntiCSRFToken(List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> cookies)
        {
            return ExtractCookie(cookies, ANTICSRFTOKEN_COOKIE_NAME);
        }

        /// <summary>
        /// Returns the value of the first case-insensitive name match, or an empty string when the
        /// list is null, empty or has no match; FormClosing treats blank as failure.
        /// </summary>
        private string ExtractCookie(List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> cookies, string cookieKey)
        {
            if (cookies != null && cookies.Count > 0)
            {
                Microsoft.Web.WebView2.Core.CoreWebView2Cookie cookie = cookies.FirstOrDefault(c => c.Name.Equals(cookieKey, StringComparison.InvariantCultureIgnoreCase));
                if (cookie != null)
                    return cookie.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Needs CoreWebView2 to exist; it is only called from the initialization-completed
        /// handler.
        /// </summary>
        private void SetCookies(List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> cookies)
        {
            if (cookies != null && cookies.Count > 0)
            {
                foreach (Microsoft.Web.WebView2.Core.CoreWebView2Cookie cookie in cookies)
                    webBrowser.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);
            }
        }

        /// <summary>
        /// Builds a multi-line dump for trace logging, one block per cookie, or a "No Cookies
        /// found" line for a null or empty list.
        /// </summary>
        private string GetCookiesInfo(List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> cookies)
        {
            StringBuilder res = new StringBuilder();
            if (cookies != null && cookies.Count > 0)
            {
                res.AppendLine();
                foreach (Microsoft.Web.WebView2.Core.CoreWebView2Cookie c in cookies)
                    res.AppendLine(GetCookieInfo(c));
            }
            else
            {
                res.AppendLine("No Cookies found");
            }

            return res.ToString();
        }

        private string GetCookieInfo(Microsoft.Web.WebView2.Core.CoreWebView2Cookie cookie)
        {
            StringBuilder res = new StringBuilder();
            if (cookie != null)
            {
                res.AppendLine($"CoreWebView2Cookie: {cookie.Name}");
                res.AppendLine($"IsSecure: {cookie.IsSecure.ToString()}");
                res.AppendLine($"Path: {cookie.Path}");
                // Expiry is written day-month-year with a 24-hour clock.
                res.AppendLine($"Expires: {cookie.Expires.ToString("dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)}");
                res.AppendLine($"HttpOnly: {cookie.IsHttpOnly.ToString()}");
                res.AppendLine($"SameSite: {cookie.SameSite.ToString()}");
                res.AppendLine($"IsSession: {cookie.IsSession.ToString()}");
                res.AppendLine($"Value: {cookie.Value.Truncate(10)}");
            }
            return res.ToString();
        }

        /// <summary>
        /// Builds a System.Net container from the browser's cookies so the provider session can
        /// outlive this form and its browser.
        /// </summary>
        private CookieContainer ConvertToNetCookieContainer(List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> cookies)
        {
            CookieContainer cookieContainer = new CookieContainer();
       
            if (cookies != null && cookies.Count > 0)
            {
                foreach (Microsoft.Web.WebView2.Core.CoreWebView2Cookie cookie in cookies)
                    cookieContainer.Add(cookie.ToSystemNetCookie());
            }
            return cookieContainer;
        }

        /// <summary>
        /// Copies only the cookies the container returns for the given URI, and carries over only
        /// name, value, domain and path; expiry, secure and HttpOnly flags take CreateCookie's
        /// defaults. Needs an initialized browser.
        /// </summary>
        private List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> ConvertToWebViewCookieList(CookieContainer cookieContainer, Uri uri)
        {
            List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie> webViewCookies = new List<Microsoft.Web.WebView2.Core.CoreWebView2Cookie>();
            if (cookieContainer != null && cookieContainer.Count > 0)
            {
                foreach (Cookie cookie in cookieContainer.GetCookies(uri))
                {
                    var wvCookie = webBrowser.CoreWebView2.CookieManager.CreateCookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path);
                    webViewCookies.Add(wvCookie);
                }
            }

            return webViewCookies;
        }

        /// <summary>
        /// If initialization fails nothing is loaded and the form waits for the user to close it,
        /// which then yields a Fail result. On success, saved cookies are set before handlers are
        /// attached and the first navigation starts, so the first request to the provider can carry
        /// them.
        /// </summary>
        private void WebBrowser_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.IsSuccess && webBrowser.CoreWebView2 != null)
            {
                if (IdpSession != null && idpUrl != null && IdpSession.Cookies != null)
                {
                    log.Debug($"Set cookies from existing Idp Session Url: {idpUrl?.ToString()}");
                    log.Trace(IdpSession.GetCookiesInfo());
                    var webViewCookies = ConvertToWebViewCookieList(IdpSession.Cookies, idpUrl);
                    log.Debug($"Converted cookies from existing Idp Session to CoreWebView2Cookies");
                    log.Trace(GetCookiesInfo(webViewCookies));
                    log.Debug($"Setting CoreWebView2Cookies");
                    SetCookies(webViewCookies);
                }

                webBrowser.CoreWebView2.DOMContentLoaded += WebBrowser_DocumentCompleted;
                webBrowser.CoreWebView2.NavigationStarting += WebBrowser_Navigating;
                webBrowser.CoreWebView2.NavigationCompleted += WebBrowser_Navigated;

                webBrowser.CoreWebView2.Navigate(loginUrl);
            }
        }

        /// <summary>
        /// Shows the browser only for foreign hosts; pages on the server host, such as the redirect
        /// to the provider and the final landing page, stay hidden behind the loading image.
        /// </summary>
        private void WebBrowser_Navigating(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            log.Debug($"Web Browser Navigating to: {e.Uri}");

            // show the embedded webbrowser only while loading a url outside of the original host
            webBrowser.Visible = !new Uri(e.Uri).Host.Equals(serverUrl.Host, StringComparison.InvariantCultureIgnoreCase);
            pictureBoxLoading.Visible = !webBrowser.Visible;
        }

        /// <summary>
        /// Reads Source rather than the start URL, so visibility and the visit check follow the
        /// address actually reached after redirects.
        /// </summary>
        private void WebBrowser_Navigated(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            Uri url = new Uri(((Microsoft.Web.WebView2.Core.CoreWebView2)sender).Source);
            log.Debug($"Web Browser Navigated to: {url}");
            CheckIdpVisited(url);
            webBrowser.Visible = !url.Host.Equals(serverUrl.Host, StringComparison.InvariantCultureIgnoreCase);
            pictureBoxLoading.Visible = !webBrowser.Visible;
        }

        /// <summary>
        /// Capture fires only for a server-host page loaded after the provider was visited, e.g.
        /// login URL on the server, redirect to the provider, user signs in, provider returns to
        /// the server, page loads here. Every other page restores the window so the user can
        /// interact.
        /// </summary>
        private async void WebBrowser_DocumentCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2DOMContentLoadedEventArgs e)
        {
            Uri url = new Uri(((Microsoft.Web.WebView2.Core.CoreWebView2)sender).Source);
            log.Debug($"Web Browser DocumentCompleted for: {url}");
            if (url.Host.Equals(serverUrl.Host) && idpVisited)
            {
                var cookies = await webBrowser.CoreWebView2.CookieManager.GetCookiesAsync(serverUrl.AbsoluteUri);
                if (cookies != null)
                {
                    JSessionId = ExtractJSessionId(cookies);
                    AntiCsrfToken = ExtractAntiCSRFToken(cookies);
                    log.Trace($"Got from cookieContainer JSessionId: {(string.IsNullOrEmpty(JSessionId) ? "<none>" : "<set>")}");
                    log.Trace($"Got from cookieContainer AntiCsrfToken: {(string.IsNullOrEmpty(AntiCsrfToken) ? "<none>" : "<set>")}");
                }

                // The provider's cookies are stored as a session that can be passed to a later
                // form as existingIdpSession.
                if (idpUrl != null)
                {
                    var idpCookies = await webBrowser.CoreWebView2.CookieManager.GetCookiesAsync(idpUrl.AbsoluteUri);
                    log.Debug($"Got cookies CoreWebView2Cookies from Webrowser for URL {idpUrl.AbsoluteUri}");
                    log.Trace(GetCookiesInfo(idpCookies));

                    IdpSession = new SolrivikSession(idpUrl, ConvertToNetCookieContainer(idpCookies));
                    if(IdpSession != null)
                    {
                        log.Debug($"Created SolrivikSession with System.Net Cookies for: {IdpSession.Url.AbsoluteUri}");
                        log.Trace(IdpSession.GetCookiesInfo());
                    }
                }

                // Set before Close so CancelledByUser reads false; Close raises FormClosing, which
                // derives Result from the values just read.
                closedByLogin = true;
                this.Close();
            }
            else
            {
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Handlers are removed first so no further browser events reach the closing form.
        /// JSESSIONID is checked before the anti-CSRF token, so a missing session cookie is
        /// reported even when both are absent. A failed result drops IdpSession so it is not
        /// reused, and cookies are cleared last, after their values were copied out.
        /// </summary>
        private void SAMLAuthenticationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (webBrowser.CoreWebView2 != null)
            {
                webBrowser.CoreWebView2.DOMContentLoaded -= WebBrowser_DocumentCompleted;
                webBrowser.CoreWebView2.NavigationStarting -= WebBrowser_Navigating;
                webBrowser.CoreWebView2.NavigationCompleted -= WebBrowser_Navigated;
            }

            if (string.IsNullOrWhiteSpace(JSessionId))
                Result = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail, "No JSESSIONID cookie found after SAML auth.", "SAML failed: No JSESSIONID found");
            else if (string.IsNullOrWhiteSpace(AntiCsrfToken))
                Result = new SolrivikClientResult(SolrivikClientResult.Outcome.Fail, "No AntiCSRFToken found after SAML auth.", "SAML failed: No AntiCSRFToken found");
            else
                Result = new SolrivikClientResult(SolrivikClientResult.Outcome.Success);

            if (!Result.Passed && IdpSession != null)
            {
                IdpSession = null;
            }

            ClearSessionCookies();
        }

        /// <summary>
        /// Moves only when the history allows it; before initialization the click does nothing.
        /// </summary>
        private void btnFoward_Click(object sender, EventArgs e)
        {
            EnableInput(false);
            if (webBrowser.CoreWebView2 != null && webBrowser.CoreWebView2.CanGoForward)
                webBrowser.CoreWebView2.GoForward();
            EnableInput(true);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            EnableInput(false);
            if (webBrowser.CoreWebView2 != null && webBrowser.CoreWebView2.CanGoBack)
                webBrowser.CoreWebView2.GoBack();
            EnableInput(true);
        }

        /// <summary>
        /// Wipes all cookies and reloads the server URL plus the built-in suffix, not loginUrl, so
        /// a profile-specific login path is not used here.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            EnableInput(false);
            if (webBrowser.CoreWebView2 != null)
            {
                ClearSessionCookies();
                webBrowser.CoreWebView2.Navigate(serverUrl?.ToString() + SAML_LOGIN_SUFFIX);
            }
            EnableInput(true);
        }
    }
}
