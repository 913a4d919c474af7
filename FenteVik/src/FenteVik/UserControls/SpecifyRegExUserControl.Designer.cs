namespace FenteVik.UserControls
{
    partial class SpecifyRegExUserControl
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
            this.cbSpecifyRegEx = new System.Windows.Forms.CheckBox();
            this.txtRegEx = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cbSpecifyRegEx
            // 
            this.cbSpecifyRegEx.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbSpecifyRegEx.Location = new System.Drawing.Point(0, 0);
            this.cbSpecifyRegEx.Name = "cbSpecifyRegEx";
            this.cbSpecifyRegEx.Size = new System.Drawing.Size(350, 33);
            this.cbSpecifyRegEx.TabIndex = 2;
            this.cbSpecifyRegEx.Text = "<>";
            this.cbSpecifyRegEx.UseVisualStyleBackColor = true;
            this.cbSpecifyRegEx.CheckedChanged += new System.EventHandler(this.cbSpecifyRegEx_CheckedChanged);
            // 
            // txtRegEx
            // 
            this.txtRegEx.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtRegEx.Location = new System.Drawing.Point(0, 33);
            this.txtRegEx.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.txtRegEx.Name = "txtRegEx";
            this.txtRegEx.Size = new System.Drawing.Size(350, 20);
            this.txtRegEx.TabIndex = 3;
            // 
            // SpecifyRegExUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtRegEx);
            this.Controls.Add(this.cbSpecifyRegEx);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(350, 55);
            this.Name = "SpecifyRegExUserControl";
            this.Size = new System.Drawing.Size(350, 55);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox cbSpecifyRegEx;
        private System.Windows.Forms.TextBox txtRegEx;
    }
}
