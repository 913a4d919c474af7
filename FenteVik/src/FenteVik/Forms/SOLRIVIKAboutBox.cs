/*
 * Shows an About dialog whose labels are filled in the constructor from assembly attributes, the
 * file version and the NOTICE resource, and whose debug checkbox is read from ApplicationSettings
 * on Load. OK writes that checkbox back to DebugMode and IncludeSSLDebug and saves it. Log File
 * opens Explorer on the NLog file, and Email Log only sets the public SendLogEmail flag and
 * closes. CreateNewLogEmail is separate and public: it builds a plain-text Outlook draft with
 * version, machine, server-account and Outlook-account details, attaches the log file and displays
 * it. Errors in the constructor, the folder opener and the email builder are caught and shown in
 * ExceptionDialog.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Utils;
using NLog;

namespace FenteVik.Forms {
    /// <summary>
    /// About dialog. OK saves the debug-mode checkbox; Email Log only raises SendLogEmail for the
    /// caller to act on.
    /// </summary>
    internal class SOLRIVIKAboutBox : Form {
        /// <summary>
        /// Read after the dialog closes. Only btnEmailLog_Click sets it to true, and nothing in
        /// this class resets it.
        /// </summary>
        public bool SendLogEmail = false;

        private System.ComponentModel.IContainer components;
        private Button okButton;
        private TextBox textBoxDescription;
        private Label labelCompanyName;
        private Label labelCopyright;
        private Label labelVersion;
        private Label labelProductName;
        private TableLayoutPanel tblMain;
        private PictureBox logoPictureBox;
        private Button btnViewLogFile;
        private Button btnEmailLog;
        private CheckBox chkDebugMode;
        private Label lblDebugDescription;

        public SOLRIVIKAboutBox() {
            // Any failure here is shown in ExceptionDialog, and the form is still created with
            // whatever text was already set.
            try {
                this.InitializeComponent();
                this.Icon = System.Drawing.Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());

                // Uses the login-form logo colour, so the Clear in logoPictureBox_Paint fills with
                // this same colour.
                this.logoPictureBox.BackColor = ApplicationSettings.Default.LoginFormLogoBackgroundColor;

                this.labelProductName.Text = this.AssemblyProduct;
                // The email body uses the same GetAssemblyFileVersion call, so the dialog and the
                // log email report the same value.
                this.labelVersion.Text = string.Format("Version {0}", ApplicationUtils.GetAssemblyFileVersion());
                this.labelCopyright.Text = this.AssemblyCopyright;
                this.labelCompanyName.Text = this.AssemblyCompany;
                this.textBoxDescription.Text = this.AssemblyDescription;

                // Title and checkbox captions replace the designer defaults here, while the button
                // captions are replaced later in the Load handler.
                this.Text = SOLRIVIKStrings.SOLRIVIKAboutBox_Title;
                this.chkDebugMode.Text = SOLRIVIKStrings.SettingsForm_checkBoxDebugMode;
                this.lblDebugDescription.Text = SOLRIVIKStrings.SettingsForm_lblDebugMode;
            } catch (Exception ex) {
                // ShowDialog blocks until the error dialog is dismissed, and then the constructor
                // returns normally.
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        #region Event Handlers

        private void okButton_Click(object sender, EventArgs e) {
            // Only this path saves the checkbox. Escape also lands here because CancelButton is
            // okButton, but Log File, Email Log and the close box drop a changed value.
            this.SaveDebugSetting();
            this.Close();
        }

        private void btnViewLogFile_Click(object sender, EventArgs e) {
            this.OpenLogFileFolder();
            // Closes even when Explorer failed to start, since that error is caught and shown
            // inside.
            this.Close();
        }

        private void btnEmailLog_Click(object sender, EventArgs e) {
            // This only sets the flag and closes. CreateNewLogEmail is not called from this
            // handler.
            this.SendLogEmail = true;
            this.Close();
        }

        private void SOLRIVIKAboutBox_Load(object sender, EventArgs e) {
            // These replace the designer captions "&OK", "&Log File" and "&Email Log", so a
            // resource string without an ampersand drops the keyboard mnemonic.
            this.okButton.Text = SOLRIVIKStrings.OK;
            this.btnViewLogFile.Text = SOLRIVIKStrings.LogFile;
            this.btnEmailLog.Text = SOLRIVIKStrings.AboutBox_EmailLog;

            // Load runs before the form is first shown, so the checkbox already reflects the
            // stored setting when the user sees it. The constructor does not read it.
            this.LoadDebugSetting();
        }

        private void chkDebugMode_CheckedChanged(object sender, EventArgs e) {
            // The 65-pixel row holding this label has an absolute size, so hiding the label leaves
            // blank space rather than collapsing the row.
            this.lblDebugDescription.Visible = this.chkDebugMode.Checked;
        }

        /// <summary>
        /// Gets Outlook from Globals.ThisAddIn and builds the draft in this order: subject,
        /// plain-text format, body, attachment, Display. An exception at any step skips Display and
        /// shows ExceptionDialog.
        /// </summary>
        public void CreateNewLogEmail() {
            try {
                WellaVia.Outlook.Application outlookApp = Globals.ThisAddIn.GetApplication();

                WellaVia.Outlook.MailItem mailItem = outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);

                mailItem.Subject = "SOLRIVIK Outlook Add-in Log File: " + MessageUtils.GetFormattedDateTime(DateTime.Now);

                // Plain format suits the body, which is built line by line with AppendLine.
                mailItem.BodyFormat = Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain;

                StringBuilder bodyBuilder = new StringBuilder();

                bodyBuilder.AppendLine();

                bodyBuilder.AppendLine("SOLRIVIK Outlook Add-In Version:= " + ApplicationUtils.GetAssemblyFileVersion());
                // Reads as the name from VersionUtils, then 64bit or 32bit, then the raw four-part
                // version in brackets, e.g. "(6.2.9200.0)".
                bodyBuilder.AppendLine("OS Version:= " + VersionUtils.GetOSVersion(Environment.OSVersion.Version) + " " + (Environment.Is64BitOperatingSystem ? "64bit" : "32bit") + " (" + Environment.OSVersion.Version.ToString() + ")");
                // The mapped Outlook name comes first, followed by the raw Outlook version string
                // in brackets.
                bodyBuilder.AppendLine("Outlook Version:= " + VersionUtils.GetOutlookVersion(outlookApp.Version) + " (" + outlookApp.Version.ToString() + ")");
                // Environment.Version gives the CLR version, so the registry lookup supplies the
                // installed 4.5+ framework release.
                bodyBuilder.AppendLine(".Net Runtime Version:= " + Environment.Version?.ToString() + ", " + RegistryUtils.Get45PlusVersionStringFromRegistry());
                bodyBuilder.AppendLine("Machine Name:= " + Environment.MachineName);

                bodyBuilder.AppendLine();

                // If SolrivikAccounts or its primary account is null, this throws, the catch shows
                // ExceptionDialog, and no draft appears.
                bodyBuilder.AppendLine("SOLRIVIK Server:= " + SolrivikAccountsProvider.SolrivikAccounts.PrimarySolrivikUserAccount.Server);
                bodyBuilder.AppendLine("SOLRIVIK Username:= " + SolrivikAccountsProvider.SolrivikAccounts.PrimarySolrivikUserAccount.UserName);

                // Blank lines separate the client, server-account and Outlook-account sections.
                bodyBuilder.AppendLine();

                WellaVia.Outlook.NameSpace session = outlookApp.Session;
                // Without a live session the account section is left out, and the session is
                // released only in this branch.
                if (session?.GetRaw() != null) {
                    GetEmailAccountsDetails(session, bodyBuilder);
                    OutlookUtils.SafelyReleaseObject(session);
                }

                mailItem.Body = bodyBuilder.ToString();
                // Adds the current NLog file as an attachment. An error here skips Display and
                // shows ExceptionDialog.
                mailItem.Attachments.Add(NLogFactory.FullLogFilename);

                // Opens the draft for the user to review and never sends it.
                mailItem.Display();
            } catch (Exception ex) {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Appends numbered lines for each Outlook account. Exchange and EAS accounts get user
        /// name, SMTP address, mailbox server and server version. Other accounts get user name,
        /// SMTP address and the type from OutlookUtils. For a collection [IMAP, Exchange], the
        /// output is "Email User Name (1)"…"Email Account Type (1)", then "Exchange User Name
        /// (2)"…"Exchange Version (2)".
        /// </summary>
        private static void GetEmailAccountsDetails(WellaVia.Outlook.NameSpace session, StringBuilder message) {
            int emailCounter = 0;

            WellaVia.Outlook.Accounts accountsCollection = session.Accounts;

            // With no Accounts collection, nothing is appended and the body goes straight to the
            // attachment step.
            if (accountsCollection?.GetRaw() != null) {
                // Outlook collections are 1-based, so indexing runs from 1 to Count inclusive.
                for (int index = 1; index <= accountsCollection.Count; index++) {
                    WellaVia.Outlook.Account account = accountsCollection[index];

                    // EAS is grouped with Exchange, so both report the mailbox server fields.
                    if (Microsoft.Office.Interop.Outlook.OlAccountType.olEas.Equals(account.AccountType) ||
                          Microsoft.Office.Interop.Outlook.OlAccountType.olExchange.Equals(account.AccountType)) {
                        // Exchange and other accounts share one counter, so the labels number all
                        // accounts 1, 2, 3 in collection order.
                        message.AppendLine("Exchange User Name (" + (emailCounter + 1) + ") := " + account.UserName);
                        message.AppendLine("Exchange SmtpAddress (" + (emailCounter + 1) + ") := " + account.SmtpAddress);
                        message.AppendLine("Exchange Server (" + (emailCounter + 1) + ") := " + account.ExchangeMailboxServerName);
                        message.AppendLine("Exchange Version (" + (emailCounter + 1) + ") := " + account.ExchangeMailboxServerVersion);
                    } else {
                        message.AppendLine("Email User Name (" + (emailCounter + 1) + ") := " + account.UserName);
                        message.AppendLine("Email SmtpAddress (" + (emailCounter + 1) + ") := " + account.SmtpAddress);
                        message.AppendLine("Email Account Type (" + (emailCounter + 1) + ") := " + OutlookUtils.GetAccountType(account.AccountType));
                    }

                    emailCounter++;
                    // Each COM account is released inside the loop so none stay referenced.
                    OutlookUtils.SafelyReleaseObject(account);
                }
                // Released after the loop, once every account taken from it has been released.
                OutlookUtils.SafelyReleaseObject(accountsCollection);
            }
        }
        #endregion Event Handlers

        #region Assembly Attribute Accessors

        public string AssemblyDescription {
            get {
                // Shows the NOTICE resource, not the assembly description attribute.
                return FenteVik.Properties.Resources.NOTICE;
            }
        }

        public string AssemblyProduct {
            get {
                // Searches only the assembly containing this form and ignores inherited
                // attributes. When several are present, only the first element is read.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // Returns an empty string when the attribute is absent, so the label is blank
                // rather than failing.
                if (attributes.Length == 0) {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright {
            get {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0) {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        /// <summary>
        /// Same lookup again, for the company label.
        /// </summary>
        public string AssemblyCompany {
            get {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0) {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Redraws the logo scaled to the full box width and centred vertically, replacing the
        /// PictureBox's own Zoom rendering.
        /// </summary>
        private void logoPictureBox_Paint(object sender, PaintEventArgs e) {
            var image = this.logoPictureBox.Image;
            if (image != null) {
                var graphics = e.Graphics;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                // Paint runs after the PictureBox has drawn its zoomed image, so the clear wipes
                // that out before drawing again.
                graphics.Clear(this.logoPictureBox.BackColor);

                var width = logoPictureBox.Width;
                // Keeps the aspect ratio at full box width. For example, a 200x100 image in a
                // 90-wide box gets height 45.
                var height = image.Height * width / image.Width;

                // Centres the image vertically, e.g. (90 - 45) / 2 = 22. Math.Max stops a negative
                // offset when the scaled image is taller.
                graphics.DrawImage(image, 0, Math.Max(0, (logoPictureBox.Width - height) / 2), width, height);
            }
        }

        /// <summary>
        /// Process.Start returns once Explorer is launched and the dialog does not wait for it.
        /// Only a launch failure reaches the catch.
        /// </summary>
        private void OpenLogFileFolder() {
            try {
                string logFileName = NLogFactory.FullLogFilename;
                // /select opens the folder with the log file highlighted. The quotes keep paths
                // with spaces as one argument.
                var argument = "/select, \"" + logFileName + "\"";
                System.Diagnostics.Process.Start("explorer.exe", argument);
            } catch (Exception ex) {
                ExceptionDialog exceptionDialog = new ExceptionDialog(ex);
                exceptionDialog.ShowDialog();
            }
        }

        private void LoadDebugSetting() {
            this.chkDebugMode.Checked = ApplicationSettings.Default.DebugMode;
            // Setting Checked raises CheckedChanged only when the value changes. With DebugMode
            // false nothing fires, so the description label is synced by hand.
            this.chkDebugMode_CheckedChanged(this, new EventArgs());
        }

        /// <summary>
        /// Save persists both values at once. There is no try here, so a failure propagates out of
        /// okButton_Click before Close runs.
        /// </summary>
        private void SaveDebugSetting() {
            ApplicationSettings.Default.DebugMode = this.chkDebugMode.Checked;
            // SSL debug always follows the same checkbox as debug mode.
            ApplicationSettings.Default.IncludeSSLDebug = this.chkDebugMode.Checked;
            ApplicationSettings.Default.Save();
        }

        #endregion methods

        /// <summary>
        /// Disposes the designer component container when called from Dispose(), then lets the base
        /// Form dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out an eight-row, three-column table. The logo spans four rows in column 0, beside
        /// four 25-pixel label rows. The description box fills the percent row that takes the spare
        /// height, followed by the checkbox row, the 65-pixel debug-text row and a 35-pixel row
        /// with Email Log, Log File and OK. okButton is both AcceptButton and CancelButton, so
        /// Enter and Escape both run okButton_Click. When shown modally, every exit returns
        /// DialogResult.Cancel, so SendLogEmail is the only signal of which button was used.
        /// </summary>
        private void InitializeComponent() {
            this.okButton = new Button();
            this.textBoxDescription = new TextBox();
            this.labelCompanyName = new Label();
            this.labelCopyright = new Label();
            this.labelVersion = new Label();
            this.labelProductName = new Label();
            this.tblMain = new TableLayoutPanel();
            this.lblDebugDescription = new Label();
            this.logoPictureBox = new PictureBox();
            this.btnEmailLog = new Button();
            this.btnViewLogFile = new Button();
            this.chkDebugMode = new CheckBox();
            this.tblMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.Cancel;
            this.okButton.Dock = DockStyle.Right;
            this.okButton.Location = new System.Drawing.Point(387, 309);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(94, 29);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "&OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // textBoxDescription
            // 
            this.tblMain.SetColumnSpan(this.textBoxDescription, 3);
            this.textBoxDescription.Dock = DockStyle.Fill;
            this.textBoxDescription.Location = new System.Drawing.Point(3, 103);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.ScrollBars = ScrollBars.Both;
            this.textBoxDescription.Size = new System.Drawing.Size(478, 110);
            this.textBoxDescription.TabIndex = 23;
            this.textBoxDescription.TabStop = false;
            this.textBoxDescription.Text = "Description";
            // 
            // labelCompanyName
            // 
            this.tblMain.SetColumnSpan(this.labelCompanyName, 2);
            this.labelCompanyName.Dock = DockStyle.Fill;
            this.labelCompanyName.Location = new System.Drawing.Point(105, 75);
            this.labelCompanyName.Margin = new Padding(5, 0, 2, 0);
            this.labelCompanyName.MaximumSize = new System.Drawing.Size(0, 20);
            this.labelCompanyName.Name = "labelCompanyName";
            this.labelCompanyName.Size = new System.Drawing.Size(377, 20);
            this.labelCompanyName.TabIndex = 22;
            this.labelCompanyName.Text = "Company Name";
            this.labelCompanyName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelCopyright
            // 
            this.tblMain.SetColumnSpan(this.labelCopyright, 2);
            this.labelCopyright.Dock = DockStyle.Fill;
            this.labelCopyright.Location = new System.Drawing.Point(105, 50);
            this.labelCopyright.Margin = new Padding(5, 0, 2, 0);
            this.labelCopyright.MaximumSize = new System.Drawing.Size(0, 20);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(377, 20);
            this.labelCopyright.TabIndex = 21;
            this.labelCopyright.Text = "Copyright";
            this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelVersion
            // 
            this.tblMain.SetColumnSpan(this.labelVersion, 2);
            this.labelVersion.Dock = DockStyle.Fill;
            this.labelVersion.Location = new System.Drawing.Point(105, 25);
            this.labelVersion.Margin = new Padding(5, 0, 2, 0);
            this.labelVersion.MaximumSize = new System.Drawing.Size(0, 20);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(377, 20);
            this.labelVersion.TabIndex = 0;
            this.labelVersion.Text = "Version";
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelProductName
            // 
            this.tblMain.SetColumnSpan(this.labelProductName, 2);
            this.labelProductName.Dock = DockStyle.Fill;
            this.labelProductName.Location = new System.Drawing.Point(105, 0);
            this.labelProductName.Margin = new Padding(5, 0, 2, 0);
            this.labelProductName.MaximumSize = new System.Drawing.Size(0, 20);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new System.Drawing.Size(377, 20);
            this.labelProductName.TabIndex = 19;
            this.labelProductName.Text = "Product Name";
            this.labelProductName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tblMain
            // 
            this.tblMain.ColumnCount = 3;
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblMain.Controls.Add(this.lblDebugDescription, 0, 6);
            this.tblMain.Controls.Add(this.logoPictureBox, 0, 0);
            this.tblMain.Controls.Add(this.labelProductName, 1, 0);
            this.tblMain.Controls.Add(this.labelVersion, 1, 1);
            this.tblMain.Controls.Add(this.labelCopyright, 1, 2);
            this.tblMain.Controls.Add(this.labelCompanyName, 1, 3);
            this.tblMain.Controls.Add(this.btnEmailLog, 0, 7);
            this.tblMain.Controls.Add(this.btnViewLogFile, 1, 7);
            this.tblMain.Controls.Add(this.okButton, 2, 7);
            this.tblMain.Controls.Add(this.chkDebugMode, 0, 5);
            this.tblMain.Controls.Add(this.textBoxDescription, 0, 4);
            this.tblMain.Dock = DockStyle.Fill;
            this.tblMain.Location = new System.Drawing.Point(10, 10);
            this.tblMain.Margin = new Padding(2);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 8;
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 65F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            this.tblMain.Size = new System.Drawing.Size(484, 341);
            this.tblMain.TabIndex = 0;
            // 
            // lblDebugDescription
            // 
            this.tblMain.SetColumnSpan(this.lblDebugDescription, 3);
            this.lblDebugDescription.Dock = DockStyle.Fill;
            this.lblDebugDescription.Location = new System.Drawing.Point(3, 241);
            this.lblDebugDescription.MaximumSize = new System.Drawing.Size(470, 0);
            this.lblDebugDescription.Name = "lblDebugDescription";
            this.lblDebugDescription.Size = new System.Drawing.Size(470, 65);
            this.lblDebugDescription.TabIndex = 29;
            this.lblDebugDescription.Text = "<Debug Mode Description Text Test Multiple example text. This will be replaced>";
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Dock = DockStyle.Fill;
            this.logoPictureBox.Image = Properties.Resources.Outlook_Icons_Login;
            this.logoPictureBox.Location = new System.Drawing.Point(5, 5);
            this.logoPictureBox.Margin = new Padding(5);
            this.logoPictureBox.Name = "logoPictureBox";
            this.tblMain.SetRowSpan(this.logoPictureBox, 4);
            this.logoPictureBox.Size = new System.Drawing.Size(90, 90);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.logoPictureBox.TabIndex = 12;
            this.logoPictureBox.TabStop = false;
            this.logoPictureBox.Paint += new PaintEventHandler(this.logoPictureBox_Paint);
            // 
            // btnEmailLog
            // 
            this.btnEmailLog.DialogResult = DialogResult.Cancel;
            this.btnEmailLog.Dock = DockStyle.Fill;
            this.btnEmailLog.Location = new System.Drawing.Point(3, 309);
            this.btnEmailLog.Name = "btnEmailLog";
            this.btnEmailLog.Size = new System.Drawing.Size(94, 29);
            this.btnEmailLog.TabIndex = 3;
            this.btnEmailLog.Text = "&Email Log";
            this.btnEmailLog.Click += new EventHandler(this.btnEmailLog_Click);
            // 
            // btnViewLogFile
            // 
            this.btnViewLogFile.Dock = DockStyle.Fill;
            this.btnViewLogFile.Location = new System.Drawing.Point(103, 309);
            this.btnViewLogFile.Name = "btnViewLogFile";
            this.btnViewLogFile.Size = new System.Drawing.Size(94, 29);
            this.btnViewLogFile.TabIndex = 4;
            this.btnViewLogFile.Text = "&Log File";
            this.btnViewLogFile.Click += new EventHandler(this.btnViewLogFile_Click);
            // 
            // chkDebugMode
            // 
            this.chkDebugMode.AutoSize = true;
            this.tblMain.SetColumnSpan(this.chkDebugMode, 3);
            this.chkDebugMode.Dock = DockStyle.Fill;
            this.chkDebugMode.Location = new System.Drawing.Point(3, 219);
            this.chkDebugMode.Name = "chkDebugMode";
            this.chkDebugMode.Size = new System.Drawing.Size(478, 19);
            this.chkDebugMode.TabIndex = 1;
            this.chkDebugMode.Text = "<Debug Mode>";
            this.chkDebugMode.UseVisualStyleBackColor = true;
            this.chkDebugMode.CheckedChanged += new EventHandler(this.chkDebugMode_CheckedChanged);
            // 
            // SOLRIVIKAboutBox
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(504, 361);
            this.Controls.Add(this.tblMain);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(2);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(520, 400);
            this.Name = "SOLRIVIKAboutBox";
            this.Padding = new Padding(10);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SOLRIVIK About...";
            this.TopMost = true;
            this.Load += new EventHandler(this.SOLRIVIKAboutBox_Load);
            this.tblMain.ResumeLayout(false);
            this.tblMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
