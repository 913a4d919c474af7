/*
 * Settings panel where the user lists email addresses or domains, separated by ';', in a text box
 * enabled by a master checkbox, with two dependent options beneath it. When the box is empty it
 * shows a gray placeholder. The Enter handler and the SpecificDomains getter clear the
 * placeholder, so it is never returned as real input. The dependent option getters AND their own
 * checkbox with the master checkbox. IsValid checks each entry with EntryValidationUtils and
 * accepts any entry that is either a valid address or a valid domain.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FenteVik.Utils;

namespace FenteVik.UserControls
{
    public class ExcludeDomainsUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeExcludeSpecificDomains";
        /// <summary>
        /// The placeholder is detected by exact string comparison, so a box holding exactly this
        /// text is treated as empty.
        /// </summary>
        public const string PLACE_HOLDER_TEXT = "a.person@domain.com;@domain.com";

        private IContainer components;
        private CheckBox cbSpecificDomains;
        private TextBox txtDomains;
        private ToolTip txtDomainsToolTip;
        private CheckBox chkBoxExcludeOnlyIfAllRecipients;
        private CheckBox chkSuppressExcludedRecipientsWarning;
        private TableLayoutPanel tblMain;

        public bool ExcludeSendWithSolrivikIfSpecificDomain
        {
            get => cbSpecificDomains.Checked; 
            set => cbSpecificDomains.Checked = value;
        }

        public StringCollection SpecificDomains
        {
            get
            {
                StringCollection returnVal = null;
                if (this.txtDomains.Text == PLACE_HOLDER_TEXT)
                {
                    this.txtDomains.Text = string.Empty;
                }
                if (cbSpecificDomains.Checked)
                {
                    returnVal = new StringCollection();
                    returnVal.AddRange(txtDomains.Text.Split(';'));
                }

                return returnVal;
            }
            set
            {
                if (value != null)
                {
                    txtDomains.ForeColor = SystemColors.WindowText;
                    txtDomains.Text = string.Join(";", value.Cast<string>());
                }
            }
        }

        /// <summary>
        /// Reports false while the master checkbox is unchecked, even if this checkbox was set true
        /// through the setter while disabled.
        /// </summary>
        public bool ExcludeOnlyIfAllRecipientsInDomain
        {
            get => chkBoxExcludeOnlyIfAllRecipients.Checked && cbSpecificDomains.Checked;
            set => chkBoxExcludeOnlyIfAllRecipients.Checked = value;
        }

        public bool SuppressExcludedRecipientsWarning
        {
            get => chkSuppressExcludedRecipientsWarning.Checked && cbSpecificDomains.Checked; 
            set => chkSuppressExcludedRecipientsWarning.Checked = value;
        }

        /// <summary>
        /// Checked is already false by default, so the assignment raises no CheckedChanged; that is
        /// why the dependent controls are disabled explicitly here. The text is cleared before
        /// SetPlaceHolderText so that the placeholder appears.
        /// </summary>
        public ExcludeDomainsUserControl()
        {
            this.InitializeComponent();
            this.cbSpecificDomains.Text = SOLRIVIKStrings.SettingsForm_checkBoxExcludeSpecificDomains;
            this.chkBoxExcludeOnlyIfAllRecipients.Text = SOLRIVIKStrings.SettingsForm_chkBoxExcludeOnlyIfAllRecipients;
            this.chkSuppressExcludedRecipientsWarning.Text = SOLRIVIKStrings.SettingsForm_chkSuppressExcludedRecipientsWarning;
            SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeSpecificDomains);

            cbSpecificDomains.Checked = false;
            txtDomains.Text = String.Empty;
            txtDomains.Enabled = cbSpecificDomains.Checked;
            this.txtDomains.Enter += this.txtDomains_Enter;

            chkBoxExcludeOnlyIfAllRecipients.Enabled = cbSpecificDomains.Checked;
            chkSuppressExcludedRecipientsWarning.Enabled = cbSpecificDomains.Checked;
            this.SetPlaceHolderText();

            // better tooltips
            this.txtDomainsToolTip.ToolTipTitle = SOLRIVIKStrings.ExcludedDomains_EntryToolTipTitle;
            // Environment.NewLine is passed as format argument {0}, so the resource text can place
            // line breaks; the same tooltip is attached to the checkbox and the text box.
            this.txtDomainsToolTip.SetToolTip(this.cbSpecificDomains, string.Format(SOLRIVIKStrings.ExcludeDomains_EntryToolTip, Environment.NewLine));
            this.txtDomainsToolTip.SetToolTip(this.txtDomains, string.Format(SOLRIVIKStrings.ExcludeDomains_EntryToolTip, Environment.NewLine));
        }

        /// <summary>
        /// Entries are validated only while the master checkbox is checked. Each access to
        /// SpecificDomains splits the text again into a new collection. All invalid entries are
        /// gathered into one message, so the user sees every problem at once.
        /// </summary>
        public override bool IsValid()
        {
            var returnVal = true;
            if (this.cbSpecificDomains.Checked)
            {
                var invalidDomains = new StringBuilder();
                if(this.SpecificDomains != null && this.SpecificDomains.Count > 0)
                {
                    foreach (string s in this.SpecificDomains)
                    {
                        if (!EntryValidationUtils.IsValidEmailAddress(s) && !EntryValidationUtils.IsValidDomain(s))
                        {
                            // Each failing entry is followed by ';'; for example, entries "bad"
                            // and "x" produce "bad;x;".
                            invalidDomains.Append($"{s}{";"}");
                        }
                    }
                }
                if(invalidDomains.Length > 0)
                {
                    var errorMessage = $"{SOLRIVIKStrings.InvalidDomainOrEmail}{Environment.NewLine}{invalidDomains.ToString()}";
                    MessageBox.Show(errorMessage, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    log.Debug(errorMessage, new ArgumentException(errorMessage));
                    returnVal = false;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// The placeholder is added only to an empty box; the InactiveCaption color sets it apart
        /// from typed text.
        /// </summary>
        private void SetPlaceHolderText()
        {
            if (this.txtDomains.Text == string.Empty)
            {
                this.txtDomains.Text = PLACE_HOLDER_TEXT;
                this.txtDomains.ForeColor = SystemColors.InactiveCaption;
            }
        }
        /// <summary>
        /// Clears the box only when it holds exactly the placeholder, so typed text survives focus
        /// changes.
        /// </summary>
        private void ClearPlaceHolderText()
        {
            if (this.txtDomains.Text == PLACE_HOLDER_TEXT)
            {
                this.txtDomains.Text = string.Empty;
                this.txtDomains.ForeColor = SystemColors.WindowText;
            }
        }

        private void txtDomains_Enter(object sender, EventArgs e)
        {
            this.ClearPlaceHolderText();
            // just to be on the safe side
            this.txtDomains.ForeColor = SystemColors.WindowText;
        }

        /// <summary>
        /// Unchecking the master checkbox disables and unchecks both dependent options, wipes the
        /// list and restores the placeholder. Checking only enables the controls, so the
        /// placeholder stays until the box gets focus or SpecificDomains is read.
        /// </summary>
        private void cbSpecificDomains_CheckedChanged(object sender, EventArgs e)
        {
            txtDomains.Enabled = cbSpecificDomains.Checked;
            chkBoxExcludeOnlyIfAllRecipients.Enabled = cbSpecificDomains.Checked;
            chkSuppressExcludedRecipientsWarning.Enabled = cbSpecificDomains.Checked;
            if (!txtDomains.Enabled)
            {
                chkBoxExcludeOnlyIfAllRecipients.Checked = false;
                chkSuppressExcludedRecipientsWarning.Checked = false;
                txtDomains.Text = string.Empty;
                this.SetPlaceHolderText();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// One column with rows of 40, 30, 30 and 30 pixels and a filler row; the dependent
        /// checkboxes are indented by a left margin of 15. The tooltip is created with the
        /// components container, so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.cbSpecificDomains = new CheckBox();
            this.txtDomains = new TextBox();
            this.txtDomainsToolTip = new ToolTip(this.components);
            this.chkBoxExcludeOnlyIfAllRecipients = new CheckBox();
            this.chkSuppressExcludedRecipientsWarning = new CheckBox();
            this.tblMain = new TableLayoutPanel();
            this.tblMain.SuspendLayout();
            this.SuspendLayout();
            //
            // cbSpecificDomains
            //
            this.cbSpecificDomains.Dock = DockStyle.Fill;
            this.cbSpecificDomains.Location = new Point(3, 3);
            this.cbSpecificDomains.Name = "cbSpecificDomains";
            this.cbSpecificDomains.Size = new Size(344, 34);
            this.cbSpecificDomains.TabIndex = 2;
            this.cbSpecificDomains.Text = "<Exclude send with solrivik if specific domain wwwwwwwwwwww wwwwww>";
            this.cbSpecificDomains.UseVisualStyleBackColor = true;
            this.cbSpecificDomains.CheckedChanged += this.cbSpecificDomains_CheckedChanged;
            //
            // txtDomains
            //
            this.txtDomains.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.txtDomains.Location = new Point(3, 45);
            this.txtDomains.Name = "txtDomains";
            this.txtDomains.Size = new Size(344, 20);
            this.txtDomains.TabIndex = 3;
            //
            // txtDomainsToolTip
            //
            this.txtDomainsToolTip.AutoPopDelay = 15000;
            this.txtDomainsToolTip.InitialDelay = 500;
            this.txtDomainsToolTip.ReshowDelay = 100;
            //
            // chkBoxExcludeOnlyIfAllRecipients
            //
            this.chkBoxExcludeOnlyIfAllRecipients.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.chkBoxExcludeOnlyIfAllRecipients.Location = new Point(15, 72);
            this.chkBoxExcludeOnlyIfAllRecipients.Margin = new Padding(15, 0, 3, 0);
            this.chkBoxExcludeOnlyIfAllRecipients.Name = "chkBoxExcludeOnlyIfAllRecipients";
            this.chkBoxExcludeOnlyIfAllRecipients.Size = new Size(332, 26);
            this.chkBoxExcludeOnlyIfAllRecipients.TabIndex = 4;
            this.chkBoxExcludeOnlyIfAllRecipients.Text = "<Exclude only if ALL recipients are in the domain>";
            this.chkBoxExcludeOnlyIfAllRecipients.UseVisualStyleBackColor = true;
            //
            // chkSuppressExcludedRecipientsWarning
            //
            this.chkSuppressExcludedRecipientsWarning.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.chkSuppressExcludedRecipientsWarning.Location = new Point(15, 102);
            this.chkSuppressExcludedRecipientsWarning.Margin = new Padding(15, 0, 3, 0);
            this.chkSuppressExcludedRecipientsWarning.Name = "chkSuppressExcludedRecipientsWarning";
            this.chkSuppressExcludedRecipientsWarning.Size = new Size(332, 26);
            this.chkSuppressExcludedRecipientsWarning.TabIndex = 5;
            this.chkSuppressExcludedRecipientsWarning.Text = "<Automatically send without SOLRIVIK if recipients excluded>";
            this.chkSuppressExcludedRecipientsWarning.UseVisualStyleBackColor = true;
            //
            // tblMain
            //
            this.tblMain.ColumnCount = 1;
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblMain.Controls.Add(this.chkSuppressExcludedRecipientsWarning, 0, 3);
            this.tblMain.Controls.Add(this.cbSpecificDomains, 0, 0);
            this.tblMain.Controls.Add(this.chkBoxExcludeOnlyIfAllRecipients, 0, 2);
            this.tblMain.Controls.Add(this.txtDomains, 0, 1);
            this.tblMain.Dock = DockStyle.Fill;
            this.tblMain.Location = new Point(0, 0);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 5;
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblMain.Size = new Size(350, 132);
            this.tblMain.TabIndex = 6;
            //
            // ExcludeDomainsUserControl
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tblMain);
            this.MaximumSize = new Size(0, 0);
            this.MinimumSize = new Size(350, 132);
            this.Name = "ExcludeDomainsUserControl";
            this.Size = new Size(350, 132);
            this.tblMain.ResumeLayout(false);
            this.tblMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
