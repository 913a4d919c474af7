using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Question with a "do not show again" checkbox: the yes button closes with OK, the no button
    /// with Cancel. The protected constructor also serves the other message dialogs: text, an
    /// optional content control, an optional checkbox and the buttons added by AddButton.
    /// </summary>
    public class SuppressMessageDialog : Form
    {
        private readonly CheckBox chkSuppress;
        private readonly FlowLayoutPanel pnlButtons;

        public bool SuppressChecked
        {
            get { return chkSuppress != null && chkSuppress.Checked; }
        }

        public SuppressMessageDialog(string title, string text, string checkboxText, string yesText, string noText)
            : this(title, text, null, checkboxText)
        {
            AddButton(yesText, DialogResult.OK);
            AddButton(noText, DialogResult.Cancel);
        }

        protected SuppressMessageDialog(string title, string text, Control content, string checkboxText)
        {
            SuspendLayout();
            Text = title;
            Icon = Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 1, Location = new Point(10, 10) };
            layout.Controls.Add(new Label { AutoSize = true, MaximumSize = new Size(420, 0), Text = text, Margin = new Padding(3, 3, 3, 12) });
            if (content != null)
            {
                content.Width = 420;
                layout.Controls.Add(content);
            }
            if (checkboxText != null)
            {
                chkSuppress = new CheckBox { AutoSize = true, Text = checkboxText };
                layout.Controls.Add(chkSuppress);
            }
            pnlButtons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right, Margin = new Padding(0, 8, 0, 0) };
            layout.Controls.Add(pnlButtons);
            Controls.Add(layout);
            ResumeLayout(false);
        }

        /// <summary>
        /// Buttons appear left to right in the order added. DialogResult.None keeps the dialog open.
        /// </summary>
        protected Button AddButton(string text, DialogResult result)
        {
            var button = new Button { Text = text, DialogResult = result, AutoSize = true, MinimumSize = new Size(85, 26) };
            pnlButtons.Controls.Add(button);
            // The panel flows right to left, so the newest button goes to the right end.
            pnlButtons.Controls.SetChildIndex(button, 0);
            if (AcceptButton == null && result != DialogResult.None)
            {
                AcceptButton = button;
            }
            if (result == DialogResult.Cancel || result == DialogResult.No)
            {
                CancelButton = button;
            }
            return button;
        }
    }
}
