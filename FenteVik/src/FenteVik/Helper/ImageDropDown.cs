/*
 * Provides a combo box that draws each entry as an icon followed by its text, together with the
 * DropDownItem entries it draws. Each DropDownItem picks one of four security-level icons from a
 * single character in its text and shrinks it slightly. The combo box does no loading of its own:
 * callers add DropDownItem objects to Items, and the drawing code casts each entry back to that
 * type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using FenteVik.Properties;

namespace FenteVik.Helper
{
    public class ImageDropDown : ComboBox
    {
        public ImageDropDown()
        {
            // OwnerDrawFixed makes Windows Forms call OnDrawItem for every entry, and all entries
            // share one height. DropDownList stops the user typing free text.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // Index is -1 when no entry is being drawn, for example in the closed box with nothing
            // selected. In that case only the base handler runs.
            if (e.Index > -1)
            {
                 
                e.DrawBackground();
                e.DrawFocusRectangle();

                // Every entry in Items must be a DropDownItem; any other object makes this cast
                // throw.
                DropDownItem itm = (DropDownItem)this.Items[e.Index];

                Size imgSize = new Size(16,16);

                // Icons are 16x16 unless the row is taller than 18 pixels. Then they fill the row
                // minus 2 pixels, so a 24-pixel row gives 22x22 icons.
                if (e.Bounds.Height > 18)
                {
                    imgSize = new Size(e.Bounds.Height-2, e.Bounds.Height-2);
                }

                if (itm.Image != null)
                {
                    e.Graphics.DrawImage(itm.Image, e.Bounds.Left + 1
                        , e.Bounds.Top + 1
                        , imgSize.Width
                        , imgSize.Height);
                }

                // The text is always offset by the icon width, even when Image is null. Texts
                // therefore line up whether or not an icon is shown.
                e.Graphics.DrawString(itm.Value, e.Font
                    , new SolidBrush(e.ForeColor)
                    , e.Bounds.Left + imgSize.Width + 2
                    , e.Bounds.Top + 2
                    );
            }

            // Called last so that any DrawItem handlers attached to the control still run after
            // the custom drawing.
            base.OnDrawItem(e);
        }
    }

    public class DropDownItem
    {
        private string _value;
        private Image _img;

        public int Level { get; set; }

        public string Value {
            get { return this._value; }
            set { this._value = value; }
        }

        public Image Image {
            get { return this._img; }
            set { this._img = value; }
        }
       

        public DropDownItem() : this("",0)
        {
        }

        public DropDownItem(string val, int level)
        {
            this._value = val;
            
            this.Level = level;

            // Reads the single character just after the Ribbon_SecurityLevel text and one more
            // character. For a prefix of length 5, this is the character at index 6. The length
            // check makes sure that index exists; shorter or null values give an empty string. The
            // prefix itself is not compared.
            string secLevelString = val != null && val.Length > SOLRIVIKStrings.Ribbon_SecurityLevel.Length + 1
                ? val.Substring(SOLRIVIKStrings.Ribbon_SecurityLevel.Length +1,1)
                : string.Empty;
            System.Drawing.Bitmap icon = null;
            // Only "1" to "4" map to an icon. Any other character leaves icon null, and the item
            // then has a null Image.
            switch (secLevelString)
            {
                case "1":
                    icon = FenteVik.Properties.Resources.Outlook_Icons_LEVEL116;
                  break;
                case "2":
                    icon = FenteVik.Properties.Resources.Outlook_Icons_LEVEL216;
                    break;
                case "3":
                    icon = FenteVik.Properties.Resources.Outlook_Icons_LEVEL316;
                  break;
                case "4":
                    icon = FenteVik.Properties.Resources.Outlook_Icons_LEVEL416;
                    break;
           
            }

            if (icon != null)
            {
            // The new bitmap has the icon's size and pixel format, but the icon is drawn 2 pixels
            // smaller. A 16x16 icon is drawn at 14x14 in the top-left corner, leaving a 2-pixel
            // margin on the right and bottom.
            var shrunkIcon = new System.Drawing.Bitmap(icon.Width, icon.Height,icon.PixelFormat);
            Graphics g = Graphics.FromImage(shrunkIcon);
            g.DrawImage(icon,0,0,icon.Width-2,icon.Height-2);
            icon = shrunkIcon;
            }
            this._img = icon;
            
            
            
        }



        /// <summary>
        /// The combo box falls back to this text, for example for accessibility and when sorting.
        /// </summary>
        public override string ToString()
        {
            return this._value;
        }
    }
}
