/*
 * Lets the user pick one of three button locations with radio buttons and exposes the choice as a
 * MailItemUtils.ButtonLocation. Setting DefaultButtonLocation checks the matching radio button
 * through RefreshData, and reading it maps the checked radio button back to an enum value through
 * GetSelectedLocation.
 */
using FenteVik.Utils;

namespace FenteVik.UserControls
{
    public partial class DownloadButtonLocationUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeDownloadButtonLocation";

        /// <summary>
        /// Backed by the radio buttons rather than a field, so the value always reflects what the
        /// user last clicked.
        /// </summary>
        public MailItemUtils.ButtonLocation DefaultButtonLocation
        {
            get
            {
                return GetSelectedLocation();
            }
            set
            {
                RefreshData(value);
            }
        }

        public DownloadButtonLocationUserControl()
        {
            InitializeComponent();
            // The designer texts are replaced with localized strings, and each radio button gets
            // its own tooltip.
            lblDefaultButtonLocation.Text = SOLRIVIKStrings.SettingsForm_DownloadLocationLabel;
            rbtTop.Text = SOLRIVIKStrings.SettingsForm_DownloadLocationTopRadio;
            tipTop.SetToolTip(rbtTop, SOLRIVIKStrings.SettingsForm_DownloadLocationTopTip);
            rbtMiddle.Text = SOLRIVIKStrings.SettingsForm_DownloadLocationMiddleRadio;
            tipMiddle.SetToolTip(rbtMiddle, SOLRIVIKStrings.SettingsForm_DownloadLocationMiddleTip);
            rbtBottom.Text = SOLRIVIKStrings.SettingsForm_DownloadLocationBottomRadio;
            tipBottom.SetToolTip(rbtBottom, SOLRIVIKStrings.SettingsForm_DownloadLocationBottomTip);
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeDownloadButtonLocation);
        }

        public override bool IsValid()
        {
            // Any state of the radio buttons is accepted, including none checked, because
            // GetSelectedLocation then falls back to Top.
            return true;
        }

        private void RefreshData(MailItemUtils.ButtonLocation buttonLocation)
        {
            // Checking one radio button unchecks its siblings in the same table panel, and a value
            // that matches no case leaves the current selection unchanged.
            switch (buttonLocation)
            {
                case MailItemUtils.ButtonLocation.Top: rbtTop.Checked = true; break;
                case MailItemUtils.ButtonLocation.Middle: rbtMiddle.Checked = true; break;
                case MailItemUtils.ButtonLocation.Bottom: rbtBottom.Checked = true; break;
            }
        }

        private MailItemUtils.ButtonLocation GetSelectedLocation()
        {
            // Top is returned when no radio button is checked; the checks run in order, so a later
            // checked button would win.
            MailItemUtils.ButtonLocation buttonLocation = MailItemUtils.ButtonLocation.Top;

            if (rbtTop.Checked)
            {
                buttonLocation = MailItemUtils.ButtonLocation.Top;
            }

            if (rbtMiddle.Checked)
            {
                buttonLocation = MailItemUtils.ButtonLocation.Middle;
            }

            if (rbtBottom.Checked)
            {
                buttonLocation = MailItemUtils.ButtonLocation.Bottom;
            }

            return buttonLocation;
        }
    }
}
