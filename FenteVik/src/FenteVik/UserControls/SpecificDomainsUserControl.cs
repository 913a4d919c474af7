/*
 * Settings panel with a check box that turns on a list of email addresses or domains, and a text
 * box where that list is typed with semicolons between entries. While the text box is empty it
 * shows grey placeholder text, which is cleared when the box is entered and put back when the
 * check box is turned off. SpecificDomains returns the list only while the check box is ticked,
 * and IsValid tests each entry as an email address or a domain, then shows and logs any that fail.
 * The constructor passes a panel key and a label to the base settings control.
 */
using FenteVik.Utils;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public class SpecificDomainsUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeSpecificDomains";
        /// <summary>
        /// Compared by exact text to tell the placeholder apart from user input, so a user who
        /// types this exact text is treated as having entered nothing.
        /// </summary>
        public const string PLACE_HOLDER_TEXT = "a.person@domain.com;@domain.com";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox cbSpecificDomains;
        private System.Windows.Forms.TextBox txtDomains;
        private System.Windows.Forms.ToolTip txtDomainToolTip;

        /// <summary>
        /// Mirrors the check box directly; setting it to a new value raises CheckedChanged, which
        /// enables the text box or clears it.
        /// </summary>
        public bool SendWithSolrivikIfSpecificDomain
        {
            get
            {
                return cbSpecificDomains.Checked;
            }

            set
            {
                cbSpecificDomains.Checked = value;
            }

        }

        public StringCollection SpecificDomains
        {
            get
            {
                StringCollection domains = null;
                // Reading this property changes the box: placeholder text is removed from it so it
                // is never returned as an entry.
                if (txtDomains.Text == PLACE_HOLDER_TEXT)
                {
                    this.txtDomains.Text = string.Empty;
                }
                if (cbSpecificDomains.Checked)
                {
                    domains = new StringCollection();
                    domains.AddRange(txtDomains.Text.Split(';'));
                }

                return domains;
            }

            set
            {
                // null leaves the box unchanged; any other value joins the entries with ';' and
                // shows the text in the normal colour, replacing the placeholder look.
                if (value != null)
                {
                    this.txtDomains.ForeColor = System.Drawing.SystemColors.WindowText;
                    this.txtDomains.Text = string.Join(";", value.Cast<string>());
                }
            }
        }

        public SpecificDomainsUserControl()
        {
            InitializeComponent();

            // A line break is filled into the {0} slot of the resource text.
            this.cbSpecificDomains.Text = string.Format(SOLRIVIKStrings.SettingsForm_checkBoxSpecificDomains, Environment.NewLine);
            SetPanelKey(SpecificDomainsUserControl.PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeSpecificDomains);

            // Starting unchecked and empty, with the box disabled, lets SetPlaceHolderText below
            // fill in the placeholder.
            cbSpecificDomains.Checked = false;
            txtDomains.Text = string.Empty;
            txtDomains.Enabled = cbSpecificDomains.Checked;

            // Entering the box clears the placeholder, so typing starts in an empty field.
            txtDomains.Enter += new System.EventHandler(this.txtDomains_Enter);
            SetPlaceHolderText();

            txtDomainToolTip.ToolTipTitle = SOLRIVIKStrings.SpecificDomains_EntryToolTipTitle;
            // Both controls get the same tooltip text.
            this.txtDomainToolTip.SetToolTip(this.cbSpecificDomains, string.Format(SOLRIVIKStrings.SpecificDomains_EntryToolTip, Environment.NewLine));
            this.txtDomainToolTip.SetToolTip(this.txtDomains, string.Format(SOLRIVIKStrings.SpecificDomains_EntryToolTip, Environment.NewLine));
        }

        /// <summary>
        /// Check that either a single email address, or a list of email addresses or email domains are entered (each seperated by a semi-colon);
        /// invalid entries are listed to the user in a message box.
        /// </summary>
        /// <returns>Returns true if Specific Domains is not checked, or is checked and only valid email addresses or domains
        /// have been entered; returns false in all other cases</returns>
        public override bool IsValid()
        {
            bool valid = true;
            if (cbSpecificDomains.Checked)
            {
                StringBuilder mailBuilder = new StringBuilder();
                // Each read of the getter splits the text again, and the first read may also clear
                // placeholder text.
                if (this.SpecificDomains != null && this.SpecificDomains.Count > 0)
                {
                    //An entry that is neither a valid email address nor a valid domain is appended to a StringBuilder
                    //to present to the user in a message box stating they've attempted to use an invalid email address configuration
                    foreach (string domain in this.SpecificDomains)
                    {
                        // Every entry from the split, including empty ones left by a trailing or
                        // doubled ';', must pass at least one of the two checks.
                        if (!EntryValidationUtils.IsValidEmailAddress(domain) && !EntryValidationUtils.IsValidDomain(domain))
                        {
                            // Each rejected entry is listed with a ';' after it, for example
                            // "foo;bar;".
                            mailBuilder.Append(string.Format("{0}{1}", domain, ";"));
                        }
                    }
                }

                //If we have any invalid email address configurations to present to the user, 
                //then pass the message StringBuilder and display it, also log it, present false to the invoker of this method
                if (mailBuilder.Length > 0)
                {
                    string err = string.Format("{0}{1}{2}", SOLRIVIKStrings.InvalidDomainOrEmail, Environment.NewLine, mailBuilder.ToString());
                    MessageBox.Show(err, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // The ArgumentException only carries the message to the log and is never
                    // thrown.
                    log.Debug(err, new ArgumentException(err));
                    valid = false;
                }
            }

            return valid;
        }

        private void SetPlaceHolderText()
        {
            // Only an empty box gets the placeholder, so user text is never overwritten.
            if (this.txtDomains.Text == string.Empty)
            {
                this.txtDomains.Text = PLACE_HOLDER_TEXT;
                this.txtDomains.ForeColor = System.Drawing.SystemColors.InactiveCaption;
            }
        }

        private void ClearPlaceHolderText()
        {
            if (this.txtDomains.Text == PLACE_HOLDER_TEXT)
            {
                this.txtDomains.Text = string.Empty;
                this.txtDomains.ForeColor = System.Drawing.SystemColors.WindowText;
            }
        }

        private void txtDomains_Enter(object sender, EventArgs e)
        {
            ClearPlaceHolderText();
            // Sets the normal colour even when there was no placeholder, for example after the
            // SpecificDomains getter cleared the text but left it grey.
            this.txtDomains.ForeColor = System.Drawing.SystemColors.WindowText;
        }

        private void cbSpecificDomains_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking throws away any typed entries before the placeholder is shown, so
            // checking the box again starts from the placeholder.
            txtDomains.Enabled = cbSpecificDomains.Checked;
            if (!txtDomains.Enabled)
            {
                txtDomains.Text = string.Empty;
                SetPlaceHolderText();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so disposing components releases the tooltip as well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The check box text set here is replaced by the resource string in the constructor, and
        /// this method also wires up the CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cbSpecificDomains = new System.Windows.Forms.CheckBox();
            this.txtDomains = new System.Windows.Forms.TextBox();
            this.txtDomainToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cbSpecificDomains
            // 
            this.cbSpecificDomains.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbSpecificDomains.Location = new System.Drawing.Point(0, 0);
            this.cbSpecificDomains.Name = "cbSpecificDomains";
            this.cbSpecificDomains.Size = new System.Drawing.Size(350, 34);
            this.cbSpecificDomains.TabIndex = 2;
            this.cbSpecificDomains.Text = "<E-Mails werden automatisch über SOLRIVIK versendet, wenn einer der Empfänger die folgenden E-Mail-Adresse oder Domäne enthält.>";
            this.cbSpecificDomains.UseVisualStyleBackColor = true;
            this.cbSpecificDomains.CheckedChanged += new System.EventHandler(this.cbSpecificDomains_CheckedChanged);
            // 
            // txtDomains
            // 
            this.txtDomains.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtDomains.Location = new System.Drawing.Point(0, 35);
            this.txtDomains.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.txtDomains.Name = "txtDomains";
            this.txtDomains.Size = new System.Drawing.Size(350, 20);
            this.txtDomains.TabIndex = 3;
            // 
            // txtDomainToolTip
            // 
            this.txtDomainToolTip.AutoPopDelay = 15000;
            this.txtDomainToolTip.InitialDelay = 500;
            this.txtDomainToolTip.ReshowDelay = 100;
            this.txtDomainToolTip.ShowAlways = true;
            // 
            // SpecificDomainsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtDomains);
            this.Controls.Add(this.cbSpecificDomains);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(350, 55);
            this.Name = "SpecificDomainsUserControl";
            this.Size = new System.Drawing.Size(350, 55);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
