namespace FenteVik.UserControls
{
    partial class ErrorNotificationUserControl
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorNotificationUserControl));
            this.btnMoreDetails = new System.Windows.Forms.Button();
            this.lblErrorText = new System.Windows.Forms.Label();
            this.btnOK = new FenteVik.UserControls.NotificationButton();
            this.SuspendLayout();
            // 
            // btnMoreDetails
            // 
            this.btnMoreDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMoreDetails.Location = new System.Drawing.Point(210, 54);
            this.btnMoreDetails.Name = "btnMoreDetails";
            this.btnMoreDetails.Size = new System.Drawing.Size(100, 23);
            this.btnMoreDetails.TabIndex = 0;
            this.btnMoreDetails.Text = "<Details>";
            this.btnMoreDetails.UseVisualStyleBackColor = true;
            this.btnMoreDetails.Click += new System.EventHandler(this.btnMoreDetails_Click);
            // 
            // lblErrorText
            // 
            this.lblErrorText.Location = new System.Drawing.Point(2, 32);
            this.lblErrorText.Name = "lblErrorText";
            this.lblErrorText.Size = new System.Drawing.Size(305, 28);
            this.lblErrorText.TabIndex = 1;
            this.lblErrorText.Text = "<Error Text>";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Bitmap = ((System.Drawing.Bitmap)(resources.GetObject("btnOK.Bitmap")));
            this.btnOK.Cancel = false;
            this.btnOK.Color = System.Drawing.Color.Empty;
            this.btnOK.Location = new System.Drawing.Point(288, 78);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(20, 20);
            this.btnOK.TabIndex = 6;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // ErrorNotificationUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnMoreDetails);
            this.Controls.Add(this.lblErrorText);
            this.Name = "ErrorNotificationUserControl";
            this.Controls.SetChildIndex(this.lblErrorText, 0);
            this.Controls.SetChildIndex(this.btnMoreDetails, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnMoreDetails;
        private System.Windows.Forms.Label lblErrorText;
        private FenteVik.UserControls.NotificationButton btnOK;
    }
}
