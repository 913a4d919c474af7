using System.Collections.Generic;
using System.Reflection;
using FenteVik.Logging;
using FenteVik.Pip.Events;
using FenteVik.Views;
using Microsoft.Office.Tools.Ribbon;
using NLog;

namespace FenteVik
{
    partial class SOLRIVIKNewMailMessageRibbon
    {
        private static readonly Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static bool disableAll = false;
        // Events collected by the compose ribbons until the next send hands them to an account.
        public static List<AmpliEvent> AmpliEvents = new List<AmpliEvent>();

        private SolrivikNewMailInterceptor interceptor;
        private bool ribbonInitialized;

        internal RibbonTab TabNewMailMessage;
        internal RibbonGroup grpSOLRIVIK;
        internal RibbonBox boxMainActions;
        internal RibbonBox boxOptions;
        internal RibbonBox boxDays;
        internal RibbonButton btnAttachWithSOLRIVIK;
        internal RibbonButton btnSendWithSOLRIVIK;
        internal RibbonButton btnInsertLink;
        internal RibbonSplitButton btnSubmitbox;
        internal RibbonButton btnInsertSubmitboxLink;
        internal RibbonButton btnInsertSubmitboxTicketLink;
        internal RibbonButton btnDaysHolder;
        internal RibbonDropDown ddlSelectedLanguage;
        internal RibbonDropDown ddlSecurityLevel;
        internal RibbonEditBox txtExpirationDays;
        internal RibbonLabel lblDays;
    }
}
