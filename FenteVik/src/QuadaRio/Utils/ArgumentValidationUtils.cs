using System;

namespace QuadaRio.Utils
{
    /// <summary>
    /// Utilities class for validating arguments send to API functions. The validations on this className are syncron with the validations done on the manager-ws
    /// </summary>
    public static class ArgumentValidationUtils
    {
        /// <summary>
        /// SecuPass max size constant
        ///</summary>
        public static readonly int SECUPASS_MAX_LENGTH = 100;

        /// <summary>
        /// Validates the secupass value provided by the User.
        /// </summary>
        /// <param name="secuPassKey"> Secure passkey string</param>
        /// <param name="parameterName"> Optional name of secuPassKey parameter for the exception. Default value is secuPassKey.</param>
        /// <exception cref="ArgumentException">Thrown when the secuPassKey does not meet the required length.</exception> 
        /// <exception cref="ArgumentNullException">Thrown when the secuPassKey is null.</exception>
        public static void ValidSecuPassKey(string secuPassKey, string parameterName = "")
        {
            // A blank name falls back to a default, so the exception always names a parameter.
            if (String.IsNullOrWhiteSpace(parameterName))
            {
                parameterName = "secuPassKey";
            }

            // An empty string is reported as ArgumentNullException just like null. Whitespace-only
            // input passes this check.
            if (String.IsNullOrEmpty(secuPassKey))
            {
                throw new ArgumentNullException(parameterName, "secuPassKey cannot be null or empty");
            }
            else if (secuPassKey.Length > SECUPASS_MAX_LENGTH)
            {
                // Exactly 100 characters is accepted; 101 throws.
                throw new ArgumentException("SecuPass cannot be more than " + SECUPASS_MAX_LENGTH + " characters long.", parameterName);
            }
        }
    }
}
