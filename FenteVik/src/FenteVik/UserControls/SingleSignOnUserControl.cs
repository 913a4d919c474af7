/*
 * Settings panel with one checkbox for the single sign-on option; its state is set once from the
 * constructor argument and read back through SingleSignOn.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public class SingleSignOnUserControl : SettingsBaseUserControl
    {

        public const string PANEL_KEY = "NodeSingleSignOn";

        private IContainer components;
        private CheckBox checkBoxSingleSignOn;

        /// <summary>
        /// There is no setter, so after construction the value changes only through the user
        /// clicking the checkbox.
        /// </summary>
        public bool SingleSignOn
        {
            get => checkBoxSingleSignOn.Checked;
        }

        public SingleSignOnUserControl(bool singleSignOn)
        {
            this.InitializeComponent();
            this.checkBoxSingleSignOn.Text = SOLRIVIKStrings.SettingsForm_checkBoxSingleSignOn;
            SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeSingleSignOn);

            // and set up the control
            checkBoxSingleSignOn.Checked = singleSignOn;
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
        /// Minimum and maximum size are both 415 by 280, which fixes the panel at that size
        /// regardless of the host layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxSingleSignOn = new CheckBox();
            this.SuspendLayout();
            //
            // checkBoxSingleSignOn
            //
            this.checkBoxSingleSignOn.Location = new Point(8, 8);
            this.checkBoxSingleSignOn.Name = "checkBoxSingleSignOn";
            this.checkBoxSingleSignOn.Size = new Size(399, 36);
            this.checkBoxSingleSignOn.TabIndex = 0;
            this.checkBoxSingleSignOn.Text = "<Try to login with SSO (Requires set up server and domain)>";
            this.checkBoxSingleSignOn.UseVisualStyleBackColor = true;
            //
            // SingleSignOnUserControl
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxSingleSignOn);
            this.MaximumSize = new Size(415, 280);
            this.MinimumSize = new Size(415, 280);
            this.Name = "SingleSignOnUserControl";
            this.Padding = new Padding(5);
            this.Size = new Size(415, 280);
            this.ResumeLayout(false);
        }
    }
}
