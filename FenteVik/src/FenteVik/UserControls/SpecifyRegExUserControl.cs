using FenteVik.Helper;
using System;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// Specify File names as Regular Expression to suggest as encrypted attachments
    /// </summary>
    public partial class SpecifyRegExUserControl : SettingsBaseUserControl
    {
        #region Properties
        /// <summary>
        /// Get or Set the text of the specify checkbox
        /// </summary>
        protected string SpecifyLabelText
        {
            get { return this.cbSpecifyRegEx.Text; }
            set { this.cbSpecifyRegEx.Text = value; }
        }

        /// <summary>
        /// If regular expression as file name filter is specified or not
        /// </summary>
        public bool RegExSpecified 
        {
            get { return this.cbSpecifyRegEx.Checked; }
            set { this.cbSpecifyRegEx.Checked = value; }
        }

        /// <summary>
        /// Get or Set Regular Expression as file name filter
        /// </summary>
        public string RegEx 
        {
            // An unchecked box yields an empty string even if text remains, e.g. after the setter
            // ran while the box was unchecked.
            get { return cbSpecifyRegEx.Checked ? this.txtRegEx.Text : String.Empty; }
            set { this.txtRegEx.Text = value; }
        }
        #endregion Properties

        #region Methods
        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        public SpecifyRegExUserControl()
        {
            InitializeComponent();

            // Default settings
            this.cbSpecifyRegEx.Checked = false;

            this.txtRegEx.Text = String.Empty;
            // Checked starts out false, so setting it to false raises no CheckedChanged. The
            // enabled state must therefore be set here by hand.
            this.txtRegEx.Enabled = this.cbSpecifyRegEx.Checked;
        }

        /// <summary>
        /// Constructor with panel label text
        /// </summary>
        /// <param name="panelLabel">Panel label text</param>
        public SpecifyRegExUserControl(string panelLabel)
        {
            InitializeComponent();
            SetPanelLabel(panelLabel);

            // Default settings
            this.cbSpecifyRegEx.Checked = false;

            this.txtRegEx.Text = String.Empty;
            this.txtRegEx.Enabled = this.cbSpecifyRegEx.Checked;
        }
        #endregion Constructors

        /// <summary>
        /// Method to check if the control has valid values inside;
        /// </summary>
        /// <returns>If the values are valid or not</returns>
        public override bool IsValid()
        {
            bool isValid = true; // Check if Regex is filled

            if (this.cbSpecifyRegEx.Checked)
            {
                // A checked box with blank or whitespace-only text is invalid. An unchecked box is
                // always valid.
                if (!String.IsNullOrWhiteSpace(this.txtRegEx.Text))
                {  // Check if Regex is valid
                    // The pattern is compiled only to test its syntax and is then discarded. The
                    // 30-second limit applies to matching, not to this construction.
                    try { _ = new System.Text.RegularExpressions.Regex(this.txtRegEx.Text, System.Text.RegularExpressions.RegexOptions.None, new TimeSpan(0, 0, 30)); } 
                    catch (ArgumentException) { isValid = false; }
                }
                else
                {
                    isValid = false;
                }
            }

            return isValid;
        }
        #endregion Methods

        #region Event
        #region UserInput
        private void cbSpecifyRegEx_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking clears the text, so a pattern set before RegExSpecified is set to false
            // is lost.
            this.txtRegEx.Enabled = this.cbSpecifyRegEx.Checked;
            if (!this.txtRegEx.Enabled)
            {
                this.txtRegEx.Text = String.Empty;
            }
        }
        #endregion UserInput
        #endregion Event
    }
}
