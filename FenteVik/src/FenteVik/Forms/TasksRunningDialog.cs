/*
 * Builds a fixed-size, always-on-top window holding a caption and a progress bar, then moves the
 * bar as callers report how many tasks remain. UpdateNumberOfRunningTasks accepts calls from any
 * thread by re-posting them to the UI thread. It raises the bar's maximum to the largest count
 * seen so far and shows maximum minus remaining, so the bar fills as tasks finish.
 */
using FenteVik.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Modeless "tasks still running" window shown at shutdown; the bar fills as the number of
    /// running tasks falls.
    /// </summary>
    public class TasksRunningDialog : Form
    {
        private readonly ProgressBar progressBar;

        public TasksRunningDialog()
        {
            SuspendLayout();
            Text = SOLRIVIKStrings.BackgroundTasksRunning_Title;
            Icon = Icon.FromHandle(Properties.Resources.Form_Icon_16.GetHicon());
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(380, 100);
            Padding = new Padding(12);
            progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 20, Maximum = 1 };
            Controls.Add(progressBar);
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 44, Text = SOLRIVIKStrings.BackgroundTasksRunning_Caption });
            ResumeLayout(false);
        }

        /// <summary>
        /// Matches RunningTasksChangeEventHandler; may be called from any thread.
        /// </summary>
        public void UpdateNumberOfRunningTasks(int number)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Posts the same call to the UI thread without blocking the caller; the IsDisposed
                // check runs again there before the bar is touched.
                BeginInvoke(new RunningTasksChangeEventHandler(UpdateNumberOfRunningTasks), number);
                return;
            }
            if (number > progressBar.Maximum)
            {
                progressBar.Maximum = number;
            }
            // Example: a first call with 3 sets Maximum to 3 and Value to 0; a later call with 1
            // gives Value 2; a call with 0 or a negative count fills the bar.
            progressBar.Value = progressBar.Maximum - Math.Max(number, 0);
            progressBar.Update();
        }
    }
}
