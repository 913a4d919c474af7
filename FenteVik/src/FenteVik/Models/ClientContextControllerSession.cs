/*
 * Extends the base client-context controller with per-session state: a second pass value, a
 * password, API information and a login status. All four are plain settable properties with no
 * logic of their own. The four constructors hand their arguments unchanged to the matching base
 * constructors, so connection setup, timeouts, request logging and the TLS choice are all left to
 * the base class.
 */
using QuadaRio.Controllers;
using QuadaRio.Interfaces;
using QuadaRio.Models;
using QuadaRio.Models.DataTypes;
using FenteVik.Interfaces;
using System.Net;

namespace FenteVik.Models
{
    public class ClientContextControllerSession : ClientContextController, IClientContextControllerSession
    {
        public string SecuPass { get; set; }
        public string Password { get; set; }
        public SolrivikApiInformation ApiInformation { get; set; }

        /// <summary>
        /// Login progress as callers record it; nothing in this class moves it from one state to
        /// another.
        /// </summary>
        public enum LoginState { Unknown, Error, Pending, Completed }
        /// <summary>
        /// Stays Unknown until some caller sets it.
        /// </summary>
        public LoginState LoginStatus { get; set; } = LoginState.Unknown;

        /// <summary>
        /// Every constructor defaults to a 100-second request timeout, no HTTP request logging and
        /// TLS 1.2 unless told otherwise.
        /// </summary>
        public ClientContextControllerSession(IConnectionDefinition connection, string userAgent, LogEventHandler logEventHandler, int requestTimeoutSecs = 100, bool logHttpRequests = false, SecurityProtocolType securityProtocol = SecurityProtocolType.Tls12) : base(connection, userAgent, logEventHandler, requestTimeoutSecs, logHttpRequests, securityProtocol) { }
        public ClientContextControllerSession(string server, string userAgent, LogEventHandler logEventHandler, int requestTimeoutSecs = 100, bool logHttpRequests = false, SecurityProtocolType securityProtocol = SecurityProtocolType.Tls12) : base(server, userAgent, logEventHandler, requestTimeoutSecs, logHttpRequests, securityProtocol) { }
        /// <summary>
        /// Takes an existing session id and anti-CSRF token instead of login details, and passes
        /// both to the base.
        /// </summary>
        public ClientContextControllerSession(string server, string userAgent, LogEventHandler logEventHandler, string jSessionId, string antiCsrfToken, int requestTimeoutSecs = 100, bool logHttpRequests = false, SecurityProtocolType securityProtocol = SecurityProtocolType.Tls12) : base(server, userAgent, logEventHandler, jSessionId, antiCsrfToken, requestTimeoutSecs, logHttpRequests, securityProtocol) { }
        /// <summary>
        /// Takes full login details, including an app code and whether the login disclaimer was
        /// accepted, for the base to use.
        /// </summary>
        public ClientContextControllerSession(string server, string userAgent, string username, string password, string authAppCode, bool isLoginDisclaimerAccepted, LogEventHandler logEventHandler, int requestTimeoutSecs = 100, bool logHttpRequests = false, SecurityProtocolType securityProtocol = SecurityProtocolType.Tls12) : base(server, userAgent, username, password, authAppCode, isLoginDisclaimerAccepted, logEventHandler, requestTimeoutSecs, logHttpRequests, securityProtocol) { }
    }
}
