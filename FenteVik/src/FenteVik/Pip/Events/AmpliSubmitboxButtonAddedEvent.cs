/*
 * Defines the "Submitbox Button Added" analytics event. Its only property, outlook_click_source,
 * takes the submit type, and SUBMIT_TYPE_BUTTON and SUBMIT_TYPE_LINK provide its values.
 */
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    public class AmpliSubmitboxButtonAddedEvent : AmpliOtlEvent
    {
        public static readonly string SUBMIT_TYPE_BUTTON = "button";
        public static readonly string SUBMIT_TYPE_LINK = "link";

        public AmpliSubmitboxButtonAddedEvent(string submitType) : base("Submitbox Button Added")
        {
            SetEventProperties(new Dictionary<string, object>
            {
                {"outlook_click_source", submitType},
            });
        }
    }
}
