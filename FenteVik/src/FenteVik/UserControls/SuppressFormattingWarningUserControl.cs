/*
 * Settings panel with a single check box about formatting warnings, whose state is read back
 * through SuppressFormattingWarnings. The constructor sets the box from the given value and passes
 * the panel key and label to the base control; the property has no setter, so any later change has
 * to go through the box itself.
 */
using FenteVik.Utils;
using System;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public class SuppressFormattingWarningUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeSupressFormattingWarning";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox chkBoxSuppressFormattingWarnings;

        public bool SuppressFormattingWarnings
        {
            get
            {
                return chkBoxSuppressFormattingWarnings.Checked;
            }
        }

        public SuppressFormattingWarningUserControl(bool suppressFormattingWarnings)
        {
            InitializeComponent();
            // A line break is filled into the {0} slot, and this text replaces the designer text.
            this.chkBoxSuppressFormattingWarnings.Text = string.Format(SOLRIVIKStrings.SettingsForm_checkBoxSupressFormattingWarning, Environment.NewLine);

            SetPanelKey(SuppressFormattingWarningUserControl.PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeFormattingWarning);

            chkBoxSuppressFormattingWarnings.Checked = suppressFormattingWarnings;
        }

        /// <summary>
        /// InitializeComponent never creates components, so it stays null and only the base
        /// disposal runs.
        /// </summary>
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
            this.chkBoxSuppressFormattingWarnings = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkBoxSuppressFormattingWarnings
            // 
            this.chkBoxSuppressFormattingWarnings.Location = new System.Drawing.Point(8, 8);
            this.chkBoxSuppressFormattingWarnings.Name = "chkBoxSuppressFormattingWarnings";
            this.chkBoxSuppressFormattingWarnings.Size = new System.Drawing.Size(399, 36);
            this.chkBoxSuppressFormattingWarnings.TabIndex = 2;
            this.chkBoxSuppressFormattingWarnings.Text = "<Suppress warning messages about the fomatting of Encypted e-mails>";
            this.chkBoxSuppressFormattingWarnings.UseVisualStyleBackColor = true;
            // 
            // SuppressFormattingWarningUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkBoxSuppressFormattingWarnings);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "SuppressFormattingWarningUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
        }
    }
}
