using FenteVik.Logging;
using NLog;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// Base of the settings panels. The key names the panel's node in the settings tree, the label
    /// is the node's text.
    /// </summary>
    public class SettingsBaseUserControl : UserControl
    {
        protected static readonly Logger log = NLogFactory.GetLogger(typeof(SettingsBaseUserControl));

        private string panelKey = string.Empty;
        private string panelLabel = string.Empty;

        protected void SetPanelKey(string key)
        {
            panelKey = key;
        }

        protected void SetPanelLabel(string label)
        {
            panelLabel = label;
        }

        public string GetPanelKey()
        {
            return panelKey;
        }

        public string GetPanelLabel()
        {
            return panelLabel;
        }

        public virtual bool IsValid()
        {
            return true;
        }
    }
}
