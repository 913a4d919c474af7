/*
 * A settings panel with one text box for the server address. The constructor fills the box,
 * ServerAddress returns its text trimmed, and IsValid checks it, warning the user and focusing the
 * box when it fails.
 */
using FenteVik.UserControls;
using System;
using System.Windows.Forms;

namespace FenteVik.Components
{
    public partial class ServerAddressUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeServerAddr";

        public string ServerAddress => this.txtServerUrl.Text.Trim();

        public ServerAddressUserControl(string server)
        {
            InitializeComponent();
            this.lblServerUrl.Text = SOLRIVIKStrings.SettingsForm_labelServerUrl;
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeServerAddr);
            this.txtServerUrl.Text = server;
        }

        /// <summary>
        /// Only an absolute http or https address is accepted, as when an account is added.
        /// </summary>
        public override bool IsValid()
        {
            if (Uri.TryCreate(ServerAddress, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return true;
            }
            MessageBox.Show(SOLRIVIKStrings.ServerAddress_ValidUrl, SOLRIVIKStrings.SettingsForm_NodeServerAddr, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Focus goes back to the box so the user can correct the address.
            this.txtServerUrl.Focus();
            return false;
        }
    }
}
