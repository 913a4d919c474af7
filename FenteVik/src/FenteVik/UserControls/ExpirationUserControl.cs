/*
 * Shows the expiration period in days in a number box bounded by the given range or, when clean-up
 * is off, hides the box and shows an infinity label instead.
 */
namespace FenteVik.UserControls
{
    public partial class ExpirationUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeExpiration";

        public int ExpirationDefault
        {
            get
            {
                // When clean-up is off the box is hidden but still read here.
                return (int)this.numericUpDownExpiration.Value;
            }
        }

        public ExpirationUserControl(bool cleanUpEnabled, bool enabled, int minDays, int maxDays, int defaultDays)
        {
            this.InitializeComponent();
            this.SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeExpiration);
            this.labelExpiration.Text = SOLRIVIKStrings.SettingsForm_labelExpiration;

            if (cleanUpEnabled)
            {
                this.numericUpDownExpiration.Maximum = maxDays;
                this.numericUpDownExpiration.Minimum = minDays;
                this.numericUpDownExpiration.Enabled = enabled;
                // Value throws ArgumentOutOfRangeException when defaultDays lies outside
                // minDays..maxDays; the catch ignores it and the box keeps its clamped value, e.g.
                // range 1..30 with defaultDays 0 leaves 1.
                try
                {
                    this.numericUpDownExpiration.Value = defaultDays;
                } catch { }
            } else
            {
                this.numericUpDownExpiration.Visible = false;
                this.lblInfinite.Visible = true;
            }
        }

    }
}
