namespace QuadaRio
{
    /// <summary>
    /// Header names, error codes and form keys for the authorization exchange. Error codes are
    /// strings compared with header values; Authorization-Errors carries several codes separated by
    /// commas. The two j_ keys are form field names that must match what the server expects.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Header for errors. 
        /// </summary>
        public static readonly string HEADER_AUTHORIZATION_ERROR = "Authorization-Error";
        /// <summary>
        /// Header for multiple errors. List of error codes separated by ','.
        /// </summary>
        public static readonly string HEADER_AUTHORIZATION_ERRORS = "Authorization-Errors";

        /// <summary>
        /// Authorization property header for setting the user language. 
        /// </summary>
        public static readonly string AUTH_PROP_USER_LANGUAGE = "User-Language";

        /// <summary>
        /// Error code when app must be registered for TFA auth.
        /// </summary>
        public static readonly string TFA_AUTH_APP_REGISTRATION_REQUIRED = "3";

        /// <summary>
        /// Error code when auth step 4 fails.
        /// </summary>
        public static readonly string TFA_AUTH_APP_AUTHORIZATION_FAILED = "4";

        /// <summary>
        /// Error code when OTP is required.
        /// </summary>
        public static readonly string ACCOUNT_VERIFICATION_REQUIRED = "6";

        /// <summary>
        /// Error code when wrong OTP is provided.
        /// </summary>
        public static readonly string WRONG_ACCOUNT_VERIFICATION_CODE = "7";

        /// <summary>
        /// Error when user has been disabled due to too many OTP attempts
        /// </summary>
        public static readonly string ACCOUNT_VERIFICATION_USER_DISABLED = "8";

        /// <summary>
        /// Error when the terms of service needs to be accepted
        /// </summary>
        public static readonly string LOGIN_DISCLAIMER_REQUIRED = "9";      

        /// <summary>
        /// Key used to set code on TFA authentication. See API doc on HTTP API - Authorization using 2 factor app (TFA60).
        /// </summary>
        public static readonly string TFA_AUTH_APP_KEY = "j_auth_app_code";

        /// <summary>
        /// Key used to set disclaimer accepted on login. See API doc on HTTP API - Authorization using local username and password
        /// </summary>
        public static readonly string LOGIN_DISCLAIMER_ACCEPTED_KEY = "j_login_disclaimer_accepted";      
    }
}
