namespace FenteVik.UserControls
{
    partial class DownloadButtonLocationUserControl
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
            this.components = new System.ComponentModel.Container();
            this.lblDefaultButtonLocation = new System.Windows.Forms.Label();
            this.rbtTop = new System.Windows.Forms.RadioButton();
            this.rbtMiddle = new System.Windows.Forms.RadioButton();
            this.rbtBottom = new System.Windows.Forms.RadioButton();
            this.tipTop = new System.Windows.Forms.ToolTip(this.components);
            this.tipMiddle = new System.Windows.Forms.ToolTip(this.components);
            this.tipBottom = new System.Windows.Forms.ToolTip(this.components);
            this.grpBtnLocation = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.grpBtnLocation.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDefaultButtonLocation
            // 
            this.lblDefaultButtonLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDefaultButtonLocation.Location = new System.Drawing.Point(3, 0);
            this.lblDefaultButtonLocation.Name = "lblDefaultButtonLocation";
            this.lblDefaultButtonLocation.Size = new System.Drawing.Size(346, 50);
            this.lblDefaultButtonLocation.TabIndex = 3;
            this.lblDefaultButtonLocation.Text = "<Default location for the SOLRIVIK Download Button (when it is automatically inserte" +
    "d)>";
            // 
            // rbtTop
            // 
            this.rbtTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rbtTop.Location = new System.Drawing.Point(3, 53);
            this.rbtTop.Name = "rbtTop";
            this.rbtTop.Size = new System.Drawing.Size(346, 24);
            this.rbtTop.TabIndex = 4;
            this.rbtTop.TabStop = true;
            this.rbtTop.Text = "<Top>";
            this.rbtTop.UseVisualStyleBackColor = true;
            // 
            // rbtMiddle
            // 
            this.rbtMiddle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rbtMiddle.Location = new System.Drawing.Point(3, 83);
            this.rbtMiddle.Name = "rbtMiddle";
            this.rbtMiddle.Size = new System.Drawing.Size(346, 24);
            this.rbtMiddle.TabIndex = 5;
            this.rbtMiddle.TabStop = true;
            this.rbtMiddle.Text = "<Middle>";
            this.rbtMiddle.UseVisualStyleBackColor = true;
            // 
            // rbtBottom
            // 
            this.rbtBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.rbtBottom.Location = new System.Drawing.Point(3, 113);
            this.rbtBottom.Name = "rbtBottom";
            this.rbtBottom.Size = new System.Drawing.Size(346, 24);
            this.rbtBottom.TabIndex = 6;
            this.rbtBottom.TabStop = true;
            this.rbtBottom.Text = "<Bottom>";
            this.rbtBottom.UseVisualStyleBackColor = true;
            // 
            // grpBtnLocation
            // 
            this.grpBtnLocation.Controls.Add(this.tableLayoutPanel1);
            this.grpBtnLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpBtnLocation.Location = new System.Drawing.Point(0, 0);
            this.grpBtnLocation.Name = "grpBtnLocation";
            this.grpBtnLocation.Size = new System.Drawing.Size(358, 166);
            this.grpBtnLocation.TabIndex = 7;
            this.grpBtnLocation.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblDefaultButtonLocation, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rbtTop, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.rbtMiddle, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.rbtBottom, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(352, 147);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // DownloadButtonLocationUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.grpBtnLocation);
            this.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(358, 166);
            this.Name = "DownloadButtonLocationUserControl";
            this.Size = new System.Drawing.Size(358, 166);
            this.grpBtnLocation.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.Label lblDefaultButtonLocation;
        private System.Windows.Forms.RadioButton rbtTop;
        private System.Windows.Forms.RadioButton rbtMiddle;
        private System.Windows.Forms.RadioButton rbtBottom;
        private System.Windows.Forms.ToolTip tipTop;
        private System.Windows.Forms.ToolTip tipMiddle;
        private System.Windows.Forms.ToolTip tipBottom;
        private System.Windows.Forms.GroupBox grpBtnLocation;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
