/*
 * A settings panel with one checkbox that controls whether level 4 mails show file names. The
 * constructor sets the panel's key, label and text and fills in the checkbox, and the property
 * reads it back.
 */
using FenteVik.UserControls;

namespace FenteVik.Components
{
    public partial class MailTemplateContentUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeMailTemplateContent";

        /// <summary>
        /// Read live from the checkbox, so it returns the user's current choice.
        /// </summary>
        public bool ShowFileNamesForLevel4Mails => this.cbShowFileNames.Checked;

        public MailTemplateContentUserControl(bool showFileNamesForLevel4Mails)
        {
            InitializeComponent();
            // This replaces the designer's placeholder text, so it has to come after
            // InitializeComponent.
            this.cbShowFileNames.Text = SOLRIVIKStrings.SettingsForm_chkShowFileNamesForLevel4Mails;
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeMailTemplateContent);
            this.cbShowFileNames.Checked = showFileNamesForLevel4Mails;
        }
    }
}
