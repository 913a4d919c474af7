namespace FenteVik.Forms
{
    partial class DisclaimerAcceptanceDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTermOfUse = new System.Windows.Forms.Label();
            this.chkAccept = new System.Windows.Forms.CheckBox();
            this.tblLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.txtDisclaimer = new System.Windows.Forms.RichTextBox();
            this.tblLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTermOfUse
            // 
            this.lblTermOfUse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTermOfUse.Location = new System.Drawing.Point(3, 0);
            this.lblTermOfUse.Name = "lblTermOfUse";
            this.lblTermOfUse.Size = new System.Drawing.Size(608, 40);
            this.lblTermOfUse.TabIndex = 0;
            this.lblTermOfUse.Text = "<Please confirm the following terms and conditions in order to proceed>";
            // 
            // chkAccept
            // 
            this.chkAccept.AutoSize = true;
            this.chkAccept.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkAccept.Location = new System.Drawing.Point(3, 279);
            this.chkAccept.Name = "chkAccept";
            this.chkAccept.Size = new System.Drawing.Size(608, 19);
            this.chkAccept.TabIndex = 0;
            this.chkAccept.Text = "<I have read and agree to the terms and conditions.>";
            this.chkAccept.UseVisualStyleBackColor = true;
            this.chkAccept.CheckedChanged += new System.EventHandler(this.chkAccept_CheckedChanged);
            // 
            // tblLayout
            // 
            this.tblLayout.ColumnCount = 1;
            this.tblLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblLayout.Controls.Add(this.chkAccept, 0, 2);
            this.tblLayout.Controls.Add(this.btnConfirm, 0, 3);
            this.tblLayout.Controls.Add(this.lblTermOfUse, 0, 0);
            this.tblLayout.Controls.Add(this.txtDisclaimer, 0, 1);
            this.tblLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblLayout.Location = new System.Drawing.Point(10, 10);
            this.tblLayout.Name = "tblLayout";
            this.tblLayout.RowCount = 4;
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tblLayout.Size = new System.Drawing.Size(614, 341);
            this.tblLayout.TabIndex = 4;
            // 
            // btnConfirm
            // 
            this.btnConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConfirm.Enabled = false;
            this.btnConfirm.Location = new System.Drawing.Point(487, 307);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(124, 31);
            this.btnConfirm.TabIndex = 1;
            this.btnConfirm.Text = "<Confirm>";
            this.btnConfirm.UseVisualStyleBackColor = true;
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
            // 
            // txtDisclaimer
            // 
            this.txtDisclaimer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDisclaimer.Location = new System.Drawing.Point(3, 43);
            this.txtDisclaimer.Name = "txtDisclaimer";
            this.txtDisclaimer.ReadOnly = true;
            this.txtDisclaimer.Size = new System.Drawing.Size(608, 230);
            this.txtDisclaimer.TabIndex = 0;
            this.txtDisclaimer.Text = "";
            // 
            // DisclaimerAcceptanceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(634, 361);
            this.Controls.Add(this.tblLayout);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(650, 400);
            this.Name = "DisclaimerAcceptanceDialog";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "<Terms of Use and Privacy Policy>";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DisclaimerAcceptanceDialog_FormClosing);
            this.tblLayout.ResumeLayout(false);
            this.tblLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblTermOfUse;
        private System.Windows.Forms.CheckBox chkAccept;
        private System.Windows.Forms.TableLayoutPanel tblLayout;
        private System.Windows.Forms.Button btnConfirm;
        private System.Windows.Forms.RichTextBox txtDisclaimer;
    }
}
