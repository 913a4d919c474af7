/*
 * Draws a two-pixel horizontal rule: a dark gray line on the top pixel row with a white line under
 * it, across the control's full width, for use as a visual separator.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FenteVik.Helper
{
    public class LineSeparator : UserControl
    {
        #region [ Components Elemete  ]
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        public LineSeparator()
        {
            InitializeComponent();
            // The handler reads Width on each paint, so the two lines always reach the current
            // right edge after a resize.
            this.Paint += new PaintEventHandler((sender, e) =>
            {
                Graphics g = e.Graphics;
                g.DrawLine(Pens.DarkGray, new Point(0, 0), new Point(this.Width, 0));
                g.DrawLine(Pens.White, new Point(0, 1), new Point(this.Width, 1));
            });
            // Minimum and maximum height are both 2, which pins the height to exactly the two
            // painted rows while width can range up to 2000.
            this.MaximumSize = new Size(2000, 2);
            this.MinimumSize = new Size(0, 2);
            this.Width = 350;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>		
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
