/*
 * Shows a small always-on-top dialog with the number of mails still sending, a loading animation
 * and an Abort button. The caller drives it: it calls UpdateNumberOfSendingMails to refresh the
 * count and pump messages, and polls IsAborted, which is set by either an Abort click or a user
 * close. A user close is turned into an abort, while the class's own Close lets the window shut.
 */
using FenteVik.Logging;
using FenteVik.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    public class MailSendingDialog : System.Windows.Forms.Form
    {
        private readonly NLog.Logger logger;

        /// <summary>
        /// Goes only from false to true. The dialog stops nothing itself; the caller must poll
        /// this.
        /// </summary>
        public bool IsAborted { get { return aborted; } }
        private bool aborted = false;
        // Set only by Close(), so a close from code goes through.
        private bool closedByParent = false;

        private IContainer components = null;
        private Label lblMessage;
        private PictureBox pictureBoxLoading;
        private Button btnCancel;
        private TableLayoutPanel tblMain;

        public MailSendingDialog()
        {
            InitializeComponent();

            Icon = global::System.Drawing.Icon.FromHandle(Resources.Form_Icon_16.GetHicon());
            Text = SOLRIVIKStrings.BackgroundMailSending_Title;
            logger = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            btnCancel.Text = StandardButtonsText.Abort;

            // Calling with zero replaces the designer's placeholder text with the localized
            // caption straight away.
            UpdateNumberOfSendingMails(0);
        }

        public void UpdateNumberOfSendingMails(int num)
        {
            lblMessage.Text = string.Format(SOLRIVIKStrings.BackgroundMailSending_Caption, num.ToString());
            // A count of zero is shown but not logged, so the constructor's first call writes no
            // log entry.
            if (num > 0)
            {
                logger.Debug(string.Format(SOLRIVIKStrings.BackgroundMailSending_Caption, num.ToString()));
            }
            // DoEvents lets the label repaint and handles Abort clicks even while the caller keeps
            // the UI thread busy.
            Application.DoEvents();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            aborted = true;
            // The abort can't be undone, so the button is disabled to show the request was taken.
            btnCancel.Enabled = false;
        }

        private void MailSendingDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close by the user becomes an abort request and the window stays open. Closes from
            // code or at shutdown go through.
            if (e.CloseReason == CloseReason.UserClosing && !closedByParent)
            {
                aborted = true;
                btnCancel.Enabled = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// This hides Form.Close rather than overriding it, so the flag is set only when the call
        /// goes through this type.
        /// </summary>
        public new void Close()
        {
            closedByParent = true;
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout is a one-column table: the message fills the stretching top row, the
        /// animation gets a 60-pixel row, and the right-docked button gets a 30-pixel row. The
        /// constructor replaces the designer texts.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.pictureBoxLoading = new PictureBox();
            this.btnCancel = new Button();
            this.tblMain = new TableLayoutPanel();
            ((ISupportInitialize)(this.pictureBoxLoading)).BeginInit();
            this.tblMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Dock = DockStyle.Fill;
            this.lblMessage.Location = new Point(3, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(358, 51);
            this.lblMessage.TabIndex = 6;
            this.lblMessage.Text = "Mails still sending ...";
            // 
            // pictureBoxLoading
            // 
            this.pictureBoxLoading.Dock = DockStyle.Fill;
            this.pictureBoxLoading.Image = Resources.ajax_loader;
            this.pictureBoxLoading.Location = new Point(3, 54);
            this.pictureBoxLoading.Name = "pictureBoxLoading";
            this.pictureBoxLoading.Size = new Size(358, 54);
            this.pictureBoxLoading.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBoxLoading.TabIndex = 5;
            this.pictureBoxLoading.TabStop = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = DockStyle.Right;
            this.btnCancel.Location = new Point(267, 114);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(94, 24);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // tblMain
            // 
            this.tblMain.ColumnCount = 1;
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tblMain.Controls.Add(this.lblMessage, 0, 0);
            this.tblMain.Controls.Add(this.btnCancel, 0, 2);
            this.tblMain.Controls.Add(this.pictureBoxLoading, 0, 1);
            this.tblMain.Dock = DockStyle.Fill;
            this.tblMain.Location = new Point(10, 10);
            this.tblMain.Name = "tblMain";
            this.tblMain.RowCount = 3;
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.tblMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tblMain.Size = new Size(364, 141);
            this.tblMain.TabIndex = 8;
            // 
            // MailSendingDialog
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(384, 161);
            this.Controls.Add(this.tblMain);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimumSize = new Size(400, 200);
            this.Name = "MailSendingDialog";
            this.Padding = new Padding(10);
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MailSendingDialog";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.MailSendingDialog_FormClosing);
            ((ISupportInitialize)(this.pictureBoxLoading)).EndInit();
            this.tblMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
