/*
 * Settings page with one checkbox. The constructor sets its caption from SOLRIVIKStrings,
 * registers the panel key and label, and checks it from savePassword; SaveCredentials reads the
 * current state back.
 */
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class SaveCredentialsUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeSaveCredentials";
        public bool SaveCredentials
        {
            get
            {
                return checkBoxBase.Checked;
            }
        }

        public SaveCredentialsUserControl(bool savePassword)
        {
            this.InitializeComponent();
            this.checkBoxBase.Text = SOLRIVIKStrings.SettingsForm_checkBoxBase;
            this.SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeSaveCredentials);
            this.checkBoxBase.Checked = savePassword;
        }
        
    }
}
