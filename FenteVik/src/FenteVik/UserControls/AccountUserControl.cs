/*
 * A WinForms control that collects server, user name, password and login options, plus one shared
 * code row used either for an authenticator-app code or for an email validation code. Callers load
 * it with SetUserAccountDetails, validate with the CheckInputs methods, and switch the code row
 * with ShowAuthAppCode or ShowEmailValidationCode; both of these return early while either SSO box
 * is checked. The two checkbox handlers make SSO and SAML exclusive by disabling each other's box.
 * credentialsLocked, set for non-primary accounts, keeps the user name box disabled in those
 * handlers, and server and user name disabled in ShowAuthAppCode.
 */
using System;
using FenteVik.Models;
using System.Windows.Forms;
using System.Linq;


namespace FenteVik.UserControls
{
    /// <summary>
    /// UserControl to jointly use/place in the LoginForm and the SettingsForm
    /// </summary>
    public class AccountUserControl : UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TextBox txtServer;
        private Label lblServer;
        protected TextBox txtPassword;
        protected Label lblPassword;
        protected TextBox txtUserName;
        protected Label lblUsername;
        private CheckBox chkSso;
        protected CheckBox chkSavePassword;
        private CheckBox chkSamlSso;
        private TableLayoutPanel tlbMain;
        private Label lblAuthAppCode;
        private TextBox txtAuthAppCode;
        private Label lblAuthAppMessage;
        /// <summary>
        /// Set only by SetUserAccountDetails for a non-primary account and never cleared in this
        /// class.
        /// </summary>
        private bool credentialsLocked;
        /// <summary>
        /// Raised after the code box has been filtered to digits; because the filter reassigns
        /// Text, one edit that removes characters can raise it twice.
        /// </summary>
        public event EventHandler AppCodeChanged;

        public string Server
        {
            // Trimmed on both get and set, so surrounding spaces never reach callers.
            get { return txtServer.Text.Trim(); }
            set { txtServer.Text = value.Trim(); }
        }

        public string UserName
        {
            get { return txtUserName.Text.Trim(); }
            set { txtUserName.Text = value.Trim(); }
        }

        public string Password
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value; }
        }

        public string AuthAppCode
        {
            get { return txtAuthAppCode.Text; }
            set { txtAuthAppCode.Text = value; }
        }

        public bool UseSso
        {
            get { return chkSso.Checked; }
            set { chkSso.Checked = value; }
        }

        public bool UseSaml
        {
            get { return chkSamlSso.Checked; }
            set { chkSamlSso.Checked = value; }
        }

        public bool SavePassword
        {
            get { return chkSavePassword.Checked; }
            set { chkSavePassword.Checked = value; }
        }

        /// <summary>
        /// Plain flags written by the Show methods; setting them directly shows or hides nothing.
        /// </summary>
        public bool IsAppCodeVisible { get; set; }

        public bool IsEmailValidationMode { get; set; }

        public AccountUserControl()
        {
            InitializeComponent();

            // Replaces the designer's placeholder texts with resource strings.
            if(!DesignMode)
            {
                lblServer.Text = SOLRIVIKStrings.LoginForm_Server;
                lblUsername.Text = SOLRIVIKStrings.LoginForm_Username;
                lblPassword.Text = SOLRIVIKStrings.LoginForm_Password;
                lblAuthAppCode.Text = SOLRIVIKStrings.LoginForm_TfaAuthApp;
                chkSso.Text = SOLRIVIKStrings.SettingsForm_NodeSingleSignOn;
                chkSamlSso.Text = SOLRIVIKStrings.SettingsForm_NodeSAMLOn;
                chkSavePassword.Text = SOLRIVIKStrings.LoginForm_RememberCredentials;
            }
        }

        /// <summary>
        /// Focuses the first empty box in the order server, user name, password; if all three hold
        /// text, focus is left as is, and whitespace counts as text.
        /// </summary>
        public virtual void SetControlFocus()
        {
            if(txtServer.Text == string.Empty)
            {
                txtServer.Focus();
            }
            else if(txtUserName.Text == string.Empty)
            {
                txtUserName.Focus();
            }
            else if(txtPassword.Text == string.Empty)
            {
                txtPassword.Focus();
            }
        }

        /// <summary>
        /// Chek if Server and USername filled, and SSO checkbox is checked
        /// </summary>
        /// <returns></returns>
        public bool CheckInputsForSso()
        {
            // Compares raw text, so a whitespace-only value counts as filled here, unlike
            // CheckInputs; no password is required.
            return chkSso.Checked && txtServer.Text != string.Empty && txtUserName.Text != string.Empty;
        }

        public bool CheckInputsForSamlSso()
        {
            // Only the server is needed, since the SAML handler clears the user name.
            return chkSamlSso.Checked && txtServer.Text != string.Empty;
        }

        public bool CheckInputs()
        {
            // All three need a non-whitespace character; a password of "   " makes this false.
            if(!string.IsNullOrWhiteSpace(txtServer.Text.Trim()) && !string.IsNullOrWhiteSpace(txtUserName.Text.Trim()) && !string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null account is ignored. If TrySso is true, assigning UseSso raises
        /// chkSso_CheckedChanged, which clears the password just copied and sets the user name to
        /// Environment.UserName.
        /// </summary>
        public void SetUserAccountDetails(SolrivikUserAccount userAccount)
        {
            if(userAccount != null)
            {
                Server = userAccount.Server;
                UserName = userAccount.UserName;
                Password = userAccount.Password;
                SavePassword = userAccount.SavePassword;
                UseSso = userAccount.TrySso;
                UseSaml = userAccount.TrySaml;
                // The lock is applied after the checkbox handlers have run, so those handlers saw
                // it unset.
                if(!userAccount.IsPrimary)
                {
                    credentialsLocked = true;
                    txtServer.Enabled = false;
                    txtUserName.Enabled = false;
                }
            }
        }

        public void ShowAuthAppCode(bool visible)
        {
            // With SSO or SAML on, only the flag is cleared; no control changes.
            if (UseSaml || UseSso)
            {
                IsAppCodeVisible = false;
                return;
            }
            IsAppCodeVisible = visible;
            IsEmailValidationMode = false;
            lblAuthAppCode.Text = SOLRIVIKStrings.LoginForm_TfaAuthApp;
            // The default prompt is written only when the message label is hidden and the box is
            // empty, so text set through ShowAuthAppCodeMessage survives a repeated call.
            if(!lblAuthAppMessage.Visible && string.IsNullOrEmpty(txtAuthAppCode.Text))
            {
                lblAuthAppMessage.Text = SOLRIVIKStrings.LoginForm_TfaAuthAppEmpty;
            }
            txtAuthAppCode.Visible = visible;
            lblAuthAppCode.Visible = visible;
            lblAuthAppMessage.Visible = visible;
            // While the code row shows, the credential rows are disabled; hiding it re-enables
            // them, except server and user name when locked.
            lblServer.Enabled = !visible;
            lblUsername.Enabled = !visible;
            lblPassword.Enabled = !visible;
            txtServer.Enabled = !visible && !credentialsLocked;
            txtUserName.Enabled = !visible && !credentialsLocked;
            txtPassword.Enabled = !visible;
        }

        public void ShowEmailValidationCode(bool visible, bool isError)
        {
            if (UseSaml || UseSso)
            {
                IsAppCodeVisible = false;
                IsEmailValidationMode = false;
                return;
            }
            IsAppCodeVisible = visible;
            IsEmailValidationMode = visible;
            lblAuthAppCode.Text = SOLRIVIKStrings.LoginForm_EmailValidation;
            // The message is always overwritten here, picking the error text when isError is true.
            lblAuthAppMessage.Text = isError ? SOLRIVIKStrings.LoginForm_EmailValidationError : SOLRIVIKStrings.LoginForm_EmailValidationEmpty;
            txtAuthAppCode.Visible = visible;
            lblAuthAppCode.Visible = visible;
            lblAuthAppMessage.Visible = visible;
            lblServer.Enabled = !visible;
            lblUsername.Enabled = !visible;
            lblPassword.Enabled = !visible;
            // Server and user name are enabled on hide without regard to credentialsLocked.
            txtServer.Enabled = !visible;
            txtUserName.Enabled = !visible;
            txtPassword.Enabled = !visible;
        }

        public void ShowAuthAppCodeMessage(string message)
        {
            lblAuthAppMessage.Text = message;
        }

        private void chkSso_CheckedChanged(object sender, EventArgs e)
        {
            // UseSso already holds the new state, so when checking the box this returns early and
            // the row is hidden below instead.
            ShowAuthAppCode(false);
            if(chkSso.Checked)
            {
                txtPassword.Text = string.Empty;
                txtUserName.Text = Environment.UserName;
                chkSavePassword.Checked = false;
            }
            txtUserName.Enabled = !chkSso.Checked && !credentialsLocked;
            txtPassword.Enabled = !chkSso.Checked;
            txtAuthAppCode.Visible = false;
            lblAuthAppCode.Visible = false;
            // SSO also turns off and disables remember-password.
            chkSavePassword.Enabled = !chkSso.Checked;
            chkSamlSso.Enabled = !chkSso.Checked;
        }

        private void chkSamlSso_CheckedChanged(object sender, EventArgs e)
        {
            ShowAuthAppCode(false);
            if(chkSamlSso.Checked)
            {
                txtPassword.Text = string.Empty;
                txtUserName.Text = string.Empty;
                // Unlike SSO, the user name is left empty rather than filled.
                txtAuthAppCode.Text = string.Empty;
            }
            txtUserName.Enabled = !chkSamlSso.Checked && !credentialsLocked;
            txtPassword.Enabled = !chkSamlSso.Checked;
            txtAuthAppCode.Visible = false;
            lblAuthAppCode.Visible = false;
            chkSso.Enabled = !chkSamlSso.Checked;
        }

        private void txtAuthAppCode_TextChanged(object sender, EventArgs e)
        {
            // char.IsDigit also accepts Unicode decimal digits outside 0-9.
            string newText = new string(txtAuthAppCode.Text.Where(c => char.IsDigit(c)).ToArray());
            // Moves the caret back by the count of removed characters: "12a" with caret 3 gives
            // "12" and caret 3-(3-2)=2.
            int selStart = txtAuthAppCode.SelectionStart - (txtAuthAppCode.Text.Length - newText.Length);
            // Assigning Text re-enters this handler, whose second pass strips nothing.
            txtAuthAppCode.Text = newText;
            txtAuthAppCode.SelectionStart = selStart;

            AppCodeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components may be null when the designer added no component needing disposal.
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            txtServer = new TextBox();
            lblServer = new Label();
            txtPassword = new TextBox();
            lblPassword = new Label();
            txtUserName = new TextBox();
            lblUsername = new Label();
            chkSso = new CheckBox();
            chkSavePassword = new CheckBox();
            chkSamlSso = new CheckBox();
            tlbMain = new TableLayoutPanel();
            txtAuthAppCode = new TextBox();
            lblAuthAppCode = new Label();
            lblAuthAppMessage = new Label();
            tlbMain.SuspendLayout();
            SuspendLayout();
            // 
            // txtServer
            // 
            txtServer.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtServer.Location = new System.Drawing.Point(180, 0);
            txtServer.Margin = new Padding(0);
            txtServer.Name = "txtServer";
            txtServer.Size = new System.Drawing.Size(238, 26);
            txtServer.TabIndex = 1;
            // 
            // lblServer
            // 
            lblServer.Anchor = AnchorStyles.Left;
            lblServer.AutoSize = true;
            lblServer.Location = new System.Drawing.Point(0, 2);
            lblServer.Margin = new Padding(0);
            lblServer.Name = "lblServer";
            lblServer.Size = new System.Drawing.Size(73, 20);
            lblServer.TabIndex = 0;
            lblServer.Text = "<Server>";
            // 
            // txtPassword
            // 
            txtPassword.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtPassword.Location = new System.Drawing.Point(180, 50);
            txtPassword.Margin = new Padding(0);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(238, 26);
            txtPassword.TabIndex = 5;
            // 
            // lblPassword
            // 
            lblPassword.Anchor = AnchorStyles.Left;
            lblPassword.AutoSize = true;
            lblPassword.Location = new System.Drawing.Point(0, 52);
            lblPassword.Margin = new Padding(0);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(96, 20);
            lblPassword.TabIndex = 4;
            lblPassword.Text = "<Password>";
            // 
            // txtUserName
            // 
            txtUserName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtUserName.Location = new System.Drawing.Point(180, 25);
            txtUserName.Margin = new Padding(0);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new System.Drawing.Size(238, 26);
            txtUserName.TabIndex = 3;
            // 
            // lblUsername
            // 
            lblUsername.Anchor = AnchorStyles.Left;
            lblUsername.AutoSize = true;
            lblUsername.Location = new System.Drawing.Point(0, 27);
            lblUsername.Margin = new Padding(0);
            lblUsername.Name = "lblUsername";
            lblUsername.Size = new System.Drawing.Size(101, 20);
            lblUsername.TabIndex = 2;
            lblUsername.Text = "<Username>";
            // 
            // chkSso
            // 
            chkSso.Anchor = AnchorStyles.Left;
            chkSso.AutoSize = true;
            chkSso.Location = new System.Drawing.Point(0, 125);
            chkSso.Margin = new Padding(0);
            chkSso.Name = "chkSso";
            chkSso.Size = new System.Drawing.Size(120, 24);
            chkSso.TabIndex = 8;
            chkSso.Text = "<Use SSO>";
            chkSso.UseVisualStyleBackColor = true;
            chkSso.CheckedChanged += chkSso_CheckedChanged;
            // 
            // chkSavePassword
            // 
            chkSavePassword.AutoSize = true;
            chkSavePassword.Location = new System.Drawing.Point(0, 155);
            chkSavePassword.Margin = new Padding(0, 6, 0, 0);
            chkSavePassword.Name = "chkSavePassword";
            chkSavePassword.Size = new System.Drawing.Size(180, 20);
            chkSavePassword.TabIndex = 10;
            chkSavePassword.Text = "<Remember my Password>";
            chkSavePassword.UseVisualStyleBackColor = true;
            // 
            // chkSamlSso
            // 
            chkSamlSso.Anchor = AnchorStyles.Left;
            chkSamlSso.AutoSize = true;
            chkSamlSso.Location = new System.Drawing.Point(180, 125);
            chkSamlSso.Margin = new Padding(0);
            chkSamlSso.Name = "chkSamlSso";
            chkSamlSso.Size = new System.Drawing.Size(168, 24);
            chkSamlSso.TabIndex = 9;
            chkSamlSso.Text = "<Use SAML SSO>";
            chkSamlSso.UseVisualStyleBackColor = true;
            chkSamlSso.CheckedChanged += chkSamlSso_CheckedChanged;
            // 
            // tlbMain
            // 
            tlbMain.ColumnCount = 2;
            tlbMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            tlbMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlbMain.Controls.Add(lblServer, 0, 0);
            tlbMain.Controls.Add(lblUsername, 0, 1);
            tlbMain.Controls.Add(lblPassword, 0, 2);
            tlbMain.Controls.Add(txtServer, 1, 0);
            tlbMain.Controls.Add(txtPassword, 1, 2);
            tlbMain.Controls.Add(txtUserName, 1, 1);
            tlbMain.Controls.Add(txtAuthAppCode, 1, 3);
            tlbMain.Controls.Add(lblAuthAppCode, 0, 3);
            tlbMain.Controls.Add(chkSavePassword, 0, 6);
            tlbMain.Controls.Add(chkSso, 0, 5);
            tlbMain.Controls.Add(chkSamlSso, 1, 5);
            tlbMain.Controls.Add(lblAuthAppMessage, 0, 4);
            tlbMain.SetColumnSpan(lblAuthAppMessage, 2);
            tlbMain.Dock = DockStyle.Fill;
            tlbMain.Location = new System.Drawing.Point(0, 0);
            tlbMain.Name = "tlbMain";
            tlbMain.RowCount = 7;
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tlbMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 21F));
            tlbMain.Size = new System.Drawing.Size(418, 175);
            tlbMain.TabIndex = 9;
            // 
            // txtAuthAppCode
            // 
            txtAuthAppCode.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtAuthAppCode.Location = new System.Drawing.Point(180, 75);
            txtAuthAppCode.Margin = new Padding(0);
            txtAuthAppCode.Name = "txtAuthAppCode";
            txtAuthAppCode.Size = new System.Drawing.Size(238, 26);
            txtAuthAppCode.TabIndex = 7;
            txtAuthAppCode.Visible = false;
            txtAuthAppCode.TextChanged += txtAuthAppCode_TextChanged;
            // 
            // lblAuthAppCode
            // 
            lblAuthAppCode.Anchor = AnchorStyles.Left;
            lblAuthAppCode.AutoSize = true;
            lblAuthAppCode.Location = new System.Drawing.Point(0, 77);
            lblAuthAppCode.Margin = new Padding(0);
            lblAuthAppCode.Name = "lblAuthAppCode";
            lblAuthAppCode.Size = new System.Drawing.Size(128, 20);
            lblAuthAppCode.TabIndex = 9;
            lblAuthAppCode.Text = "<AuthAppCode>";
            lblAuthAppCode.Visible = false;
            // 
            // lblAuthAppMessage
            // 
            lblAuthAppMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            lblAuthAppMessage.AutoSize = true;
            lblAuthAppMessage.Location = new System.Drawing.Point(0, 102);
            lblAuthAppMessage.Margin = new Padding(0);
            lblAuthAppMessage.MaximumSize = new System.Drawing.Size(330, 0);
            lblAuthAppMessage.Name = "lblAuthAppMessage";
            lblAuthAppMessage.Size = new System.Drawing.Size(155, 20);
            lblAuthAppMessage.TabIndex = 11;
            lblAuthAppMessage.Text = "<AuthAppMessage>";
            lblAuthAppMessage.Visible = false;
            // 
            // AccountUserControl
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(tlbMain);
            MinimumSize = new System.Drawing.Size(418, 167);
            Name = "AccountUserControl";
            Size = new System.Drawing.Size(418, 210);
            tlbMain.ResumeLayout(false);
            tlbMain.PerformLayout();
            ResumeLayout(false);
        }
        #endregion Designer generated code
    }
}
