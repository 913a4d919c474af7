namespace FenteVik.UserControls
{
    partial class SaveCredentialsUserControl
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

        private void InitializeComponent()
        {
            this.checkBoxBase = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxBase
            // 
            this.checkBoxBase.Location = new System.Drawing.Point(8, 8);
            this.checkBoxBase.Name = "checkBoxBase";
            this.checkBoxBase.Size = new System.Drawing.Size(399, 36);
            this.checkBoxBase.TabIndex = 2;
            this.checkBoxBase.Text = "Automatically save credentials";
            this.checkBoxBase.UseVisualStyleBackColor = true;
            // 
            // SaveCredentialsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxBase);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "SaveCredentialsUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.CheckBox checkBoxBase;
    }
}
