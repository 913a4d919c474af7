using System.Windows.Forms;

namespace FenteVik.UserControls
{
    /// <summary>
    /// Panel showing the app scroll bar
    /// </summary>
    public class ScrollBarPanel : FlowLayoutPanel
    {
        protected override CreateParams CreateParams
        {
            get
            {
                // Read when the window handle is created, so the style applies from the panel's
                // first display.
                CreateParams cp = base.CreateParams;

                // always show the vertical scroll bar
                // WS_VSCROLL
                cp.Style |= 0x00200000;

                return cp;
            }
        }
    }
}
