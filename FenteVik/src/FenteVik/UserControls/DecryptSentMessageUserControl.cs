/*
 * Settings panel with one checkbox for decrypting sent messages; the constructor seeds it from the
 * stored value, and the DecryptSentMessage property reads the live checked state back.
 */
#region Using Directives

using FenteVik.Helper;

#endregion Using Directives

namespace FenteVik.UserControls
{
    /// <summary>
    /// Decrypt sent message control
    /// </summary>
    public partial class DecryptSentMessageUserControl : SettingsBaseUserControl
    {
        #region Panel
        public const string PANEL_KEY = "NodeDecryptSentMessage";
        #endregion Panel

        #region Properties

        #region public
        /// <summary>
        /// Checkbox for decrypt send message
        /// </summary>
        public bool DecryptSentMessage
        {
            get { return this.cbDecryptSentMsg.Checked; }
        }
        #endregion public

        #endregion Properties

        #region Methods

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="decryptSentMessage">settings</param>
        public DecryptSentMessageUserControl(bool decryptSentMessage)
        {
            InitializeComponent();
            // Replaces the designer's placeholder caption, which shows only until this localized
            // text is applied.
            this.cbDecryptSentMsg.Text = SOLRIVIKStrings.SettingsForm_CheckBoxDecryptSentMessage;
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeDecryptSentMessage);

            // The designer leaves the box unchecked, so the passed value alone decides its
            // starting state.
            this.cbDecryptSentMsg.Checked = decryptSentMessage;
        }
        #endregion Constructors
        #endregion Methods
    }
}
