/*
 * Lets the user pick one language from the list returned by OutlookUtils.GetSupportedLanguages,
 * showing each culture's native name and storing its culture name. The constructor builds the
 * layout, registers the panel key and label, then fills the drop-down. Setting SelectedLanguage
 * selects the matching entry, and reading it returns the chosen culture name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using FenteVik.Utils;

namespace FenteVik.UserControls
{
    public class DownloadButtonLanguageUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeDownloadButtonLanguage";

        private IContainer components;
        protected Label lblSelectLanguage;
        private ComboBox ddlDefaultDownloadButtonLanguage;
        private TableLayoutPanel tblMain;

        public string SelectedLanguage
        { 
            // Returns null when nothing is selected, because SelectedItem is then null; RefreshData
            // leaves it unset whenever no entry matches.
            get => ((dynamic)ddlDefaultDownloadButtonLanguage.SelectedItem)?.Value.ToString();
            set
            {
                RefreshData(value);
            }
        }

        public DownloadButtonLanguageUserControl()
        {
            InitializeComponent();
            lblSelectLanguage.Text = SOLRIVIKStrings.SettingsForm_DownloadButtonLanguageLabel;
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeDownloadButtonLanguage);
            // Must run before SelectedLanguage is set, because RefreshData only searches entries
            // already in Items.
            PopulateDefaultDownloadButtonLanguageDropDown();
        }

        public override bool IsValid()
        {
            // Always passes, because the drop-down-list style allows only a listed entry or no
            // selection.
            return true;
        }

        private void PopulateDefaultDownloadButtonLanguageDropDown()
        {
            CultureInfo[] supportedFrontendLanguages = OutlookUtils.GetSupportedLanguages();

            ddlDefaultDownloadButtonLanguage.Items.Clear();

            // Items are anonymous objects, so these names point at their Text and Value
            // properties, and the rest of the class reads them through dynamic; a German culture
            // entry would show its native name and carry "de-DE".
            ddlDefaultDownloadButtonLanguage.DisplayMember = "Text";
            ddlDefaultDownloadButtonLanguage.ValueMember = "Value";
            foreach (CultureInfo language in supportedFrontendLanguages)
            {
                ddlDefaultDownloadButtonLanguage.Items.Add(
                    new
                    {
                        Text = language.NativeName,
                        Value = language.Name
                    }
                );
            }
        }

        private void RefreshData(string selectedLanguage)
        {
            // Null, empty or whitespace input falls back to en-US; if that is not listed either,
            // the current selection is kept.
            if (string.IsNullOrWhiteSpace(selectedLanguage))
            {
                selectedLanguage = "en-US";
            }

            // Select the entry matching the given language
            foreach (dynamic comboBoxItem in ddlDefaultDownloadButtonLanguage.Items)
            {
                // At run time both sides are strings, so == compares text exactly and
                // case-sensitively, and the first match wins.
                if (comboBoxItem.Value == selectedLanguage)
                {
                    ddlDefaultDownloadButtonLanguage.SelectedItem = comboBoxItem;
                    break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblSelectLanguage = new Label();
            this.ddlDefaultDownloadButtonLanguage = new ComboBox();
            this.tblMain = new TableLayoutPanel();
            this.tblMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblSelectLanguage
            // 
            this.lblSelectLanguage.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblSelectLanguage.Location = new Point(0, 8);
            this.lblSelectLanguage.Margin = new Padding(0);
            this.lblSelectLanguage.Name = "lblSelectLanguage";
            this.lblSelectLanguage.Size = new Size(360, 13);
            this.lblSelectLanguage.TabIndex = 3;
            this.lblSelectLanguage.Text = "<Default Download Button Language for SOLRIVIK e-mails:>";
            // 
            // ddlDefaultDownloadButtonLanguage
            // 
            this.ddlDefaultDownloadButtonLanguage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ddlDefaultDownloadButtonLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ddlDefaultDownloadButtonLanguage.FormattingEnabled = true;
            this.ddlDefaultDownloadButtonLanguage.Location = new Point(0, 30);
            this.ddlDefaultDownloadButtonLanguage.Margin = new Padding(0);
            this.ddlDefaultDownloadButtonLanguage.Name = "ddlDefaultDownloadButtonLanguage";
            this.ddlDefaultDownloadButtonLanguage.Size = new Size(360, 21);
            this.ddlDefaultDownloadButtonLanguage.TabIndex = 4;
            // 
            // tblMain
            // 
            this.tblMain.ColumnCount = 1;
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblMain.Controls.Add(this.ddlDefaultDownloadButtonLanguage, 0, 1);
            this.tblMain.Controls.Add(this.lblSelectLanguage, 0, 0);
            this.tblMain.Dock = DockStyle.Fill;
            this.tblMain.Location = new Point(0, 0);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 2;
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblMain.Size = new Size(360, 60);
            this.tblMain.TabIndex = 5;
            // 
            // DownloadButtonLanguageUserControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.tblMain);
            this.MaximumSize = new Size(0, 0);
            this.MinimumSize = new Size(360, 60);
            this.Name = "DownloadButtonLanguageUserControl";
            this.Size = new Size(360, 60);
            this.tblMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
