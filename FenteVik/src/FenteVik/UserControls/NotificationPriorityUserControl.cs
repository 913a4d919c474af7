/*
 * Offers three localized radio buttons for choosing a notification priority of None, Low or High.
 * SetPriority checks the matching button and unchecks the others while their CheckedChanged
 * handlers are detached, then reattaches them. Each handler calls SetPriority with its own
 * priority, so a click resets all three buttons without those changes firing the handlers again.
 */
using FenteVik.Models;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class NotificationPriorityUserControl : UserControl
    {
        public NotificationPriorityUserControl()
        {
            InitializeComponent();
            // Texts and tooltips from SOLRIVIKStrings are applied only when not in design mode;
            // otherwise the texts set by InitializeComponent stay.
            if(!this.DesignMode)
            {
                this.rdBtnNone.Text = SOLRIVIKStrings.SettingsForm_rdBtnNone;
                this.rdBtnNoneToolTip.SetToolTip(this.rdBtnNone, SOLRIVIKStrings.SettingsForm_NoneToolTip);
                this.rdBtnLow.Text = SOLRIVIKStrings.SettingsForm_rdBtnLow;
                this.rdBtnLowToolTip.SetToolTip(this.rdBtnLow, SOLRIVIKStrings.SettingsForm_LowToolTip);
                this.rdBtnHigh.Text = SOLRIVIKStrings.SettingsForm_rdBtnHigh;
                this.rdBtnHighToolTip.SetToolTip(this.rdBtnHigh, SOLRIVIKStrings.SettingsForm_HighToolTip);
            }
        }

        public void SetPriority(SolrivikNotification.Priority priority)
        {
            // Detaching comes first because setting Checked below raises CheckedChanged, whose
            // handlers call SetPriority again and would re-enter this method.
            this.rdBtnNone.CheckedChanged -= new System.EventHandler(this.rdBtnNone_CheckedChanged);
            this.rdBtnLow.CheckedChanged -= new System.EventHandler(this.rdBtnLow_CheckedChanged);
            this.rdBtnHigh.CheckedChanged -= new System.EventHandler(this.rdBtnHigh_CheckedChanged);
            switch (priority)
            {
                case SolrivikNotification.Priority.None:
                    this.rdBtnNone.Checked = true;
                    this.rdBtnLow.Checked = false;
                    this.rdBtnHigh.Checked = false;
                    
                    break;
                case SolrivikNotification.Priority.Low:
                    this.rdBtnNone.Checked = false;
                    this.rdBtnLow.Checked = true;
                    this.rdBtnHigh.Checked = false;
                    break;
                case SolrivikNotification.Priority.High:
                    this.rdBtnNone.Checked = false;
                    this.rdBtnLow.Checked = false;
                    this.rdBtnHigh.Checked = true;
                    break;
                // Any value outside the three cases, such as an out-of-range cast integer, leaves
                // every button unchecked.
                default:
                    this.rdBtnNone.Checked = false;
                    this.rdBtnLow.Checked = false;
                    this.rdBtnHigh.Checked = false;
                    break;
            }
            // Reattached only after all three states are set, so later user clicks reach the
            // handlers again.
            this.rdBtnNone.CheckedChanged += new System.EventHandler(this.rdBtnNone_CheckedChanged);
            this.rdBtnLow.CheckedChanged += new System.EventHandler(this.rdBtnLow_CheckedChanged);
            this.rdBtnHigh.CheckedChanged += new System.EventHandler(this.rdBtnHigh_CheckedChanged);
        }
        
        /// <summary>
        /// CheckedChanged fires on unchecking as well as checking, and this handler does not read
        /// Checked, so it calls SetPriority with None in both cases.
        /// </summary>
        private void rdBtnNone_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetPriority(SolrivikNotification.Priority.None);
        }

        private void rdBtnLow_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetPriority(SolrivikNotification.Priority.Low);
        }

        private void rdBtnHigh_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetPriority(SolrivikNotification.Priority.High);
        }        
    }
}
