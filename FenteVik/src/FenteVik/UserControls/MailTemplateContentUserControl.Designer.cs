namespace FenteVik.Components
{
    partial class MailTemplateContentUserControl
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
            this.cbShowFileNames = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbShowFileNames
            // 
            this.cbShowFileNames.Location = new System.Drawing.Point(8, 8);
            this.cbShowFileNames.Name = "cbShowFileNames";
            this.cbShowFileNames.Size = new System.Drawing.Size(399, 36);
            this.cbShowFileNames.TabIndex = 2;
            this.cbShowFileNames.Text = "<Show file names in level 4 mails>";
            this.cbShowFileNames.UseVisualStyleBackColor = true;
            // 
            // MailTemplateContentUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbShowFileNames);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "MailTemplateContentUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox cbShowFileNames;
    }
}
