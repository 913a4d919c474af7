using FenteVik.Views;
using Microsoft.Office.Tools.Ribbon;

namespace FenteVik
{
    partial class SOLRIVIKSentMailMessageRibbon
    {
        private System.ComponentModel.IContainer components = null;

        private SolrivikSentMailInterceptor interceptor;
        private bool ribbonInitialized;

        internal RibbonTab TabReadMessage;
        internal RibbonGroup grpSOLRIVIK;
        internal RibbonSplitButton btnDownload;
        internal RibbonButton btnSaveAs;
        internal RibbonButton btnDownloadNoOptions;
        internal RibbonButton btnDecrypt;
    }
}
