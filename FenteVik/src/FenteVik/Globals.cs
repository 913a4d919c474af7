namespace FenteVik
{
    /// <summary>
    /// The add-in's globals, as the VSTO designer generates them: set by ThisAddIn.Initialize.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
    internal sealed partial class Globals
    {
        private static ThisRibbonCollection ribbons;

        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static global::Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if (ribbons == null)
                {
                    ribbons = new ThisRibbonCollection(Factory.GetRibbonFactory());
                }
                return ribbons;
            }
        }
    }
}
