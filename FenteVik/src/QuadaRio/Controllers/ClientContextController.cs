/*
 * Wraps a JSON-over-HTTP server API in promise-returning calls. Each public method without an
 * HttpClient forwards to an overload that takes one; that overload goes through Call or Authorised
 * into Run, which performs a blocking Request/Send on a dedicated worker thread and turns an error
 * reply into an exception via CreateException. Session state is the Cookie and anti-CSRF default
 * headers of the client, set by a constructor, by Authenticate or by SetSession. The reply caches
 * SessionUser, SessionClientConfig and SessionSubmitbox are filled by the matching getters. The
 * expected order is: construct, authenticate (unless a session is handed in), make calls, and
 * Dispose last.
 */
using FenteVik.Pip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuadaRio.Interfaces;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using QuadaRio.Models.GraphQl;
using QuadaRio.Utils;
using RSG;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace QuadaRio.Controllers
{
    /// <summary>
    /// Client of the Solrivik server over HTTP and JSON. Every call runs on a worker task and settles the returned
    /// promise; the HttpClient overloads take the same path with the caller's client. The session is the JSESSIONID
    /// cookie plus the anti-CSRF token, both kept in the client's default headers.
    /// </summary>
    public partial class ClientContextController : IClientContextController
    {
        public const int SECURITY_LEVEL_1 = 0;
        public const int SECURITY_LEVEL_2 = 10;
        public const int SECURITY_LEVEL_3 = 20;
        public const int SECURITY_LEVEL_4 = 30;

        /// <summary>
        /// Used only when serializing request bodies, so a null property is left out of the JSON:
        /// with a null disclaimer, new { disclaimerHash = (string)null } is sent as {}. Replies are
        /// deserialized with Json.NET's defaults.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        /// <summary>
        /// The controller's own client; its DefaultRequestHeaders carry the user agent, the Accept
        /// header and the session, and Dispose disposes it. Clients passed to the overloads belong
        /// to their callers.
        /// </summary>
        private readonly HttpClient httpClient;
        private readonly bool logHttpRequests;
        private readonly string username, authAppCode;
        private readonly bool isLoginDisclaimerAccepted;
        /// <summary>
        /// Not readonly, so that Dispose can drop it.
        /// </summary>
        private string password;

        /// <summary>
        /// Set only by the cache callbacks of the getters below. Authenticate and
        /// KillUsersCurrentSession clear SessionUser, so it never outlives a session change.
        /// </summary>
        public ClientConfig SessionClientConfig { get; private set; }
        public SolrivikUser SessionUser { get; private set; }
        public SolrivikSubmitbox SessionSubmitbox { get; private set; }
        public IConnectionDefinition ConnectionDefinition { get; }

        public ClientContextController(IConnectionDefinition connection, string userAgent, LogEventHandler logEventHandler, int requestTimeoutSecs, bool logHttpRequests, SecurityProtocolType securityProtocol)
        {
            // Checked first, so a null connection fails before the static log handler or the
            // process-wide protocol setting is touched.
            ConnectionDefinition = connection ?? throw new ArgumentNullException("connection");
            if (logEventHandler != null)
            {
                // Log.Handler is static, so the handler of the most recently built controller
                // serves every instance.
                Log.Handler = logEventHandler;
            }
            this.logHttpRequests = logHttpRequests;
            // The protocol is OR-ed in for the whole process; protocols that are already enabled
            // stay enabled.
            ServicePointManager.SecurityProtocol |= securityProtocol;
            // Cookies are sent as a header of their own, so a session handed in (SAML) works the same as a login.
            httpClient = new HttpClient(new HttpClientHandler { UseCookies = false, UseDefaultCredentials = connection.GetCredentials() != null });
            // A zero or negative value falls back to 100 seconds: 0 gives 100 s, while 30 gives 30
            // s.
            httpClient.Timeout = TimeSpan.FromSeconds(requestTimeoutSecs > 0 ? requestTimeoutSecs : 100);
            if (!string.IsNullOrWhiteSpace(userAgent))
            {
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
            }
            // Added to the default headers, so every request on this client gets it without
            // further work.
            HttpRequestUtils.AddAcceptHeader(httpClient.DefaultRequestHeaders);
        }

        /// <summary>
        /// Creates a controller without a session; calls that need one will fail until Authenticate
        /// or a handed-in session sets the headers.
        /// </summary>
        public ClientContextController(string server, string userAgent, LogEventHandler logEventHandler, int requestTimeoutSecs, bool logHttpRequests, SecurityProtocolType securityProtocol)
            : this(new ConnectionDefinition(server), userAgent, logEventHandler, requestTimeoutSecs, logHttpRequests, securityProtocol)
        {
        }

        public ClientContextController(string server, string userAgent, LogEventHandler logEventHandler, string jSessionId, string antiCsrfToken, int requestTimeoutSecs, bool logHttpRequests, SecurityProtocolType securityProtocol)
            : this(server, userAgent, logEventHandler, requestTimeoutSecs, logHttpRequests, securityProtocol)
        {
            // Runs after the chained constructor has created httpClient, whose default headers
            // receive the cookie and token.
            SetSession(httpClient.DefaultRequestHeaders, jSessionId, antiCsrfToken);
        }

        public ClientContextController(string server, string userAgent, string username, string password, string authAppCode, bool isLoginDisclaimerAccepted, LogEventHandler logEventHandler, int requestTimeoutSecs, bool logHttpRequests, SecurityProtocolType securityProtocol)
            : this(server, userAgent, logEventHandler, requestTimeoutSecs, logHttpRequests, securityProtocol)
        {
            // Only stored here; nothing is sent until Authenticate builds the login form from
            // these fields.
            this.username = username;
            this.password = password;
            this.authAppCode = authAppCode;
            this.isLoginDisclaimerAccepted = isLoginDisclaimerAccepted;
        }

        #region plumbing

        /// <summary>
        /// Runs work on its own thread (the requests block) and settles the promise with its result.
        /// </summary>
        private static IPromise<T> Run<T>(Func<T> work, CancellationToken cancellationToken)
        {
            // A running background task (the Solrivik connection) until settled: Outlook's Quit waits for it.
            FenteVik.Utils.ExecutionUtils.BeginTask();
            // The promise executor starts the task at once. LongRunning gives the work its own
            // thread, so the blocking .Result calls inside it do not hold a pool thread. The
            // continuation calls EndTask once the work has finished, pairing it with the BeginTask
            // above.
            return new Promise<T>((resolve, reject) => Task.Factory.StartNew(() =>
            {
                // Declared outside the try so that resolve can be called after it.
                T result;
                try
                {
                    result = work();
                }
                catch (Exception exception)
                {
                    // Blocking on .Result wraps failures in an AggregateException. Taking the base
                    // exception logs and rejects with the real cause, such as the
                    // HttpRequestException inside it.
                    Exception ex = exception is AggregateException ? exception.GetBaseException() : exception;
                    Log.Error("Solrivik request failed: " + ex.Message, ex);
                    // The promise is rejected with whatever CheckForUserCancellation returns for
                    // this exception and the caller's token.
                    reject(ExceptionHandlingUtils.CheckForUserCancellation(ex, cancellationToken));
                    return;
                }
                // Placed after the try/catch, so only exceptions from work reach the logging and
                // reject path.
                resolve(result);
            }, TaskCreationOptions.LongRunning).ContinueWith(task => FenteVik.Utils.ExecutionUtils.EndTask()));
        }

        private static IPromise<T> Authorised<T>(HttpClient client, CancellationToken cancellationToken, Func<T> work)
        {
            // The client is checked on the worker thread, so an unauthorised client rejects the
            // promise instead of throwing at the caller.
            return Run(() =>
            {
                HttpRequestUtils.ValidateAuthorisedHttpClient(client);
                return work();
            }, cancellationToken);
        }

        /// <summary>
        /// A request with a JSON reply on the session of the given client.
        /// </summary>
        private IPromise<T> Call<T>(HttpClient client, HttpMethod method, Uri url, object body, CancellationToken cancellationToken, Action<T> cache = null) where T : class
        {
            return Authorised(client, cancellationToken, () =>
            {
                T result = Request<T>(client, method, url, body, cancellationToken, logHttpRequests);
                // The cache callback runs before the promise resolves, so Then handlers already
                // see the updated Session* property. It can receive null for a blank reply, which
                // is why the callbacks use ?. on it.
                cache?.Invoke(result);
                return result;
            });
        }

        private Uri Url(string path)
        {
            return new Uri(ConnectionDefinition.GetBaseURL(), path);
        }

        /// <summary>
        /// The path with the given ids filled in; a blank id is an ArgumentNullException.
        /// </summary>
        private Uri Url(string format, params string[] ids)
        {
            // Checked before formatting, so a blank id fails with a clear message instead of
            // producing a path such as api/2/mail/ that points at the wrong resource. The reported
            // parameter name is always "uuid".
            if (ids.Any(string.IsNullOrWhiteSpace))
            {
                throw new ArgumentNullException("uuid", "Missing id for " + format);
            }
            // Each id is escaped, so a slash, '?' or space in an id stays inside its path segment:
            // "a b" in api/2/mail/{0} becomes api/2/mail/a%20b.
            return Url(string.Format(format, ids.Select(Uri.EscapeDataString).ToArray<object>()));
        }

        private static HttpResponseMessage Send(HttpClient client, HttpRequestMessage request, object body, CancellationToken cancellationToken, bool logRequest)
        {
            // A null body sends no content. HttpContent, such as the login form, is sent as it is.
            // Any other object becomes UTF-8 JSON: new { suppressNotification = true, latestApi =
            // false } is sent as {"suppressNotification":true,"latestApi":false}.
            if (body != null)
            {
                request.Content = body as HttpContent ?? new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
            }
            // Blocks the worker thread; a transport failure or cancellation surfaces as an
            // AggregateException, which Run unwraps.
            HttpResponseMessage response = client.SendAsync(request, cancellationToken).Result;
            if (logRequest)
            {
                // Only the method, the URL and the numeric status are logged, never the headers or
                // the body.
                Log.Debug(request.Method + " " + request.RequestUri + " -> " + (int)response.StatusCode);
            }
            return response;
        }

        /// <summary>
        /// Sends the request and reads the JSON reply as T (string: the raw text); an error reply is thrown as the
        /// exception SolrivikServerException makes of it.
        /// </summary>
        internal static T Request<T>(HttpClient client, HttpMethod method, Uri url, object body, CancellationToken cancellationToken, bool logRequest = false) where T : class
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, url))
            using (HttpResponseMessage response = Send(client, request, body, cancellationToken, logRequest))
            {
                // Checked before the body is read, so an error reply is handed whole to
                // CreateException.
                if (!response.IsSuccessStatusCode)
                {
                    throw CreateException(response, method + " " + url + " failed with status " + (int)response.StatusCode + " " + response.ReasonPhrase);
                }
                // A reply without content counts as empty text.
                string text = response.Content == null ? "" : response.Content.ReadAsStringAsync().Result;
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)text;
                }
                // For types other than string, a blank reply yields null rather than an error. A
                // 204 with no body therefore resolves with null, which Accepted and the cache
                // callbacks treat as missing.
                return string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<T>(text);
            }
        }

        /// <summary>
        /// Buffers the reply (SolrivikServerException reads it from a MemoryStream). For 403 and 404 the error type
        /// the server names (e.g. MailAccessDeniedException) wins over the generic one.
        /// </summary>
        internal static Exception CreateException(HttpResponseMessage response, string message)
        {
            // The body is read into memory once. Content is then replaced by a ByteArrayContent
            // holding the same bytes, with the content type restored, so the exception factory can
            // read the body again.
            byte[] bytes = response.Content == null ? new byte[0] : response.Content.ReadAsByteArrayAsync().Result;
            MediaTypeHeaderValue contentType = response.Content?.Headers.ContentType;
            response.Content = new ByteArrayContent(bytes);
            response.Content.Headers.ContentType = contentType;
            // Only 403 and 404 replies are searched for a server-named error type; every other
            // status goes straight to the generic factory below.
            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.NotFound)
            {
                SolrivikError error = null;
                try
                {
                    // A body that is not the expected JSON, such as an HTML error page, is ignored
                    // here and falls through to the generic exception. An empty body deserializes
                    // to null and does the same.
                    error = JsonConvert.DeserializeObject<SolrivikEnvelope>(Encoding.UTF8.GetString(bytes))?.Error;
                }
                catch (JsonException)
                {
                }
                if (!string.IsNullOrWhiteSpace(error?.ErrorType))
                {
                    // The server's message is preferred over the caller's, and a missing request
                    // URI becomes "".
                    return SolrivikServerException.CreateSolrivikServerException(error.ErrorType, error.Message ?? message, error.RequestUri ?? "", error.Metadata);
                }
            }
            return SolrivikServerException.CreateSolrivikServerException(response, message);
        }

        private static void SetSession(HttpRequestHeaders headers, string jSessionId, string antiCsrfToken)
        {
            // Both headers are removed first, so a new session replaces the old one instead of
            // being added next to it. Passing two nulls simply clears the session, as logout does.
            headers.Remove("Cookie");
            headers.Remove(HttpRequestUtils.ANTI_CSRF_HEADER);
            if (!string.IsNullOrWhiteSpace(jSessionId))
            {
                // For "abc" and "xyz" the cookie is "JSESSIONID=abc; anticsrfattr=xyz"; with a
                // blank token it is just "JSESSIONID=abc". A token without a session id produces
                // no cookie, only the header below.
                headers.TryAddWithoutValidation("Cookie", "JSESSIONID=" + jSessionId + (string.IsNullOrWhiteSpace(antiCsrfToken) ? "" : "; anticsrfattr=" + antiCsrfToken));
            }
            if (!string.IsNullOrWhiteSpace(antiCsrfToken))
            {
                headers.TryAddWithoutValidation(HttpRequestUtils.ANTI_CSRF_HEADER, antiCsrfToken);
            }
        }

        private static IPromise<bool> Accepted(IPromise<JObject> reply)
        {
            // Resolves true only when the reply holds "accepted": true. A null reply, a missing
            // field, JSON null or false all give false.
            return reply.Then(o => o != null && (bool?)o["accepted"] == true);
        }

        #endregion

        #region session

        public IPromise<SolrivikApiInformation> GetApiInformation(CancellationToken cancellationToken = default) => GetApiInformation(httpClient, null, cancellationToken);

        public IPromise<SolrivikApiInformation> GetApiInformation(HttpClient httpClient, HttpRequestHeaders defaultHeaders, CancellationToken cancellationToken = default)
        {
            // Uses Run without Authorised, so it works before any login.
            return Run(() =>
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Url("api/2/info")))
                {
                    // The given headers are copied onto this one request, so a caller's headers
                    // apply without changing the client's defaults. Null copies nothing.
                    CopyHeaders(defaultHeaders, request);
                    using (HttpResponseMessage response = Send(httpClient, request, null, cancellationToken, logHttpRequests))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            throw CreateException(response, "Getting the API information failed with status " + (int)response.StatusCode);
                        }
                        // The reply is deserialized directly, without Request's handling of a
                        // blank body.
                        return JsonConvert.DeserializeObject<SolrivikApiInformation>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }, cancellationToken);
        }

        public IPromise<string> Authenticate(CancellationToken cancellationToken = default) => Authenticate(httpClient, null, cancellationToken);

        /// <summary>
        /// Form login; resolves with the session id. The session cookies are kept even when the reply is a 401
        /// (the login disclaimer is read and accepted on that session).
        /// </summary>
        public IPromise<string> Authenticate(HttpClient httpClient, HttpRequestHeaders defaultHeaders, CancellationToken cancellationToken = default)
        {
            return Run(() =>
            {
                // Missing credentials are sent as empty strings rather than left out of the form.
                Dictionary<string, string> form = new Dictionary<string, string> { { "j_username", username ?? "" }, { "j_password", password ?? "" } };
                if (!string.IsNullOrWhiteSpace(authAppCode))
                {
                    // The code is trimmed, so " 123456 " is sent as "123456".
                    form[Const.TFA_AUTH_APP_KEY] = authAppCode.Trim();
                }
                if (isLoginDisclaimerAccepted)
                {
                    form[Const.LOGIN_DISCLAIMER_ACCEPTED_KEY] = "true";
                }
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Url("j_security_check")))
                {
                    CopyHeaders(defaultHeaders, request);
                    // Sends the two-letter code of the UI culture, for example "de" under a German
                    // UI.
                    request.Headers.TryAddWithoutValidation(Const.AUTH_PROP_USER_LANGUAGE, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                    using (HttpResponseMessage response = Send(httpClient, request, new FormUrlEncodedContent(form), cancellationToken, logHttpRequests))
                    {
                        // All Set-Cookie values are joined into one string, so one regex search
                        // finds a cookie wherever it appears.
                        string cookies = response.Headers.TryGetValues("Set-Cookie", out IEnumerable<string> values) ? string.Join(";", values) : "";
                        // Captures up to the first ';', ',' or whitespace: "JSESSIONID=AB12;
                        // Path=/; HttpOnly" gives "AB12". If there is no such cookie, the result
                        // is "".
                        string jSessionId = Regex.Match(cookies, "JSESSIONID=([^;,\\s]+)").Groups[1].Value;
                        // The session is replaced only when the reply set a new one; otherwise the
                        // client's existing headers stay as they were.
                        if (jSessionId.Length > 0)
                        {
                            // Written to the default headers of the client that was passed in,
                            // which is not necessarily this controller's own client.
                            SetSession(httpClient.DefaultRequestHeaders, jSessionId, Regex.Match(cookies, "anticsrfattr=([^;,\\s]+)").Groups[1].Value);
                        }
                        if (!response.IsSuccessStatusCode)
                        {
                            throw CreateException(response, "Login of " + username + " failed with status " + (int)response.StatusCode);
                        }
                        // Cleared after a successful login, so the cached user of an earlier
                        // session is not mistaken for the new one; GetSessionUser fills it again.
                        SessionUser = null;
                        // Can be "" when the login succeeded but no session cookie was set.
                        return jSessionId;
                    }
                }
            }, cancellationToken);
        }

        private static void CopyHeaders(HttpRequestHeaders headers, HttpRequestMessage request)
        {
            // Null headers become an empty sequence, so the loop copies nothing. Values are added
            // without validation, so they are copied exactly as they stand.
            foreach (KeyValuePair<string, IEnumerable<string>> header in (IEnumerable<KeyValuePair<string, IEnumerable<string>>>)headers ?? new KeyValuePair<string, IEnumerable<string>>[0])
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        public IPromise<bool> SolveAccountVerification(string userIdentifier, string code, CancellationToken cancellationToken = default)
        {
            // Runs without Authorised, because it is used before a session exists. It resolves
            // true only when the reply's "verified" is true; a null reply or a missing field gives
            // false.
            return Run(() => (bool?)Request<JObject>(httpClient, HttpMethod.Post, Url("api/2/account-verification"), new { username = userIdentifier, code }, cancellationToken, logHttpRequests)?["verified"] == true, cancellationToken);
        }

        public System.Threading.Tasks.Task<SolrivikProfileData> GetProfile(HttpClient httpClient)
        {
            // Returns a plain Task rather than a promise and bypasses Run, so there is no
            // BeginTask/EndTask bookkeeping and no error logging. Failures surface through the
            // task.
            return Task.Factory.StartNew(() => Request<SolrivikProfileData>(httpClient, HttpMethod.Get, Url("api/2/profile"), null, CancellationToken.None, logHttpRequests));
        }

        /// <summary>
        /// Blocks the caller until the reply arrives. GetAwaiter().GetResult() rethrows the task's
        /// original exception rather than an AggregateException.
        /// </summary>
        public SolrivikProfileData GetProfile() => GetProfile(httpClient).GetAwaiter().GetResult();

        public void KillUsersCurrentSession() => KillUsersCurrentSession(httpClient);

        /// <summary>
        /// Logs out; a failure is only logged. The client loses its session either way.
        /// </summary>
        public void KillUsersCurrentSession(HttpClient httpClient)
        {
            // Runs synchronously on the caller's thread. Validation and request failures both land
            // in the catch below.
            try
            {
                HttpRequestUtils.ValidateAuthorisedHttpClient(httpClient);
                // The empty object is serialized as {}, so the POST carries a JSON body. The reply
                // text is discarded.
                Request<string>(httpClient, HttpMethod.Post, Url("api/2/logout"), new object(), CancellationToken.None, logHttpRequests);
            }
            catch (Exception exception)
            {
                Log.Warn("Logout failed: " + exception.Message, exception);
            }
            // Clears the headers of the client that was passed in, whether or not the logout call
            // succeeded.
            SetSession(httpClient.DefaultRequestHeaders, null, null);
            // Cleared on this controller even when another client's session was logged out.
            SessionUser = null;
        }

        public IPromise<SolrivikUserData> GetSessionUser(CancellationToken cancellationToken = default) => GetSessionUser(httpClient, cancellationToken);

        public IPromise<SolrivikUserData> GetSessionUser(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikUserData>(httpClient, HttpMethod.Get, Url("api/2/user"), null, cancellationToken, d => SessionUser = d?.User);

        public IPromise<SolrivikClientConfigData> GetSessionClientConfigurationSettings(CancellationToken cancellationToken = default) => GetSessionClientConfigurationSettings(httpClient, cancellationToken);

        public IPromise<SolrivikClientConfigData> GetSessionClientConfigurationSettings(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikClientConfigData>(httpClient, HttpMethod.Get, Url("api/2/client-config"), null, cancellationToken, d => SessionClientConfig = d?.Config);

        public IPromise<SolrivikDisclaimerData> GetSessionUsersLoginDisclaimer(CancellationToken cancellationToken = default) => GetSessionUsersLoginDisclaimer(httpClient, cancellationToken);

        public IPromise<SolrivikDisclaimerData> GetSessionUsersLoginDisclaimer(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikDisclaimerData>(httpClient, HttpMethod.Get, Url("api/2/user/login-disclaimer"), null, cancellationToken);

        public IPromise<bool> AcceptSessionUsersLoginDisclaimer(Disclaimer disclaimer, CancellationToken cancellationToken = default) => AcceptSessionUsersLoginDisclaimer(httpClient, disclaimer, cancellationToken);

        public IPromise<bool> AcceptSessionUsersLoginDisclaimer(HttpClient httpClient, Disclaimer disclaimer, CancellationToken cancellationToken = default)
            => Accepted(Call<JObject>(httpClient, HttpMethod.Post, Url("api/2/user/login-disclaimer"), new { disclaimerHash = disclaimer?.DisclaimerHash }, cancellationToken));

        public IPromise<SolrivikDisclaimerData> GetSessionUsersDownloadDisclaimer(CancellationToken cancellationToken = default) => GetSessionUsersDownloadDisclaimer(httpClient, cancellationToken);

        public IPromise<SolrivikDisclaimerData> GetSessionUsersDownloadDisclaimer(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikDisclaimerData>(httpClient, HttpMethod.Get, Url("api/2/user/download-disclaimer"), null, cancellationToken);

        public IPromise<bool> AcceptSessionUsersDownloadDisclaimer(Disclaimer disclaimer, CancellationToken cancellationToken = default) => AcceptSessionUsersDownloadDisclaimer(httpClient, disclaimer, cancellationToken);

        public IPromise<bool> AcceptSessionUsersDownloadDisclaimer(HttpClient httpClient, Disclaimer disclaimer, CancellationToken cancellationToken = default)
            => Accepted(Call<JObject>(httpClient, HttpMethod.Post, Url("api/2/user/download-disclaimer"), new { disclaimerHash = disclaimer?.DisclaimerHash, mailUuid = disclaimer?.MailUuid }, cancellationToken));

        #endregion

        #region mails and the rest

        public IPromise<SolrivikMailData> GetMail(string mailUuid, CancellationToken cancellationToken = default) => GetMail(httpClient, mailUuid, cancellationToken);

        public IPromise<SolrivikMailData> GetMail(HttpClient httpClient, string mailUuid, CancellationToken cancellationToken = default)
            => Authorised(httpClient, cancellationToken, () => Request<SolrivikMailData>(httpClient, HttpMethod.Get, Url("api/2/mail/{0}", mailUuid), null, cancellationToken, logHttpRequests));

        public IPromise<SolrivikMailData> GetMailByDelivery(string deliveryUuid, CancellationToken cancellationToken = default) => GetMailByDelivery(httpClient, deliveryUuid, cancellationToken);

        public IPromise<SolrivikMailData> GetMailByDelivery(HttpClient httpClient, string deliveryUuid, CancellationToken cancellationToken = default)
            => Authorised(httpClient, cancellationToken, () => Request<SolrivikMailData>(httpClient, HttpMethod.Get, Url("api/2/delivery/{0}/mail", deliveryUuid), null, cancellationToken, logHttpRequests));

        public IPromise<SolrivikAccessDescriptorData> GetSessionUsersAccessDescriptor(string accessibleUuid, CancellationToken cancellationToken = default) => GetSessionUsersAccessDescriptor(httpClient, accessibleUuid, cancellationToken);

        public IPromise<SolrivikAccessDescriptorData> GetSessionUsersAccessDescriptor(HttpClient httpClient, string accessibleUuid, CancellationToken cancellationToken = default)
            => Run(() => new AccessController(ConnectionDefinition).GetSessionUsersAccessDescriptorSync(httpClient, accessibleUuid, cancellationToken), cancellationToken);

        public IPromise<SolrivikMailData> SendMail(string mailUuid, CancellationToken cancellationToken = default, bool suppressServerNotification = true, bool useLatestAPI = false)
            => SendMail(httpClient, mailUuid, cancellationToken, suppressServerNotification, useLatestAPI);

        public IPromise<SolrivikMailData> SendMail(HttpClient httpClient, string mailUuid, CancellationToken cancellationToken = default, bool suppressServerNotification = true, bool useLatestAPI = false)
            => Authorised(httpClient, cancellationToken, () => Request<SolrivikMailData>(httpClient, HttpMethod.Post, Url("api/2/mail/{0}/send", mailUuid),
                new { suppressNotification = suppressServerNotification, latestApi = useLatestAPI }, cancellationToken, logHttpRequests));

        public IPromise<SolrivikMailData> ForwardMail(string mailUuid, string[] recipientAddresses, CancellationToken cancellationToken = default, bool suppressServerNotification = true)
            => ForwardMail(httpClient, mailUuid, recipientAddresses, cancellationToken, suppressServerNotification);

        public IPromise<SolrivikMailData> ForwardMail(HttpClient httpClient, string mailUuid, string[] recipientAddresses, CancellationToken cancellationToken = default, bool suppressServerNotification = true)
            => Authorised(httpClient, cancellationToken, () => Request<SolrivikMailData>(httpClient, HttpMethod.Post, Url("api/2/mail/{0}/forward", mailUuid),
                new { recipients = recipientAddresses, suppressNotification = suppressServerNotification }, cancellationToken, logHttpRequests));

        public IPromise<SolrivikMailData> ForwardMailByDelivery(string deliveryUuid, string[] recipientAddresses, CancellationToken cancellationToken = default, bool suppressServerNotification = true)
            => ForwardMailByDelivery(httpClient, deliveryUuid, recipientAddresses, cancellationToken, suppressServerNotification);

        public IPromise<SolrivikMailData> ForwardMailByDelivery(HttpClient httpClient, string deliveryUuid, string[] recipientAddresses, CancellationToken cancellationToken = default, bool suppressServerNotification = true)
            => Authorised(httpClient, cancellationToken, () => Request<SolrivikMailData>(httpClient, HttpMethod.Post, Url("api/2/delivery/{0}/forward", deliveryUuid),
                new { recipients = recipientAddresses, suppressNotification = suppressServerNotification }, cancellationToken, logHttpRequests));

        public IPromise<SolrivikUserListData> GetSessionUsersTfaRecipients(CancellationToken cancellationToken = default) => GetSessionUsersTfaRecipients(httpClient, cancellationToken);

        public IPromise<SolrivikUserListData> GetSessionUsersTfaRecipients(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikUserListData>(httpClient, HttpMethod.Get, Url("api/2/user/tfa-recipients"), null, cancellationToken);

        public IPromise<SolrivikUserListData> GetTfaRecipientsForMail(string mailUuid, CancellationToken cancellationToken = default) => GetTfaRecipientsForMail(httpClient, mailUuid, cancellationToken);

        public IPromise<SolrivikUserListData> GetTfaRecipientsForMail(HttpClient httpClient, string mailUuid, CancellationToken cancellationToken = default)
            => Authorised(httpClient, cancellationToken, () => Request<SolrivikUserListData>(httpClient, HttpMethod.Get, Url("api/2/mail/{0}/tfa-recipients", mailUuid), null, cancellationToken, logHttpRequests));

        public IPromise<bool> UpdateUserPhoneNumbers(SolrivikUserPhoneNumberData solrivikUserPhoneNumberData, CancellationToken cancellationToken = default) => UpdateUserPhoneNumbers(httpClient, solrivikUserPhoneNumberData, cancellationToken);

        public IPromise<bool> UpdateUserPhoneNumbers(HttpClient httpClient, SolrivikUserPhoneNumberData solrivikUserPhoneNumberData, CancellationToken cancellationToken = default)
            => Call<string>(httpClient, HttpMethod.Put, Url("api/2/user/tfa-recipients"), solrivikUserPhoneNumberData ?? new SolrivikUserPhoneNumberData(), cancellationToken).Then(reply => true);

        public IPromise<SolrivikSubmitboxData> GetSessionUsersSubmitbox(CancellationToken cancellationToken = default) => GetSessionUsersSubmitbox(httpClient, cancellationToken);

        public IPromise<SolrivikSubmitboxData> GetSessionUsersSubmitbox(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikSubmitboxData>(httpClient, HttpMethod.Get, Url("api/2/user/submitbox"), null, cancellationToken, d => SessionSubmitbox = d?.Submitbox);

        public IPromise<SolrivikSubmitboxData> UpdateSubmitbox(SolrivikSubmitbox solrivikSubmitbox, CancellationToken cancellationToken = default) => UpdateSubmitbox(httpClient, solrivikSubmitbox, cancellationToken);

        public IPromise<SolrivikSubmitboxData> UpdateSubmitbox(HttpClient httpClient, SolrivikSubmitbox solrivikSubmitbox, CancellationToken cancellationToken = default)
            => Call<SolrivikSubmitboxData>(httpClient, HttpMethod.Put, Url("api/2/user/submitbox"), solrivikSubmitbox ?? throw new ArgumentNullException("solrivikSubmitbox"), cancellationToken, d => SessionSubmitbox = d?.Submitbox);

        public IPromise<SolrivikSubmitTicketProcessData> CreateSubmitTicketProcess(string recipientEmail, CancellationToken cancellationToken = default, bool createUser = true, bool sendNotification = false)
            => CreateSubmitTicketProcess(httpClient, recipientEmail, cancellationToken, createUser, sendNotification);

        public IPromise<SolrivikSubmitTicketProcessData> CreateSubmitTicketProcess(HttpClient httpClient, string recipientEmail, CancellationToken cancellationToken = default, bool createUser = true, bool sendNotification = false)
            => Call<SolrivikSubmitTicketProcessData>(httpClient, HttpMethod.Post, Url("api/2/submit-ticket-process"), new { recipientEmail, createUser, sendNotification }, cancellationToken);

        public IPromise<SolrivikTemplateData> GetSecuPassPolicyHint(CancellationToken cancellationToken = default) => GetSecuPassPolicyHint(httpClient, cancellationToken);

        public IPromise<SolrivikTemplateData> GetSecuPassPolicyHint(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikTemplateData>(httpClient, HttpMethod.Get, Url("api/2/template/secupass-policy-hint"), null, cancellationToken);

        public IPromise<SolrivikAccessDescriptorListData> GetSessionUsersPendingAccessDescriptors(CancellationToken cancellationToken = default) => GetSessionUsersPendingAccessDescriptors(httpClient, cancellationToken);

        public IPromise<SolrivikAccessDescriptorListData> GetSessionUsersPendingAccessDescriptors(HttpClient httpClient, CancellationToken cancellationToken = default)
            => Call<SolrivikAccessDescriptorListData>(httpClient, HttpMethod.Get, Url("api/2/access-descriptors/pending"), null, cancellationToken);

        /// <summary>
        /// The PIP (analytics) configuration, read with the GraphQL query fetchPipConfiguration.
        /// </summary>
        public IPromise<FetchPipConfigurationResponse> GetPipConfiguration(bool enableGroupProperties)
        {
            // $g is bound to enableGroupProperties through the variables object sent next to the
            // query.
            const string query = "query($g:Boolean){fetchPipConfiguration(enableGroupProperties:$g){pipEnabled amplitudeApiKey amplitudeUrl amplitudeEnvironment groupProperties{name value}}}";
            // Always uses the controller's own client without a cancellation token, so the request
            // runs until it completes or the timeout expires.
            return Call<JObject>(httpClient, HttpMethod.Post, Url("graphql"), new { query, variables = new { g = enableGroupProperties } }, CancellationToken.None).Then(reply =>
            {
                // Covers both a missing field and an explicit JSON null. For
                // {"data":{"fetchPipConfiguration":null},"errors":[...]}, the promise rejects with
                // the errors text in the message.
                if (reply?["data"]?["fetchPipConfiguration"] == null || reply["data"]["fetchPipConfiguration"].Type == JTokenType.Null)
                {
                    throw SolrivikServerException.CreateSolrivikServerException("GraphQlException", "No PIP configuration: " + reply?["errors"], Url("graphql").ToString());
                }
                // The whole data object is converted, not only the fetchPipConfiguration field
                // inside it.
                return reply["data"].ToObject<FetchPipConfigurationResponse>();
            });
        }

        public Amplitude GetAmplitudeInstance(string apiKey, string apiAddress = "https://api.eu.amplitude.com/2/httpapi")
        {
            // A separate client is created: it copies only the timeout and carries no session
            // cookie, user agent or Accept header.
            return new Amplitude(new HttpClient { Timeout = httpClient.Timeout }, apiKey, apiAddress);
        }

        public void Dispose()
        {
            // Dropped first, so an Authenticate after Dispose would send an empty password.
            password = null;
            // Disposes only the controller's own client; clients passed to the overloads are left
            // to their owners. Further calls on this client throw ObjectDisposedException.
            httpClient.Dispose();
        }

        #endregion
    }
}
