/*
 * Settings panel with a single auto-login checkbox. The constructor localizes the checkbox text,
 * registers the panel key and label, and seeds the checked state that AutoLogin reads back.
 */
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class AutoLoginUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeAutoLogin";

        public bool AutoLogin => this.cbAutoLogin.Checked;

        public AutoLoginUserControl(bool autoLogin)
        {
            InitializeComponent();
            this.cbAutoLogin.Text = SOLRIVIKStrings.SettingsForm_CheckBoxAutoLogin;
            this.SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeAutoLogin);
            this.cbAutoLogin.Checked = autoLogin;
        }
    }
}
