namespace FenteVik.UserControls
{
    partial class AutoSendSOLRIVIKUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.checkBoxAutoSendSolrivik = new System.Windows.Forms.CheckBox();
            this.tblMain = new System.Windows.Forms.TableLayoutPanel();
            this.ctrlExcludeDomains = new FenteVik.UserControls.ExcludeDomainsUserControl();
            this.ctrlExcludeFileNames = new FenteVik.UserControls.ExcludeFileNamesUserControl();
            this.grpOptions = new System.Windows.Forms.GroupBox();
            this.tblConditions = new System.Windows.Forms.TableLayoutPanel();
            this.ctrlAttachSettings = new FenteVik.UserControls.AttachSettingsUserControl();
            this.ctrlSpecificDomains = new FenteVik.UserControls.SpecificDomainsUserControl();
            this.ctrlIncludeFileNames = new FenteVik.UserControls.IncludeFileNamesUserControl();
            this.ctrlIncludeSubject = new FenteVik.UserControls.IncludeSubjectUserControl();
            this.chkBoxAskForSolrivik = new System.Windows.Forms.CheckBox();
            this.chkIncludeHighImportance = new System.Windows.Forms.CheckBox();
            this.lineSeparator1 = new FenteVik.Helper.LineSeparator();
            this.tblMain.SuspendLayout();
            this.grpOptions.SuspendLayout();
            this.tblConditions.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxAutoSendSolrivik
            // 
            this.checkBoxAutoSendSolrivik.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAutoSendSolrivik.AutoSize = true;
            this.checkBoxAutoSendSolrivik.Location = new System.Drawing.Point(6, 214);
            this.checkBoxAutoSendSolrivik.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.checkBoxAutoSendSolrivik.Name = "checkBoxAutoSendSolrivik";
            this.checkBoxAutoSendSolrivik.Size = new System.Drawing.Size(406, 17);
            this.checkBoxAutoSendSolrivik.TabIndex = 3;
            this.checkBoxAutoSendSolrivik.Text = "Automatically send with SOLRIVIK";
            this.checkBoxAutoSendSolrivik.UseVisualStyleBackColor = true;
            this.checkBoxAutoSendSolrivik.CheckedChanged += new System.EventHandler(this.checkBoxAutoSendSolrivik_CheckedChanged);
            // 
            // tblMain
            // 
            this.tblMain.ColumnCount = 1;
            this.tblMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblMain.Controls.Add(this.ctrlExcludeDomains, 0, 0);
            this.tblMain.Controls.Add(this.ctrlExcludeFileNames, 0, 1);
            this.tblMain.Controls.Add(this.grpOptions, 0, 4);
            this.tblMain.Controls.Add(this.checkBoxAutoSendSolrivik, 0, 3);
            this.tblMain.Controls.Add(this.lineSeparator1, 0, 2);
            this.tblMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblMain.Location = new System.Drawing.Point(0, 0);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 5;
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 135F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblMain.Size = new System.Drawing.Size(415, 600);
            this.tblMain.TabIndex = 3;
            // 
            // ctrlExcludeDomains
            // 
            this.ctrlExcludeDomains.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlExcludeDomains.ExcludeOnlyIfAllRecipientsInDomain = false;
            this.ctrlExcludeDomains.ExcludeSendWithSolrivikIfSpecificDomain = false;
            this.ctrlExcludeDomains.Location = new System.Drawing.Point(3, 3);
            this.ctrlExcludeDomains.MinimumSize = new System.Drawing.Size(350, 55);
            this.ctrlExcludeDomains.Name = "ctrlExcludeDomains";
            this.ctrlExcludeDomains.Size = new System.Drawing.Size(409, 129);
            this.ctrlExcludeDomains.SpecificDomains = null;
            this.ctrlExcludeDomains.SuppressExcludedRecipientsWarning = false;
            this.ctrlExcludeDomains.TabIndex = 1;
            // 
            // ctrlExcludeFileNames
            // 
            this.ctrlExcludeFileNames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlExcludeFileNames.Location = new System.Drawing.Point(3, 138);
            this.ctrlExcludeFileNames.MinimumSize = new System.Drawing.Size(350, 55);
            this.ctrlExcludeFileNames.Name = "ctrlExcludeFileNames";
            this.ctrlExcludeFileNames.RegEx = "";
            this.ctrlExcludeFileNames.RegExSpecified = false;
            this.ctrlExcludeFileNames.Size = new System.Drawing.Size(409, 55);
            this.ctrlExcludeFileNames.TabIndex = 2;
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.tblConditions);
            this.grpOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpOptions.Location = new System.Drawing.Point(3, 238);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(409, 359);
            this.grpOptions.TabIndex = 3;
            this.grpOptions.TabStop = false;
            // 
            // tblConditions
            // 
            this.tblConditions.ColumnCount = 1;
            this.tblConditions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblConditions.Controls.Add(this.ctrlAttachSettings, 0, 0);
            this.tblConditions.Controls.Add(this.ctrlSpecificDomains, 0, 1);
            this.tblConditions.Controls.Add(this.ctrlIncludeFileNames, 0, 2);
            this.tblConditions.Controls.Add(this.ctrlIncludeSubject, 0, 3);
            this.tblConditions.Controls.Add(this.chkBoxAskForSolrivik, 0, 5);
            this.tblConditions.Controls.Add(this.chkIncludeHighImportance, 0, 4);
            this.tblConditions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblConditions.Location = new System.Drawing.Point(3, 16);
            this.tblConditions.Name = "tblConditions";
            this.tblConditions.RowCount = 7;
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tblConditions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblConditions.Size = new System.Drawing.Size(403, 340);
            this.tblConditions.TabIndex = 4;
            // 
            // ctrlAttachSettings
            // 
            this.ctrlAttachSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlAttachSettings.AttachmentSize = 0;
            this.ctrlAttachSettings.AttachSettingsSetAuto = false;
            this.ctrlAttachSettings.Location = new System.Drawing.Point(3, 5);
            this.ctrlAttachSettings.MinimumSize = new System.Drawing.Size(350, 50);
            this.ctrlAttachSettings.Name = "ctrlAttachSettings";
            this.ctrlAttachSettings.Size = new System.Drawing.Size(397, 60);
            this.ctrlAttachSettings.TabIndex = 4;
            // 
            // ctrlSpecificDomains
            // 
            this.ctrlSpecificDomains.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlSpecificDomains.Location = new System.Drawing.Point(3, 77);
            this.ctrlSpecificDomains.MinimumSize = new System.Drawing.Size(350, 55);
            this.ctrlSpecificDomains.Name = "ctrlSpecificDomains";
            this.ctrlSpecificDomains.SendWithSolrivikIfSpecificDomain = false;
            this.ctrlSpecificDomains.Size = new System.Drawing.Size(397, 55);
            this.ctrlSpecificDomains.SpecificDomains = null;
            this.ctrlSpecificDomains.TabIndex = 5;
            // 
            // ctrlIncludeFileNames
            // 
            this.ctrlIncludeFileNames.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlIncludeFileNames.Location = new System.Drawing.Point(3, 147);
            this.ctrlIncludeFileNames.MinimumSize = new System.Drawing.Size(350, 55);
            this.ctrlIncludeFileNames.Name = "ctrlIncludeFileNames";
            this.ctrlIncludeFileNames.RegEx = "";
            this.ctrlIncludeFileNames.RegExSpecified = false;
            this.ctrlIncludeFileNames.Size = new System.Drawing.Size(397, 55);
            this.ctrlIncludeFileNames.TabIndex = 6;
            // 
            // ctrlIncludeSubject
            // 
            this.ctrlIncludeSubject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ctrlIncludeSubject.Location = new System.Drawing.Point(3, 217);
            this.ctrlIncludeSubject.MinimumSize = new System.Drawing.Size(350, 55);
            this.ctrlIncludeSubject.Name = "ctrlIncludeSubject";
            this.ctrlIncludeSubject.RegEx = "";
            this.ctrlIncludeSubject.RegExSpecified = false;
            this.ctrlIncludeSubject.Size = new System.Drawing.Size(397, 55);
            this.ctrlIncludeSubject.TabIndex = 7;
            // 
            // chkBoxAskForSolrivik
            // 
            this.chkBoxAskForSolrivik.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chkBoxAskForSolrivik.AutoSize = true;
            this.chkBoxAskForSolrivik.Location = new System.Drawing.Point(3, 316);
            this.chkBoxAskForSolrivik.Name = "chkBoxAskForSolrivik";
            this.chkBoxAskForSolrivik.Size = new System.Drawing.Size(397, 17);
            this.chkBoxAskForSolrivik.TabIndex = 9;
            this.chkBoxAskForSolrivik.Text = "Ask before sending without SOLRIVIK";
            this.chkBoxAskForSolrivik.UseVisualStyleBackColor = true;
            // 
            // chkIncludeHighImportance
            // 
            this.chkIncludeHighImportance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chkIncludeHighImportance.AutoSize = true;
            this.chkIncludeHighImportance.Location = new System.Drawing.Point(3, 286);
            this.chkIncludeHighImportance.Name = "chkIncludeHighImportance";
            this.chkIncludeHighImportance.Size = new System.Drawing.Size(397, 17);
            this.chkIncludeHighImportance.TabIndex = 8;
            this.chkIncludeHighImportance.Text = "Automatically send High Importance e-mails with SOLRIVIK";
            this.chkIncludeHighImportance.UseVisualStyleBackColor = true;
            // 
            // lineSeparator1
            // 
            this.lineSeparator1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lineSeparator1.Location = new System.Drawing.Point(3, 201);
            this.lineSeparator1.MaximumSize = new System.Drawing.Size(2000, 2);
            this.lineSeparator1.MinimumSize = new System.Drawing.Size(0, 2);
            this.lineSeparator1.Name = "lineSeparator1";
            this.lineSeparator1.Size = new System.Drawing.Size(409, 2);
            this.lineSeparator1.TabIndex = 4;
            // 
            // AutoSendSOLRIVIKUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tblMain);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 600);
            this.Name = "AutoSendSOLRIVIKUserControl";
            this.Size = new System.Drawing.Size(415, 600);
            this.tblMain.ResumeLayout(false);
            this.tblMain.PerformLayout();
            this.grpOptions.ResumeLayout(false);
            this.tblConditions.ResumeLayout(false);
            this.tblConditions.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox checkBoxAutoSendSolrivik;
        private System.Windows.Forms.TableLayoutPanel tblMain;
        private System.Windows.Forms.GroupBox grpOptions;
        private AttachSettingsUserControl ctrlAttachSettings;
        private System.Windows.Forms.CheckBox chkBoxAskForSolrivik;
        private System.Windows.Forms.TableLayoutPanel tblConditions;
        private SpecificDomainsUserControl ctrlSpecificDomains;
        private ExcludeDomainsUserControl ctrlExcludeDomains;
        private ExcludeFileNamesUserControl ctrlExcludeFileNames;
        private IncludeFileNamesUserControl ctrlIncludeFileNames;
        private IncludeSubjectUserControl ctrlIncludeSubject;
        private System.Windows.Forms.CheckBox chkIncludeHighImportance;
        private FenteVik.Helper.LineSeparator lineSeparator1;
    }
}
