/*
 * Edits an optional custom download directory. A checkbox turns the path text box and the Browse
 * button on or off, and DownloadDirectory gives the trimmed path only while the box is checked,
 * otherwise an empty string. IsValid checks the path syntax, writes the full form of the path back
 * into the text box and offers to create a missing folder, reporting each problem in a message
 * box.
 */
using FenteVik.Utils;
using System;
using System.IO;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class DownloadDirectoryUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeDefaultDownloadDirectory";

        public string DownloadDirectory
        {
            // Returns String.Empty both when the checkbox is clear and when the text is blank, so
            // callers read an empty value as no custom directory.
            get
            {
                return chkSpecified.Checked && !String.IsNullOrWhiteSpace(txtDirectory.Text) ?
                    txtDirectory.Text.Trim() :
                    String.Empty;
            }
            set
            {
                // While the box is unchecked, the assigned value is discarded and the text box is
                // cleared.
                if (!chkSpecified.Checked)
                {
                    txtDirectory.Text = String.Empty;
                    return;
                }

                txtDirectory.Text = value;
            }
        }

        public DownloadDirectoryUserControl(string downloadDirectory)
        {
            InitializeComponent();
            chkSpecified.Text = SOLRIVIKStrings.SettingsForm_checkBoxSpecifyDirectory;
            btnSelectDirectory.Text = SOLRIVIKStrings.SettingsForm_btnSelectDirectory;
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeDefaultDownloadDirectory);
            RefreshData(downloadDirectory);
        }

        public override bool IsValid()
        {
            bool valid = true;

            // An empty result, including an unchecked box, counts as valid and skips every check
            // and dialog.
            if (!String.IsNullOrWhiteSpace(DownloadDirectory))
            {
                try
                {
                    if (!EntryValidationUtils.IsValidPath(DownloadDirectory))
                    {
                        // Thrown so that the shared catch below shows the invalid-path message and
                        // marks the entry invalid.
                        throw new ArgumentException("Invalid Path", DownloadDirectory);
                    }

                    // Writes the normalized path back into the text box. A relative entry is
                    // resolved against the current directory; for example, " C:\dl\..\x " is
                    // trimmed by the getter and stored as C:\x.
                    DownloadDirectory = Path.GetFullPath(DownloadDirectory);

                    if (!Directory.Exists(DownloadDirectory))
                    {
                        if (MessageBox.Show(
                            String.Format(
                            SOLRIVIKStrings.Question_DownloadDirectoryDoesNotExist,
                            DownloadDirectory),
                            SOLRIVIKStrings.SettingsForm_NodeDefaultDownloadDirectory,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            valid = FileUtils.CreateFolder(DownloadDirectory);
                        }
                        else
                        {
                            valid = false;
                        }

                        // Reached after a declined prompt as well as after a failed creation, so
                        // declining also shows this error.
                        if (!valid)
                        {
                            MessageBox.Show(
                                String.Format(
                                SOLRIVIKStrings.Error_DirectoryDoesNotExist,
                                DownloadDirectory),
                                SOLRIVIKStrings.SettingsForm_NodeDefaultDownloadDirectory,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                catch (Exception)
                {
                    // Catches the ArgumentException above and anything else thrown in the block,
                    // such as by GetFullPath.
                    valid = false;
                    MessageBox.Show(
                        String.Format(
                        SOLRIVIKStrings.Error_DirectoryInvalidPathName,
                        DownloadDirectory),
                        SOLRIVIKStrings.SettingsForm_NodeDefaultDownloadDirectory,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return valid;
        }

        private void RefreshData(string downloadDirectory)
        {
            // Setting Checked to true raises CheckedChanged, whose handler also enables the Browse
            // button. The false branch leaves the button disabled, as the designer set it.
            if (!String.IsNullOrWhiteSpace(downloadDirectory))
            {
                chkSpecified.Checked = true;
                txtDirectory.Text = downloadDirectory;
                txtDirectory.Enabled = true;
            }
            else
            {
                chkSpecified.Checked = false;
                txtDirectory.Text = String.Empty;
                txtDirectory.Enabled = false;
            }
        }

        private void chkSpecified_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSpecified.Checked)
            {
                txtDirectory.Enabled = true;
                btnSelectDirectory.Enabled = true;
            }
            else
            {
                // Unchecking clears the text, so checking the box again starts with an empty path
                // rather than the earlier one.
                txtDirectory.Enabled = false;
                btnSelectDirectory.Enabled = false;
                txtDirectory.Text = String.Empty;
            }
        }

        private void btnSelectDirectory_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog browserDialog = new FolderBrowserDialog();

            // The dialog opens at FileUtils.GetDownloadFolder for an empty path, at the full path
            // if it names an existing folder, and otherwise at its own default.
            if (String.IsNullOrWhiteSpace(DownloadDirectory))
            {
                browserDialog.SelectedPath = FileUtils.GetDownloadFolder();
            }
            else
            {
                try
                {
                    if (EntryValidationUtils.IsValidPath(DownloadDirectory))
                    {
                        string fullPath = Path.GetFullPath(DownloadDirectory);

                        if (Directory.Exists(fullPath))
                        {
                            browserDialog.SelectedPath = fullPath;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A malformed path only changes where the dialog opens, so the error is logged
                    // and the dialog is still shown.
                    log.Debug("Path syntax is invalid! " + ex.Message);
                }
            }

            if (browserDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Cancelling leaves the text unchanged; a chosen folder replaces it and is not
                // checked until IsValid runs.
                txtDirectory.Text = browserDialog.SelectedPath;
            }
        }
    }
}
