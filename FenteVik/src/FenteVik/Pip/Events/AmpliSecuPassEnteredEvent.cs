/*
 * Defines the "Secupass Entered" analytics event, which records a delivery id, the dialog outcome
 * and the dialog source. The DIALOG_RESULT and SOURCE constants hold string values for those two
 * properties, but the constructor accepts any string.
 */
using System.Collections.Generic;

namespace FenteVik.Pip.Events
{
    class AmpliSecuPassEnteredEvent : AmpliOtlEvent
    {
        public static readonly string DIALOG_RESULT_SUCCESS = "success";
        public static readonly string DIALOG_RESULT_ERROR = "error";
        public static readonly string DIALOG_RESULT_CANCEL = "cancel";

        public static readonly string SOURCE_DELIVERY_BUTTON = "decrypt-delivery-button";
        public static readonly string SOURCE_ATTACHMENTS_BUTTON = "download-attachments-button";

        public AmpliSecuPassEnteredEvent(string deliveryId, string secupassDialogResult, string secupassDialogSource) : base("Secupass Entered")
        {
            SetEventProperties(new Dictionary<string, object>
            {
                {"delivery_id", deliveryId},
                {"secupass_dialog_result", secupassDialogResult},
                {"secupass_dialog_source", secupassDialogSource}
            });
        }
    }
}
