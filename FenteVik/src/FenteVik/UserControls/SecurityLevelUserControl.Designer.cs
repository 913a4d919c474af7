namespace FenteVik.UserControls
{
    partial class SecurityLevelUserControl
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
            this.labelSecurity = new System.Windows.Forms.Label();
            this.imageDropDown = new FenteVik.Helper.ImageDropDown();
            this.SuspendLayout();
            // 
            // labelSecurity
            // 
            this.labelSecurity.AutoSize = true;
            this.labelSecurity.Location = new System.Drawing.Point(8, 11);
            this.labelSecurity.Name = "labelSecurity";
            this.labelSecurity.Size = new System.Drawing.Size(148, 13);
            this.labelSecurity.TabIndex = 3;
            this.labelSecurity.Text = "Standardwert Sicherheitsstufe";
            // 
            // imageDropDown
            // 
            this.imageDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.imageDropDown.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.imageDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.imageDropDown.FormattingEnabled = true;
            this.imageDropDown.Location = new System.Drawing.Point(174, 8);
            this.imageDropDown.Name = "imageDropDown";
            this.imageDropDown.Size = new System.Drawing.Size(233, 21);
            this.imageDropDown.TabIndex = 4;
            // 
            // SecurityLevelUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.imageDropDown);
            this.Controls.Add(this.labelSecurity);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "SecurityLevelUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected System.Windows.Forms.Label labelSecurity;
        protected FenteVik.Helper.ImageDropDown imageDropDown;
    }
}
