using System;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    /// <summary>
    /// Warns that the installed .NET Framework is older than the one the add-in targets.
    /// </summary>
    public class NetVersionWarningDialog : SuppressMessageDialog
    {
        public bool DoNotShowAgain
        {
            get { return SuppressChecked; }
        }

        public NetVersionWarningDialog(Version installedVersion, Version requiredVersion)
            : base(SOLRIVIKStrings.NetVersionWarningDialog_Title,
                  string.Format(SOLRIVIKStrings.NetVersionWarningDialog_Caption, installedVersion, requiredVersion),
                  null, SOLRIVIKStrings.NetVersionWarningDialog_ChkText)
        {
            AddButton(SOLRIVIKStrings.OK, DialogResult.OK);
        }
    }
}
