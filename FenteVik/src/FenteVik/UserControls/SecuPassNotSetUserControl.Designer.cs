namespace FenteVik.UserControls
{
    partial class SecuPassNotSetUserControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecuPassNotSetUserControl));
            this.labelNoSecupass = new System.Windows.Forms.Label();
            this.buttonDo = new NotificationButton();
            this.SuspendLayout();
            // 
            // labelNoSecupass
            // 
            this.labelNoSecupass.Location = new System.Drawing.Point(3, 32);
            this.labelNoSecupass.Name = "labelNoSecupass";
            this.labelNoSecupass.Size = new System.Drawing.Size(305, 25);
            this.labelNoSecupass.TabIndex = 0;
            this.labelNoSecupass.Text = "< Your SecuPass isn't set currently. Do you want to set it? >";
            // 
            // buttonDo
            // 
            this.buttonDo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDo.Bitmap = ((System.Drawing.Bitmap)(resources.GetObject("buttonDo.Bitmap")));
            this.buttonDo.Cancel = false;
            this.buttonDo.Color = System.Drawing.Color.Empty;
            this.buttonDo.Location = new System.Drawing.Point(288, 77);
            this.buttonDo.Name = "buttonDo";
            this.buttonDo.Size = new System.Drawing.Size(20, 20);
            this.buttonDo.TabIndex = 6;
            this.buttonDo.Click += new System.EventHandler(this.buttonDo_Click);
            // 
            // SecuPassNotSetUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.buttonDo);
            this.Controls.Add(this.labelNoSecupass);
            this.Name = "SecuPassNotSetUserControl";
            this.Controls.SetChildIndex(this.labelNoSecupass, 0);
            this.Controls.SetChildIndex(this.buttonDo, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelNoSecupass;
        private NotificationButton buttonDo;
    }
}
