namespace FenteVik.UserControls
{
    partial class PendingAccessDescriptorsToReleaseUserControl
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PendingAccessDescriptorsToReleaseUserControl));
            this.lblText = new System.Windows.Forms.Label();
            this.btnOK = new NotificationButton();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(3, 32);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(305, 25);
            this.lblText.TabIndex = 0;
            this.lblText.Text = "<Your unreleased SecuPass Mails can now be released.>";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Bitmap = ((System.Drawing.Bitmap)(resources.GetObject("btnOK.Bitmap")));
            this.btnOK.Cancel = false;
            this.btnOK.Color = System.Drawing.Color.Empty;
            this.btnOK.Location = new System.Drawing.Point(288, 77);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(20, 20);
            this.btnOK.TabIndex = 6;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // PendingAccessDescriptorsToReleaseUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblText);
            this.Name = "PendingAccessDescriptorsToReleaseUserControl";
            this.Controls.SetChildIndex(this.lblText, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblText;
        private NotificationButton btnOK;
    }
}
