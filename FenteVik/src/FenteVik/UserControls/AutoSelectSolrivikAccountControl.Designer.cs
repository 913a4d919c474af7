namespace FenteVik.UserControls
{
    partial class AutoSelectSolrivikAccountControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.chkAutoSelectSolrivikAccount = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkAutoSelectSolrivikAccount
            // 
            this.chkAutoSelectSolrivikAccount.Checked = true;
            this.chkAutoSelectSolrivikAccount.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoSelectSolrivikAccount.Location = new System.Drawing.Point(8, 8);
            this.chkAutoSelectSolrivikAccount.Name = "chkAutoSelectSolrivikAccount";
            this.chkAutoSelectSolrivikAccount.Size = new System.Drawing.Size(399, 36);
            this.chkAutoSelectSolrivikAccount.TabIndex = 2;
            this.chkAutoSelectSolrivikAccount.Text = "<Attempt to auto select SOLRIVIK account (if there is more than one account).>";
            this.chkAutoSelectSolrivikAccount.UseVisualStyleBackColor = true;
            // 
            // AutoSelectSolrivikAccountControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAutoSelectSolrivikAccount);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "AutoSelectSolrivikAccountControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox chkAutoSelectSolrivikAccount;
    }
}
