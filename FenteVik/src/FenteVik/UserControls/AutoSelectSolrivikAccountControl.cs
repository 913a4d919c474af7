/*
 * Settings panel with a single checkbox for automatic account selection, seeded from the
 * constructor argument and read back live through the AutoSelectSolrivikAccount property. The
 * constructor builds the designer layout, replaces the placeholder caption with localized text,
 * and registers the panel key and label with the base settings control.
 */
#region Using Directives

using FenteVik.Helper;

#endregion Using Directives

namespace FenteVik.UserControls
{
    /// <summary>
    /// Auto select account control
    /// </summary>
    public partial class AutoSelectSolrivikAccountControl : SettingsBaseUserControl
    {
        #region Panel
        public const string PANEL_KEY = "NodeAutoSelectSolrivikAccount";
        #endregion Panel

        #region Properties

        #region public
        /// <summary>
        /// Checkbox for auto selecting the account
        /// </summary>
        public bool AutoSelectSolrivikAccount
        {
            get { return this.chkAutoSelectSolrivikAccount.Checked; }
        }
        #endregion public

        #endregion Properties

        #region Methods

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="autoSelectSolrivikAccount">settings</param>
        public AutoSelectSolrivikAccountControl(bool autoSelectSolrivikAccount)
        {
            InitializeComponent();
            this.chkAutoSelectSolrivikAccount.Text = SOLRIVIKStrings.SettingsForm_checkBoxAutoSelectSolrivikAccount;
            SetPanelKey(PANEL_KEY);
            SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeAutoSelectSolrivikAccount);

            // The designer checks the box by default, so this line overrides it with the stored
            // setting; passing false leaves it unchecked.
            this.chkAutoSelectSolrivikAccount.Checked = autoSelectSolrivikAccount;
        }

        #endregion Constructors

        #endregion Methods
    }
}
