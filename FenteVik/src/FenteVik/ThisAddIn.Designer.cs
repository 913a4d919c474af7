namespace FenteVik
{
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Interop.Outlook.Application Application;
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
    }
}
