/*
 * Settings panel with a checkbox that turns on an attachment-size threshold and a numeric box that
 * holds the threshold in megabytes. The checkbox drives the numeric box: while it is unchecked,
 * the box is disabled and reset to 0. AttachmentSize then reports 0, so callers read one int whose
 * value 0 means the feature is off. Both constructors take the checkbox caption and the panel
 * label from resource strings and register PANEL_KEY with the base class before they set the
 * controls' initial state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public class AttachSettingsUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeAttach";

        private IContainer components;
        private CheckBox checkBoxAttach;
        private Label lblUnits;
        private NumericUpDown upDnSize;
        private TableLayoutPanel tblMain;

        // Properties
        public bool AttachSettingsSetAuto
        {
            get => this.checkBoxAttach.Checked;
            set => this.checkBoxAttach.Checked = value;
        }

        /// <summary>
        /// The getter returns the box value cast to int only while the checkbox is checked; for
        /// example, checked with 25 gives 25, and unchecked gives 0 whatever the box shows. The
        /// setter writes the box directly, and NumericUpDown throws ArgumentOutOfRangeException for
        /// values outside its Minimum (0 by default) to Maximum range.
        /// </summary>
        public int AttachmentSize
        {
            get
            {
                if (this.checkBoxAttach.Checked)
                {
                    return (int)this.upDnSize.Value;
                }
                else
                {
                    return 0;
                }
            }
            set => this.upDnSize.Value = value;
        }

        // Constructors
        public AttachSettingsUserControl()
        {
            this.InitializeComponent();
            this.checkBoxAttach.Text = SOLRIVIKStrings.SettingsForm_checkBoxAttach;
            SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeAttach);
            // initialise the unused controls
            checkBoxAttach.Checked = false;
            upDnSize.Value = 0;
            upDnSize.Enabled = checkBoxAttach.Checked;
        }

        /// <summary>
        /// minAttachSizeMB is applied only when enabled is true; otherwise the box starts at 0, as
        /// it does after the user unchecks the box.
        /// </summary>
        public AttachSettingsUserControl(bool enabled, int minAttachSizeMB)
        {
            this.InitializeComponent();
            this.checkBoxAttach.Text = SOLRIVIKStrings.SettingsForm_checkBoxAttach;
            SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeAttach);
            // initialise the controls from the parameters passed in
            checkBoxAttach.Checked = enabled;
            if (checkBoxAttach.Checked)
            {
                upDnSize.Value = minAttachSizeMB;
            }
            else
            {
                upDnSize.Value = 0;
            }
            upDnSize.Enabled = checkBoxAttach.Checked;
        }

        /// <summary>
        /// On failure the numeric box gets focus, so the message box that follows points the user
        /// at the field; the failure is also logged through the base class logger.
        /// </summary>
        public override bool IsValid()
        {
            bool isValid = true;

            if (checkBoxAttach.Checked)
            {
                if (AttachmentSize < 0 || AttachmentSize > int.MaxValue )
                {
                    isValid = false;
                    this.upDnSize.Focus();
                }
            }
            else
            {
                if (AttachmentSize != 0)
                {
                    isValid = false;
                    this.upDnSize.Focus();
                }
            }

            if (!isValid)
            {
                MessageBox.Show(SOLRIVIKStrings.InvalidSettingValue, SOLRIVIKStrings.Application_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                log.Debug(SOLRIVIKStrings.Application_Caption, new ArgumentException("Error in AttachSettingsUserControl validation"));
            }
            return isValid;
        }

        /// <summary>
        /// Keeps the box disabled and zeroed while the checkbox is unchecked, so the unchecked
        /// state always pairs with a stored value of 0.
        /// </summary>
        private void checkBoxAttach_CheckedChanged(object sender, EventArgs e)
        {
            this.upDnSize.Enabled = checkBoxAttach.Checked;
            if (!checkBoxAttach.Checked)
            {
                upDnSize.Value = 0;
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
        /// The table has three columns: a 30-pixel indent, a 100-pixel column for the numeric box
        /// and a column for the MB label, with the checkbox spanning all three in row 0. Setting
        /// the box Maximum to int.MaxValue keeps the int cast in AttachmentSize within range.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxAttach = new CheckBox();
            this.lblUnits = new Label();
            this.upDnSize = new NumericUpDown();
            this.tblMain = new TableLayoutPanel();
            ((ISupportInitialize)this.upDnSize).BeginInit();
            this.tblMain.SuspendLayout();
            this.SuspendLayout();
            //
            // checkBoxAttach
            //
            this.tblMain.SetColumnSpan(this.checkBoxAttach, 3);
            this.checkBoxAttach.Dock = DockStyle.Fill;
            this.checkBoxAttach.Location = new Point(0, 0);
            this.checkBoxAttach.Margin = new Padding(0);
            this.checkBoxAttach.Name = "checkBoxAttach";
            this.checkBoxAttach.Size = new Size(300, 30);
            this.checkBoxAttach.TabIndex = 0;
            this.checkBoxAttach.Text = "<Automatically use SOLRIVIK with attachments bigger than: >";
            this.checkBoxAttach.UseVisualStyleBackColor = true;
            this.checkBoxAttach.CheckedChanged += this.checkBoxAttach_CheckedChanged;
            //
            // lblUnits
            //
            this.lblUnits.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblUnits.Location = new Point(133, 38);
            this.lblUnits.Name = "lblUnits";
            this.lblUnits.Size = new Size(164, 13);
            this.lblUnits.TabIndex = 2;
            this.lblUnits.Text = "MB";
            //
            // upDnSize
            //
            this.upDnSize.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.upDnSize.Location = new Point(33, 33);
            this.upDnSize.Maximum = int.MaxValue;
            this.upDnSize.Name = "upDnSize";
            this.upDnSize.Size = new Size(94, 20);
            this.upDnSize.TabIndex = 3;
            //
            // tblMain
            //
            this.tblMain.ColumnCount = 3;
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblMain.Controls.Add(this.upDnSize, 1, 1);
            this.tblMain.Controls.Add(this.checkBoxAttach, 0, 0);
            this.tblMain.Controls.Add(this.lblUnits, 2, 1);
            this.tblMain.Dock = DockStyle.Fill;
            this.tblMain.Location = new Point(0, 0);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 3;
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblMain.Size = new Size(300, 60);
            this.tblMain.TabIndex = 4;
            //
            // AttachSettingsUserControl
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tblMain);
            this.MaximumSize = new Size(0, 0);
            this.MinimumSize = new Size(300, 60);
            this.Name = "AttachSettingsUserControl";
            this.Size = new Size(300, 60);
            ((ISupportInitialize)this.upDnSize).EndInit();
            this.tblMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
