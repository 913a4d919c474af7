using FenteVik.Models;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Small modal "please wait" window: the caption above a running progress bar. Subclasses start
    /// their request on Shown, store its outcome in solrivikClientResult and close themselves.
    /// </summary>
    public class RunningTaskFormBase : Form
    {
        protected SolrivikClientResult solrivikClientResult;

        public SolrivikClientResult SolrivikClientResult
        {
            get { return solrivikClientResult; }
        }

        public RunningTaskFormBase(string title, string caption)
        {
            SuspendLayout();
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 90);
            Padding = new Padding(12);
            var progressBar = new ProgressBar
            {
                Dock = DockStyle.Top,
                Height = 20,
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 30
            };
            var label = new Label
            {
                Dock = DockStyle.Top,
                Height = 40,
                Text = caption,
                TextAlign = ContentAlignment.MiddleLeft
            };
            // Docked controls stack in reverse order of adding: the label comes first.
            Controls.Add(progressBar);
            Controls.Add(label);
            ResumeLayout(false);
        }
    }
}
