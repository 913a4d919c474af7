namespace FenteVik.UserControls
{
    partial class DecryptSentMessageUserControl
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
            this.cbDecryptSentMsg = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbDecryptSentMsg
            // 
            this.cbDecryptSentMsg.Location = new System.Drawing.Point(8, 8);
            this.cbDecryptSentMsg.Name = "cbDecryptSentMsg";
            this.cbDecryptSentMsg.Size = new System.Drawing.Size(399, 36);
            this.cbDecryptSentMsg.TabIndex = 2;
            this.cbDecryptSentMsg.Text = "<Decrypt Sent Message>";
            this.cbDecryptSentMsg.UseVisualStyleBackColor = true;
            // 
            // DecryptSentMessageUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbDecryptSentMsg);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "DecryptSentMessageUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox cbDecryptSentMsg;
    }
}
