namespace FenteVik.UserControls
{
    /// <summary>
    /// Pattern that makes SOLRIVIK the choice for a mail when its subject matches (SubjectsToIncludeRegEx).
    /// </summary>
    public class IncludeSubjectUserControl : SpecifyRegExUserControl
    {
        public IncludeSubjectUserControl() :
            base(SOLRIVIKStrings.SettingsForm_cboIncludedSubjectRegEx)
        {
            SetPanelKey("NodeIncludeSubject");
            SpecifyLabelText = SOLRIVIKStrings.SettingsForm_cboIncludedSubjectRegEx;
        }
    }
}
