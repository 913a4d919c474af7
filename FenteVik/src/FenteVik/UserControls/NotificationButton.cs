/*
 * Draws a round button as a filled ellipse in Color with a tick or cross bitmap on top, chosen by
 * Cancel. Setting Cancel or Color stores the value and calls Invalidate, so the Paint handler
 * redraws with the new state. Load turns on buffered user painting that is redone on resize.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FenteVik.Properties;
using System.ComponentModel;
using System;

namespace FenteVik.UserControls
{
    public partial class NotificationButton : UserControl
    {
        public Bitmap Bitmap { get; set; }
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        public bool Cancel
        {
            get { return cancel; }
            // True selects the cross image and false the tick; Bitmap is replaced before
            // Invalidate, so the next paint draws the new image.
            set
            {
                cancel = value;
                if(cancel)
                {
                    Bitmap = Resources.Cross;
                }
                else
                {
                    Bitmap = Resources.Tick;
                }
                this.Invalidate();

            }
        }
        private Color color = Color.Black;
        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Do not use this constructor, except you know what you are doing. It is only needed to design in designer mode.
        /// </summary>
        public NotificationButton()
        {
            InitializeComponent();
            Bitmap = Resources.Cross;
            Color = Color.Black;
        }
        public NotificationButton(bool cancel, Color color)
        {
            InitializeComponent();
            // Set through the property rather than the field, so the matching bitmap is loaded.
            this.Cancel = cancel;
            this.Color = color;
        }

        private void NotificationButton_Paint(object sender, PaintEventArgs e)
        {
            Graphics graph = e.Graphics;
            graph.SmoothingMode = SmoothingMode.AntiAlias;
            graph.InterpolationMode = InterpolationMode.Bicubic;
            // Clearing to white first makes the corners outside the ellipse white; the -1 on width
            // and height keeps the ellipse's edge inside the control's pixel bounds.
            graph.Clear(Color.White);
            graph.FillEllipse(new SolidBrush(this.Color), new RectangleF(0, 0, this.Size.Width - 1, this.Size.Height - 1));
            // Drawn after the ellipse so the image lies on top of it, shifted one pixel to the
            // right.
            graph.DrawImage(Bitmap, new Rectangle(1,0,this.Size.Width - 1, this.Size.Height - 1));
        }

        private void NotificationButton_Load(object sender, EventArgs e)
        {
            // These styles take effect for later paints and make the whole control redraw whenever
            // it is resized.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
        }
    }
}
