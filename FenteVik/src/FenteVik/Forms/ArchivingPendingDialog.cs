using FenteVik.EventHandlers;
using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Shown at shutdown while sent mails still wait for their attachments to be archived. Lists
    /// their subjects, offers Send/Receive so the sent copies arrive, and closes by itself (OK)
    /// once nothing is pending; Cancel stops waiting.
    /// </summary>
    public class ArchivingPendingDialog : SuppressMessageDialog
    {
        private readonly ThisAddIn thisAddIn;
        private readonly ListBox lstSubjects;
        private readonly Timer refreshTimer = new Timer { Interval = 1000 };

        public ArchivingPendingDialog(ThisAddIn thisAddIn, string[] subjects)
            : this(thisAddIn, subjects, new ListBox { Height = 120, SelectionMode = SelectionMode.None })
        {
        }

        private ArchivingPendingDialog(ThisAddIn thisAddIn, string[] subjects, ListBox lstSubjects)
            : base(SOLRIVIKStrings.ArchivingPendingDialog_Title, SOLRIVIKStrings.ArchivingPendingDialog_Message, lstSubjects, null)
        {
            this.thisAddIn = thisAddIn;
            this.lstSubjects = lstSubjects;
            ShowSubjects(subjects);

            AddButton(SOLRIVIKStrings.ArchivingPendingDialog_SendReceive, DialogResult.None).Click += (sender, e) => this.thisAddIn?.SendAndReceive(true);
            AddButton(SOLRIVIKStrings.CANCEL, DialogResult.Cancel);

            refreshTimer.Tick += RefreshTimer_Tick;
            Shown += (sender, e) => refreshTimer.Start();
            FormClosed += (sender, e) => refreshTimer.Dispose();
        }

        private void ShowSubjects(string[] subjects)
        {
            lstSubjects.BeginUpdate();
            lstSubjects.Items.Clear();
            lstSubjects.Items.AddRange(subjects ?? new string[0]);
            lstSubjects.EndUpdate();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            string[] remaining = SolrivikMailArchiverHandlerFactory.GetRemainingEmailsToArchive();
            if (remaining.Length == 0)
            {
                refreshTimer.Stop();
                DialogResult = DialogResult.OK;
            }
            else if (remaining.Length != lstSubjects.Items.Count)
            {
                ShowSubjects(remaining);
            }
        }
    }
}
