/*
 * Defines the "Login Button Clicked" analytics event with account_type and tfa_mode. tfa_mode is
 * wrapped in a one-element array, even when it is null.
 */
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    public class AmpliLoginButtonClickedEvent : AmpliOtlEvent
    {
        public static readonly string NONE = "NONE";


        public AmpliLoginButtonClickedEvent(string accountType, string tfaMode) : base("Login Button Clicked")
        {
            Dictionary<string, object> eventProperties = new Dictionary<string, object>
            {
                {"account_type", accountType },
                {"tfa_mode", new string[] { tfaMode } }
            };

            SetEventProperties(eventProperties);
        }
    }
}
