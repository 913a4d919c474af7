/*
 * Offers a drop-down of only the enabled security levels, listed in ascending order from 1 to 4.
 * The constructor fills the list and selects the saved level, falling back to the first item when
 * it is absent. SelectedSecurityLevel reads the Level of the selected item, and IsValid returns
 * true unconditionally.
 */
using FenteVik.Helper;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public partial class SecurityLevelUserControl : SettingsBaseUserControl
    {
        public const string PANEL_KEY = "NodeSecurity";

        public int SelectedSecurityLevel
        {
            get
            {
                return ((DropDownItem)this.imageDropDown.SelectedItem).Level;
            }
        }

        public SecurityLevelUserControl(bool level1Enabled, bool level2Enabled, bool level3Enabled, bool level4Enabled, int level)
        {
            this.InitializeComponent();
            this.labelSecurity.Text = SOLRIVIKStrings.SettingsForm_SecurityLabel;
            this.SetPanelKey(PANEL_KEY);
            this.SetPanelLabel(SOLRIVIKStrings.SettingsForm_NodeSecurity);
            this.PopulateDropDownList(level1Enabled, level2Enabled, level3Enabled, level4Enabled);
            // Example: with levels 2 and 4 enabled and saved level 3, there is no match, so index
            // 0 is chosen and SelectedSecurityLevel returns 2. With no level enabled, nothing is
            // selected.
            if (!this.SelectedItem(level) && imageDropDown.Items.Count > 0)
            {
                imageDropDown.SelectedIndex = 0;
            }
        }

        private void PopulateDropDownList(bool level1Enabled, bool level2Enabled, bool level3Enabled, bool level4Enabled)
        {
            // Clearing first leaves the list holding only the levels enabled by this call.
            this.imageDropDown.Items.Clear();
            if (level1Enabled)
            {
                this.imageDropDown.Items.Add(new DropDownItem(SOLRIVIKStrings.Ribbon_SecurityLevel + " 1", 1));
            }
            if (level2Enabled)
            {
                this.imageDropDown.Items.Add(new DropDownItem(SOLRIVIKStrings.Ribbon_SecurityLevel + " 2", 2));
            }
            if (level3Enabled)
            {
                this.imageDropDown.Items.Add(new DropDownItem(SOLRIVIKStrings.Ribbon_SecurityLevel + " 3", 3));
            }
            if (level4Enabled)
            {
                this.imageDropDown.Items.Add(new DropDownItem(SOLRIVIKStrings.Ribbon_SecurityLevel + " 4", 4));
            }
        }

        /// <summary>
        /// Scans items in list order and selects the first whose Level equals level. It returns
        /// false when the list is empty or nothing matches, leaving the selection unchanged.
        /// </summary>
        private bool SelectedItem(int level)
        {
            bool selected = false;
            if (imageDropDown.Items != null && imageDropDown.Items.Count > 0)
            {
                foreach (DropDownItem item in imageDropDown.Items)
                {
                    if (item.Level == level)
                    {
                        imageDropDown.SelectedItem = item;
                        selected = true;
                        break;
                    }
                }
            }
            return selected;
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
