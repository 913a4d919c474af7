using Microsoft.Office.Tools.Ribbon;

namespace FenteVik
{
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed class ThisRibbonCollection : RibbonCollectionBase
    {
        internal SOLRIVIKExplorerRibbon SOLRIVIKExplorerRibbon
        {
            get { return this.GetRibbon<SOLRIVIKExplorerRibbon>(); }
        }

        internal SOLRIVIKSentMailMessageRibbon SOLRIVIKSentMailMessageRibbon
        {
            get { return this.GetRibbon<SOLRIVIKSentMailMessageRibbon>(); }
        }

        internal SOLRIVIKNewMailMessageRibbon NewMailRibbon
        {
            get { return this.GetRibbon<SOLRIVIKNewMailMessageRibbon>(); }
        }

        internal ThisRibbonCollection(RibbonFactory factory)
            : base(factory)
        {
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
        {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector); }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
        {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer); }
        }
    }
}
