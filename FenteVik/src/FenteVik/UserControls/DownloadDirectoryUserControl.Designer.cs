namespace FenteVik.UserControls
{
    partial class DownloadDirectoryUserControl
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtDirectory = new System.Windows.Forms.TextBox();
            this.chkSpecified = new System.Windows.Forms.CheckBox();
            this.btnSelectDirectory = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtDirectory
            // 
            this.txtDirectory.Enabled = false;
            this.txtDirectory.Location = new System.Drawing.Point(8, 50);
            this.txtDirectory.Name = "txtDirectory";
            this.txtDirectory.Size = new System.Drawing.Size(399, 20);
            this.txtDirectory.TabIndex = 4;
            // 
            // chkSpecified
            // 
            this.chkSpecified.Location = new System.Drawing.Point(8, 8);
            this.chkSpecified.Name = "chkSpecified";
            this.chkSpecified.Size = new System.Drawing.Size(399, 36);
            this.chkSpecified.TabIndex = 5;
            this.chkSpecified.Text = "<Use Custom Download Directory>";
            this.chkSpecified.UseVisualStyleBackColor = true;
            this.chkSpecified.CheckedChanged += new System.EventHandler(this.chkSpecified_CheckedChanged);
            // 
            // btnSelectDirectory
            // 
            this.btnSelectDirectory.Enabled = false;
            this.btnSelectDirectory.Location = new System.Drawing.Point(8, 76);
            this.btnSelectDirectory.Name = "btnSelectDirectory";
            this.btnSelectDirectory.Size = new System.Drawing.Size(100, 23);
            this.btnSelectDirectory.TabIndex = 6;
            this.btnSelectDirectory.Text = "<Browse>";
            this.btnSelectDirectory.UseVisualStyleBackColor = true;
            this.btnSelectDirectory.Click += new System.EventHandler(this.btnSelectDirectory_Click);
            // 
            // DownloadDirectoryUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnSelectDirectory);
            this.Controls.Add(this.chkSpecified);
            this.Controls.Add(this.txtDirectory);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "DownloadDirectoryUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtDirectory;
        private System.Windows.Forms.CheckBox chkSpecified;
        private System.Windows.Forms.Button btnSelectDirectory;
    }
}
