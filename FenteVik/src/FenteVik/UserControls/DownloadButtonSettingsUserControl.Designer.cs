namespace FenteVik.UserControls
{
    partial class DownloadButtonSettingsUserControl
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
            this.tblLayout = new System.Windows.Forms.TableLayoutPanel();
            this.ctrlLanguage = new FenteVik.UserControls.DownloadButtonLanguageUserControl();
            this.ctrlLocation = new FenteVik.UserControls.DownloadButtonLocationUserControl();
            this.tblLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblLayout
            // 
            this.tblLayout.ColumnCount = 1;
            this.tblLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblLayout.Controls.Add(this.ctrlLanguage, 0, 0);
            this.tblLayout.Controls.Add(this.ctrlLocation, 0, 1);
            this.tblLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblLayout.Location = new System.Drawing.Point(5, 5);
            this.tblLayout.Name = "tblLayout";
            this.tblLayout.RowCount = 2;
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblLayout.Size = new System.Drawing.Size(405, 270);
            this.tblLayout.TabIndex = 3;
            // 
            // ctrlLanguage
            // 
            this.ctrlLanguage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlLanguage.Location = new System.Drawing.Point(3, 3);
            this.ctrlLanguage.MinimumSize = new System.Drawing.Size(360, 60);
            this.ctrlLanguage.Name = "ctrlLanguage";
            this.ctrlLanguage.Padding = new System.Windows.Forms.Padding(10);
            this.ctrlLanguage.Size = new System.Drawing.Size(399, 74);
            this.ctrlLanguage.TabIndex = 0;
            // 
            // ctrlLocation
            // 
            this.ctrlLocation.DefaultButtonLocation = FenteVik.Utils.MailItemUtils.ButtonLocation.Top;
            this.ctrlLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlLocation.Location = new System.Drawing.Point(3, 90);
            this.ctrlLocation.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.ctrlLocation.MinimumSize = new System.Drawing.Size(358, 166);
            this.ctrlLocation.Name = "ctrlLocation";
            this.ctrlLocation.Padding = new System.Windows.Forms.Padding(10);
            this.ctrlLocation.Size = new System.Drawing.Size(399, 177);
            this.ctrlLocation.TabIndex = 1;
            // 
            // DownloadButtonSettingsUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tblLayout);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(415, 280);
            this.Name = "DownloadButtonSettingsUserControl";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(415, 280);
            this.tblLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tblLayout;
        private DownloadButtonLanguageUserControl ctrlLanguage;
        private DownloadButtonLocationUserControl ctrlLocation;
    }
}
