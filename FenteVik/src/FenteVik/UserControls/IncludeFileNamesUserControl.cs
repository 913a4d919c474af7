namespace FenteVik.UserControls
{
    /// <summary>
    /// Pattern that makes SOLRIVIK the choice for a mail when an attachment name matches (FileNamesToIncludeRegEx).
    /// </summary>
    public class IncludeFileNamesUserControl : SpecifyRegExUserControl
    {
        public IncludeFileNamesUserControl() :
            base(SOLRIVIKStrings.SettingsForm_cboIncludedFileNamesRegEx)
        {
            SetPanelKey("NodeIncludeFileNames");
            SpecifyLabelText = SOLRIVIKStrings.SettingsForm_cboIncludedFileNamesRegEx;
        }
    }
}
