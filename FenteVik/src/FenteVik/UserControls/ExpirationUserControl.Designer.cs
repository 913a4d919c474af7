namespace FenteVik.UserControls
{
    partial class ExpirationUserControl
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
            this.numericUpDownExpiration = new System.Windows.Forms.NumericUpDown();
            this.labelExpiration = new System.Windows.Forms.Label();
            this.lblInfinite = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExpiration)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDownExpiration
            // 
            this.numericUpDownExpiration.Location = new System.Drawing.Point(292, 8);
            this.numericUpDownExpiration.Name = "numericUpDownExpiration";
            this.numericUpDownExpiration.Size = new System.Drawing.Size(115, 20);
            this.numericUpDownExpiration.TabIndex = 5;
            // 
            // labelExpiration
            // 
            this.labelExpiration.Location = new System.Drawing.Point(8, 10);
            this.labelExpiration.Name = "labelExpiration";
            this.labelExpiration.Size = new System.Drawing.Size(250, 13);
            this.labelExpiration.TabIndex = 6;
            this.labelExpiration.Text = "Expiration Period:";
            // 
            // lblInfinite
            // 
            this.lblInfinite.AutoSize = true;
            this.lblInfinite.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfinite.Location = new System.Drawing.Point(264, 5);
            this.lblInfinite.Name = "lblInfinite";
            this.lblInfinite.Size = new System.Drawing.Size(22, 24);
            this.lblInfinite.TabIndex = 7;
            this.lblInfinite.Text = "∞";
            this.lblInfinite.Visible = false;
            // 
            // ExpirationUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelExpiration);
            this.Controls.Add(this.numericUpDownExpiration);
            this.Controls.Add(this.lblInfinite);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "ExpirationUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExpiration)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.NumericUpDown numericUpDownExpiration;
        private System.Windows.Forms.Label labelExpiration;
        private System.Windows.Forms.Label lblInfinite;
    }
}
