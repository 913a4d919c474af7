/*
 * Builds a settings panel of seven checkboxes that choose which buttons and inputs are shown,
 * seeds their states from the constructor arguments, and reports the current states through
 * read-only properties. The SubmitBox checkbox governs the link checkbox: its change handler
 * copies its state onto the link box and sets whether the link box is enabled, and the link
 * property also ANDs the two. The checkboxes must be created before their texts and states are
 * set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// Settings panel of checkboxes that choose which toolbar buttons are shown. It takes its
    /// starting state from the constructor and reports it back through the read-only properties.
    /// </summary>
    public class ShowHideButtonsUserControl : SettingsBaseUserControl
    {
        /// <summary>
        /// Passed to SetPanelKey in the constructor.
        /// </summary>
        public const string PANEL_KEY = "NodeShowHideButtons";

        /// <summary>
        /// Stays null, because InitializeComponent never assigns it.
        /// </summary>
        private IContainer components;
        private CheckBox chkShowSOLRIVIKAttachButton;
        private CheckBox chkShowInsertDownloadButton;
        private CheckBox chkShowSendWithSOLRIVIKButton;
        private CheckBox chkShowSubmitBoxButton;
        private CheckBox chkShowSecuritySelection;
        private CheckBox chkShowDaysValid;
        private CheckBox chkShowInsertSubmitBoxLinkButton;

        // Properties
        public bool ShowSendWithSOLRIVIKButton => chkShowSendWithSOLRIVIKButton.Checked;

        /// <summary>
        /// Each property reads its checkbox on every access, so it reflects the user's later edits,
        /// not the constructor argument.
        /// </summary>
        public bool ShowInsertDownloadButton => chkShowInsertDownloadButton.Checked;

        public bool ShowSubmitBoxButton => chkShowSubmitBoxButton.Checked;

        /// <summary>
        /// The link button is reported as shown only when the SubmitBox button is also shown,
        /// whatever its own checkbox holds.
        /// </summary>
        public bool ShowInsertSubmitBoxLinkButton => chkShowSubmitBoxButton.Checked && chkShowInsertSubmitBoxLinkButton.Checked;

        public bool ShowSecurityLevelSelection => chkShowSecuritySelection.Checked;

        public bool ShowDaysValidInput => chkShowDaysValid.Checked;

        public bool ShowSOLRIVIKAttachButton => chkShowSOLRIVIKAttachButton.Checked;
        // Constructors
        public ShowHideButtonsUserControl(bool showSendWithSOLRIVIKButton,
            bool showInsertDownloadButton, bool showSubmitBoxButton, bool showInsertSubmitBoxLinkButton, bool showSecurityLevelSelection, bool showDaysValidInput, bool showSOLRIVIKAttachButton)
        {
            // Must run first: it creates the checkboxes and wires the SubmitBox handler, so the
            // Checked assignments below can raise it.
            this.InitializeComponent();
            // Set up localisation
            this.chkShowSendWithSOLRIVIKButton.Text = SOLRIVIKStrings.SettingsForm_chkShowSendWithSOLRIVIKButton;
            // Replaces the bracketed placeholder texts set in InitializeComponent.
            this.chkShowInsertDownloadButton.Text = SOLRIVIKStrings.SettingsForm_chkShowInsertDownloadButton;
            this.chkShowSubmitBoxButton.Text = SOLRIVIKStrings.SettingsForm_chkShowSubmitBoxButton;
            this.chkShowInsertSubmitBoxLinkButton.Text = SOLRIVIKStrings.SettingsForm_chkShowInsertSubmitBoxLinkButton;
            this.chkShowSecuritySelection.Text = SOLRIVIKStrings.SettingsForm_chkShowSecuritySelection;
            this.chkShowDaysValid.Text = SOLRIVIKStrings.SettingsForm_chkShowDaysValid;
            this.chkShowSOLRIVIKAttachButton.Text = SOLRIVIKStrings.SettingsForm_chkShowSOLRIVIKAttachButton;
            // Set Panel Label
            SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeShowHideButtons);
            // Set up controls
            chkShowSendWithSOLRIVIKButton.Checked = showSendWithSOLRIVIKButton;
            // No handler listens to these checkboxes, so only the SubmitBox-then-link order below
            // matters.
            chkShowInsertDownloadButton.Checked = showInsertDownloadButton;
            // The designer leaves this checked, so passing false raises the handler, which
            // unchecks and disables the link checkbox. Passing true raises nothing, and the link
            // checkbox stays enabled.
            chkShowSubmitBoxButton.Checked = showSubmitBoxButton;
            // This applies the same dependency as ShowInsertSubmitBoxLinkButton, so a link setting
            // without the SubmitBox button is dropped.
            chkShowInsertSubmitBoxLinkButton.Checked = showSubmitBoxButton && showInsertSubmitBoxLinkButton;
            chkShowSecuritySelection.Checked = showSecurityLevelSelection;
            chkShowDaysValid.Checked = showDaysValidInput;
            // Unlike the others, this checkbox starts unchecked from the designer.
            chkShowSOLRIVIKAttachButton.Checked = showSOLRIVIKAttachButton;
        }

        /// <summary>
        /// The link option follows its parent both ways. Re-checking SubmitBox also re-checks the
        /// link box, so an earlier choice to hide the link is not kept.
        /// </summary>
        private void chkShowSubmitBoxButton_CheckedChanged(object sender, EventArgs e)
        {
            // During construction, the value written here is overwritten by the constructor's own
            // link assignment, which runs after the SubmitBox one.
            chkShowInsertSubmitBoxLinkButton.Checked = chkShowSubmitBoxButton.Checked;
            // Disabling stops the user from checking the link option while SubmitBox is unchecked.
            // Only this handler re-enables it.
            chkShowInsertSubmitBoxLinkButton.Enabled = chkShowSubmitBoxButton.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components here, so this check is what stops
            // Dispose from throwing.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The base Dispose also disposes the checkboxes, since they sit in the Controls
            // collection.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The full-width checkboxes share x = 8 and step 42 pixels down, from 8 to 260. The link
        /// box is indented to x = 33 and narrowed to 374, so it ends at 407, like the others at 8 +
        /// 399.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkShowSOLRIVIKAttachButton = new CheckBox();
            this.chkShowInsertDownloadButton = new CheckBox();
            this.chkShowSendWithSOLRIVIKButton = new CheckBox();
            this.chkShowSubmitBoxButton = new CheckBox();
            this.chkShowSecuritySelection = new CheckBox();
            this.chkShowDaysValid = new CheckBox();
            this.chkShowInsertSubmitBoxLinkButton = new CheckBox();
            this.SuspendLayout();
            //
            // chkShowSOLRIVIKAttachButton
            //
            this.chkShowSOLRIVIKAttachButton.Location = new Point(8, 260);
            this.chkShowSOLRIVIKAttachButton.Name = "chkShowSOLRIVIKAttachButton";
            this.chkShowSOLRIVIKAttachButton.Size = new Size(399, 36);
            this.chkShowSOLRIVIKAttachButton.TabIndex = 2;
            this.chkShowSOLRIVIKAttachButton.Text = "<Show SOLRIVIK Attach Button>";
            this.chkShowSOLRIVIKAttachButton.UseVisualStyleBackColor = true;
            //
            // chkShowInsertDownloadButton
            //
            this.chkShowInsertDownloadButton.Checked = true;
            this.chkShowInsertDownloadButton.CheckState = CheckState.Checked;
            this.chkShowInsertDownloadButton.Location = new Point(8, 50);
            this.chkShowInsertDownloadButton.Name = "chkShowInsertDownloadButton";
            this.chkShowInsertDownloadButton.Size = new Size(399, 36);
            this.chkShowInsertDownloadButton.TabIndex = 3;
            this.chkShowInsertDownloadButton.Text = "<Show Insert Download Button>";
            this.chkShowInsertDownloadButton.UseVisualStyleBackColor = true;
            //
            // chkShowSendWithSOLRIVIKButton
            //
            this.chkShowSendWithSOLRIVIKButton.Checked = true;
            this.chkShowSendWithSOLRIVIKButton.CheckState = CheckState.Checked;
            this.chkShowSendWithSOLRIVIKButton.Location = new Point(8, 8);
            this.chkShowSendWithSOLRIVIKButton.Name = "chkShowSendWithSOLRIVIKButton";
            this.chkShowSendWithSOLRIVIKButton.Size = new Size(399, 36);
            this.chkShowSendWithSOLRIVIKButton.TabIndex = 4;
            this.chkShowSendWithSOLRIVIKButton.Text = "<ShowSend with SOLRIVIK Button>";
            this.chkShowSendWithSOLRIVIKButton.UseVisualStyleBackColor = true;
            //
            // chkShowSubmitBoxButton
            //
            this.chkShowSubmitBoxButton.Checked = true;
            this.chkShowSubmitBoxButton.CheckState = CheckState.Checked;
            this.chkShowSubmitBoxButton.Location = new Point(8, 92);
            this.chkShowSubmitBoxButton.Name = "chkShowSubmitBoxButton";
            this.chkShowSubmitBoxButton.Size = new Size(399, 36);
            this.chkShowSubmitBoxButton.TabIndex = 5;
            this.chkShowSubmitBoxButton.Text = "<Show SubmitBox Button>";
            this.chkShowSubmitBoxButton.UseVisualStyleBackColor = true;
            this.chkShowSubmitBoxButton.CheckedChanged += this.chkShowSubmitBoxButton_CheckedChanged;
            //
            // chkShowSecuritySelection
            //
            this.chkShowSecuritySelection.Checked = true;
            this.chkShowSecuritySelection.CheckState = CheckState.Checked;
            this.chkShowSecuritySelection.Location = new Point(8, 176);
            this.chkShowSecuritySelection.Name = "chkShowSecuritySelection";
            this.chkShowSecuritySelection.Size = new Size(399, 36);
            this.chkShowSecuritySelection.TabIndex = 6;
            this.chkShowSecuritySelection.Text = "<Show Security Level Selection>";
            this.chkShowSecuritySelection.UseVisualStyleBackColor = true;
            //
            // chkShowDaysValid
            //
            this.chkShowDaysValid.Checked = true;
            this.chkShowDaysValid.CheckState = CheckState.Checked;
            this.chkShowDaysValid.Location = new Point(8, 218);
            this.chkShowDaysValid.Name = "chkShowDaysValid";
            this.chkShowDaysValid.Size = new Size(399, 36);
            this.chkShowDaysValid.TabIndex = 7;
            this.chkShowDaysValid.Text = "<Show Days Valid Entry>";
            this.chkShowDaysValid.UseVisualStyleBackColor = true;
            //
            // chkShowInsertSubmitBoxLinkButton
            //
            this.chkShowInsertSubmitBoxLinkButton.Checked = true;
            this.chkShowInsertSubmitBoxLinkButton.CheckState = CheckState.Checked;
            this.chkShowInsertSubmitBoxLinkButton.Location = new Point(33, 134);
            this.chkShowInsertSubmitBoxLinkButton.Margin = new Padding(20, 3, 3, 3);
            this.chkShowInsertSubmitBoxLinkButton.Name = "chkShowInsertSubmitBoxLinkButton";
            this.chkShowInsertSubmitBoxLinkButton.Size = new Size(374, 36);
            this.chkShowInsertSubmitBoxLinkButton.TabIndex = 8;
            this.chkShowInsertSubmitBoxLinkButton.Text = "<Show Insert SubmitBox Link Button>";
            this.chkShowInsertSubmitBoxLinkButton.UseVisualStyleBackColor = true;
            //
            // ShowHideButtonsUserControl
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.chkShowInsertSubmitBoxLinkButton);
            this.Controls.Add(this.chkShowDaysValid);
            this.Controls.Add(this.chkShowSecuritySelection);
            this.Controls.Add(this.chkShowSubmitBoxButton);
            this.Controls.Add(this.chkShowSendWithSOLRIVIKButton);
            this.Controls.Add(this.chkShowInsertDownloadButton);
            this.Controls.Add(this.chkShowSOLRIVIKAttachButton);
            this.MaximumSize = new Size(0, 0);
            this.MinimumSize = new Size(415, 310);
            this.Name = "ShowHideButtonsUserControl";
            this.Padding = new Padding(5);
            this.Size = new Size(415, 310);
            this.ResumeLayout(false);
        }
    }
}
