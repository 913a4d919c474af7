/*
 * Combines the language and location controls on one settings panel, fills them from the
 * constructor arguments and reads their current values back through two pass-through properties.
 */
using FenteVik.Utils;

namespace FenteVik.UserControls
{
    public partial class DownloadButtonSettingsUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeDownloadButton";

        public string SelectedLanguage => ctrlLanguage.SelectedLanguage;

        public MailItemUtils.ButtonLocation DefaultButtonLocation => ctrlLocation.DefaultButtonLocation;

        public DownloadButtonSettingsUserControl(string selectedLanguage, MailItemUtils.ButtonLocation buttonLocation)
        {
            InitializeComponent();
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeDownloadButtonSettings);
            ctrlLanguage.SelectedLanguage = selectedLanguage;
            // Runs after InitializeComponent, so it replaces the Top value that the designer
            // assigned to ctrlLocation.
            ctrlLocation.DefaultButtonLocation = buttonLocation;
        }

        public override bool IsValid()
        {
            bool valid = true;

            // The language control is checked first, and the location control is asked only when
            // that check passes.
            valid = ctrlLanguage.IsValid();

            if (valid)
            {
                valid = ctrlLocation.IsValid();
            }

            return valid;
        }
    }
}
