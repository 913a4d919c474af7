/*
 * Defines the "Logged In" analytics event. account_type goes into both the event and the user
 * properties, and a non-null tfaMode is added to the user properties only, as a one-element array.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenteVik.Pip.Events
{
    public class AmpliLoggedInEvent : AmpliOtlEvent
    {
        public static readonly string ACCOUNT_TYPE_EMAIL = "email";
        public static readonly string ACCOUNT_TYPE_SAML = "saml";
        public static readonly string TFA_MODE_AUTH_APP = "AUTH_APP";

        public AmpliLoggedInEvent(string accountType, string tfaMode = null) : base("Logged In")
        {
            var eventProperties = new Dictionary<string, object>
            {
                { "account_type", accountType}
            };
            // A separate copy, so adding tfa_mode leaves the event properties untouched.
            var userProperties = eventProperties.ToDictionary(entry => entry.Key, entry => entry.Value);
            if (tfaMode != null)
            {
                userProperties.Add("tfa_mode", new string[] { tfaMode });
            }

            SetEventProperties(eventProperties);
            SetUserProperties(userProperties);
        }
    }
}
