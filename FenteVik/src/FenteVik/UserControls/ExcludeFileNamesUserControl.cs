/*
 * A settings panel built on the regular-expression control that sets up the file-name exclusion
 * option. The constructor registers the panel key and label text with the base class, and Dispose
 * releases the designer container before the base disposal runs.
 */
using FenteVik.Utils;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.UserControls
{
    public class ExcludeFileNamesUserControl : SpecifyRegExUserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The base class receives the panel label; the key is set here. The checkbox text is
        /// then set from localized strings.
        /// </summary>
        public ExcludeFileNamesUserControl() :
            base(SOLRIVIKStrings.SettingsForm_cboExcludedFileNamesRegEx)
        {
            SetPanelKey("NodeExcludeFileNames");
            SpecifyLabelText = SOLRIVIKStrings.SettingsForm_cboExcludedFileNamesRegEx;
            
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container may be null, so it is disposed only when present and only on
            // the explicit dispose path, not during finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExcludeFileNamesUserControl
            // 
            
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ExcludeFileNamesUserControl";
            SpecifyLabelText = "<Exclude from SOLRIVIK if file name matches specified RegEx>";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
