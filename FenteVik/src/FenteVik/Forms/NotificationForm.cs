/*
 * A borderless, always-on-top notification window that docks to the bottom-right corner of the
 * screen's working area, lists the notification controller's notifications in a scrolling panel
 * and paints its own rounded frame, header, count bubble and buttons. Controller events may be
 * raised off the UI thread; each handler marshals to the UI thread, rebuilds the panel through
 * RefreshNotifications and then shows, expands or hides the form. RefreshNotifications reuses
 * existing panel controls by notification Id, creates missing ones through
 * CreateControlForNotification, and hands the list to RefreshPanel. The minimized flag, the button
 * rectangles and currentScaleFactor are shared by SetAccordingPosition, the paint handler and the
 * mouse handler.
 */
using FenteVik.Controllers;
using FenteVik.Helper;
using FenteVik.Logging;
using FenteVik.Models;
using FenteVik.UserControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace FenteVik.Forms
{
    public partial class NotificationForm : Form
    {
        #region Private field

        /// <summary>
        /// One static logger for the class; it records notifications hidden by the priority filter.
        /// </summary>
        private static readonly NLog.Logger log = NLogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Corner radius and edge gap in pixels at 96 DPI; SetAccordingPosition rescales both with
        /// currentScaleFactor before they are used.
        /// </summary>
        private int radius = 15;
        private int offsetToEdge = 2;
        private NotificationsController notificationsController;

        /// <summary>
        /// Glyph painted on the minimize button: "_" while expanded, "+" while minimized, set by
        /// Minimize and Maximize.
        /// </summary>
        private string minimizeString = "_";

        /// <summary>
        /// Theme colour for the border, header and count bubble, read once from the application
        /// settings when the form is created.
        /// </summary>
        private Color mainColor = ColorTranslator.FromHtml(ApplicationSettings.Default.CsscolorThemeColorHex);
        private ScrollBarPanel panel;

        /// <summary>
        /// Hit areas tested in the MouseDown handler and also used as the paint positions of the
        /// "X" and "_" glyphs, so clicking where the glyph is drawn always triggers its action.
        /// </summary>
        private RectangleF closeRect;
        private RectangleF minimizeRect;

        private bool minimized = false;

        /// <summary>
        /// Header-only size used for placement while minimized; the form itself keeps its full
        /// size.
        /// </summary>
        private Size minimizedSize;

        private Bitmap envelope;
        private RectangleF envelopeRect;

        /// <summary>
        /// DPI ratio against the designer's 96 DPI; it must be set before any GetScaleX or
        /// GetScaleY call.
        /// </summary>
        private SizeF currentScaleFactor;
        #endregion Private field

        #region Properties

        /// <summary>
        /// Exposes the theme colour as an HTML colour string; a set value is used from the next
        /// repaint onward, as the setter does not invalidate.
        /// </summary>
        public string MainColour
        {
            get
            {
                return ColorTranslator.ToHtml(mainColor);
            }
            set
            {
                mainColor = ColorTranslator.FromHtml(value);
            }
        }

        #endregion Properties

        #region Constructor

        public NotificationForm(NotificationsController notificationsController)
        {
            this.InitializeComponent();

            this.notificationsController = notificationsController;
            // These four subscriptions are removed again in the FormClosed handler.
            this.notificationsController.NotificationAdded += NotificationsController_NotificationAdded;
            this.notificationsController.NotificationRemoved += NotificationsController_NotificationRemoved;
            this.notificationsController.NotificationsCleared += NotificationsController_NotificationsCleared;
            this.notificationsController.ShowNotification += NotificationsController_ShowNotification;

            // Computed before minimizedSize, the panel layout and SetAccordingPosition because all
            // of them scale through GetScaleX and GetScaleY.
            currentScaleFactor = GetScaleFactor();

            // 70 is the scaled header height painted in the Paint handler, so a minimized form
            // keeps only its header on screen.
            this.minimizedSize = new Size(this.Size.Width, (int)GetScaleY(70));

            this.envelope = Properties.Resources.Notification_Envelop;

            this.panel = new ScrollBarPanel();
            // The panel sits just below the 70-pixel header with a 3-pixel inset on each side and
            // 10 pixels left below it; at 96 DPI on a 350x190 form it is placed at (3,71) and
            // sized 344x109.
            this.panel.Location = new Point((int)GetScaleX(3), (int)GetScaleY(71));
            this.panel.Size = new Size(this.Width - (int)GetScaleX(6), this.Height - (int)GetScaleY(81));
            this.panel.BackColor = Color.White;
            this.panel.AutoScroll = true;
            this.panel.FlowDirection = FlowDirection.TopDown;
            this.panel.WrapContents = false;
            this.Controls.Add(this.panel);

            // Places the form and computes the button rectangles before it is first shown.
            this.SetAccordingPosition();
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Docks the form to the bottom-right of the working area of the screen it is on, and
        /// recomputes the button and envelope rectangles from the current width.
        /// </summary>
        public void SetAccordingPosition()
        {
            // At 144 DPI the factor is 1.5, giving a gap of 3 and a radius of 22 after truncation.
            this.offsetToEdge = (int)(2 * currentScaleFactor.Width);
            this.radius = (int)(15 * currentScaleFactor.Width);

            Size tempSize;
            if (this.minimized)
            {
                tempSize = this.minimizedSize;
            }
            else
            {
                tempSize = this.Size;
            }

            // The working area leaves out the taskbar, so the form stays above it.
            Rectangle tempWorkingArea = Screen.GetWorkingArea(this);
            Rectangle tempFormPosition = new Rectangle(
                tempWorkingArea.X + tempWorkingArea.Width - tempSize.Width - this.offsetToEdge,
                tempWorkingArea.Y + tempWorkingArea.Height - tempSize.Height - this.offsetToEdge,
                tempSize.Width,
                tempSize.Height);
            // On a 1920x1040 working area at the origin with a 350x190 form and gap 2, this gives
            // (1568, 848); minimized, the 70-pixel height gives Y = 968, so the rest of the form
            // lies below the working area and only the header stays visible.
            this.Location = new Point(tempFormPosition.X, tempFormPosition.Y);

            // At scale 1 on a 350-wide form: close at (330,5), minimize at (316,5), both 13x13,
            // and the 25x20 envelope at (276,25).
            this.closeRect = new RectangleF(this.Size.Width - GetScaleX(20), GetScaleY(5), GetScaleX(13), GetScaleY(13));
            this.minimizeRect = new RectangleF(closeRect.X - GetScaleX(14), closeRect.Y, GetScaleX(13), GetScaleY(13));
            this.envelopeRect = new RectangleF(minimizeRect.X - GetScaleX(40), closeRect.Y + GetScaleY(20), GetScaleX(25), GetScaleY(20));

        }

        /// <summary>
        /// Finds the panel control already showing a notification with the same Id; returns null
        /// for a null notification or when none matches.
        /// </summary>
        public NotificationBaseUserControl GetControlForNotification(SolrivikNotification notification)
        {
            NotificationBaseUserControl control = null;

            if (notification != null)
            {
                foreach (var cntrl in this.panel.Controls)
                {
                    // The explicit cast relies on RefreshPanel filling the panel only with
                    // NotificationBaseUserControl instances.
                    NotificationBaseUserControl uc = (NotificationBaseUserControl)cntrl;
                    if (uc != null && uc.Notification != null)
                    {
                        if (uc.Notification.Id.Equals(notification.Id))
                        {
                            control = uc;
                            break;
                        }
                    }
                }
            }

            return control;
        }

        /// <summary>
        /// Refreshes the notifications.
        /// </summary>
        public void RefreshNotifications()
        {
            // Pulls the full list from the controller; when it is null or empty the panel is
            // emptied instead of rebuilt.
            List<SolrivikNotification> currentNotificationsList = notificationsController.GetNotifications();
            if (currentNotificationsList != null && currentNotificationsList.Count > 0)
            {
                RefreshNotifications(currentNotificationsList);
            }
            else
            {
                if (this.panel.Controls.Count > 0)
                {
                    this.panel.Controls.Clear();
                }
            }
            // Repaints the form so the count bubble matches the new list.
            this.Invalidate();
        }

        /// <summary>
        /// Rebuilds the panel in list order, keeping existing controls so their state survives a
        /// refresh.
        /// </summary>
        public void RefreshNotifications(List<SolrivikNotification> currentNotificationsList)
        {
            // Each control is given the whole client area of the panel, so one notification fills
            // the view and the others are reached by scrolling.
            int width = panel.ClientSize.Width;
            int height = panel.ClientSize.Height;
            int visibleCount = 0;
            List<Control> tempControls = new List<Control>();
            foreach (SolrivikNotification currentNotification in currentNotificationsList)
            {
                NotificationBaseUserControl control = GetControlForNotification(currentNotification);
                if (control == null)
                {
                    // Notification types without a matching control yield null here and are left
                    // out of the panel.
                    control = CreateControlForNotification(this.notificationsController, currentNotification);
                }

                if (control != null)
                {
                    tempControls.Add(control);
                    control.Width = width;
                    control.Height = height;
                    // Notifications whose priority is below Low stay in the panel but hidden, and
                    // are only logged; they are not counted toward scrolling.
                    if (currentNotification.priority < SolrivikNotification.Priority.Low)
                    {
                        control.Visible = false;
                        log.Info("Filtered Notification " + currentNotification.Type + " Received: " + currentNotification.Heading);
                        if (currentNotification is SolrivikErrorNotification)
                        {
                            log.Info("Filtered Notification Error Message: " + ((SolrivikErrorNotification)currentNotification).Text);
                        }
                    }
                    else
                    {
                        control.Visible = true;
                        visibleCount++;
                    }
                }
            }
            // visibleCount decides in RefreshPanel whether the panel scrolls.
            RefreshPanel(visibleCount, tempControls);
        }

        /// <summary>
        /// Returns the ratio of the current auto-scale dimensions to 96; at 120 DPI the width
        /// factor is 1.25, and at 96 DPI or lower it stays 1.
        /// </summary>
        private SizeF GetScaleFactor()
        {
            SizeF scaleFactor = new SizeF(1, 1);
            SizeF defaultScale = new SizeF(96, 96);
            if (this.CurrentAutoScaleDimensions.Width > defaultScale.Width)
            {
                scaleFactor.Width = this.CurrentAutoScaleDimensions.Width / defaultScale.Width;
            }
            if (this.CurrentAutoScaleDimensions.Height > defaultScale.Height)
            {
                scaleFactor.Height = this.CurrentAutoScaleDimensions.Width / defaultScale.Height;
            }


            return scaleFactor;
        }

        private float GetScaleX(float value)
        {
            return value * this.currentScaleFactor.Width;
        }

        private float GetScaleY(float value)
        {
            return value * this.currentScaleFactor.Height;
        }

        /// <summary>
        /// Lookups in GetControlForNotification have already run, so the panel can be cleared and
        /// refilled; controls left out of the list are removed from the panel.
        /// </summary>
        private void RefreshPanel(int visibleCount, List<Control> controls)
        {
            if (this.panel.Controls.Count > 0)
            {
                this.panel.Controls.Clear();
            }

            if (controls != null && controls.Count > 0)
            {
                foreach (Control control in controls)
                {
                    this.panel.Controls.Add(control);
                }

            }

            // With zero or one visible control everything fits, so scrolling is switched off; from
            // two on, only vertical scrolling is enabled.
            if (visibleCount < 2)
            {
                this.panel.AutoScroll = false;
                this.panel.VerticalScroll.Enabled = false;
            }
            else
            {
                this.panel.VerticalScroll.Enabled = true;
                this.panel.HorizontalScroll.Enabled = false;
                this.panel.AutoScroll = true;
            }
        }





        #endregion Public Methods

        #region Protected Methods

        protected override bool ShowWithoutActivation
        {
            // Prevent focus steal.
            get { return true; }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Maps the notification type to its control; Download, PendingTfaEntries and Error are
        /// cast to their specific notification classes, so a mismatched object would throw an
        /// invalid cast.
        /// </summary>
        private NotificationBaseUserControl CreateControlForNotification(NotificationsController notificationsController, SolrivikNotification notification)
        {
            NotificationBaseUserControl control = null;

            switch (notification.Type)
            {
                case SolrivikNotification.NotificationType.SecuPassMissing:
                    control = new SecuPassNotSetUserControl(notificationsController, notification);
                    break;
                case SolrivikNotification.NotificationType.Download:
                    control = new DownloadUserControl(notificationsController, (SolrivikDownloadNotification)notification);
                    break;
                case SolrivikNotification.NotificationType.PendingMailsToRelease:
                    control = new PendingAccessDescriptorsToReleaseUserControl(notificationsController, notification);
                    break;
                case SolrivikNotification.NotificationType.PendingTfaEntries:
                    control = new PendingTfaEntriesUserControl(notificationsController, (SolrivikTfaEntriesNotification)notification);
                    break;
                case SolrivikNotification.NotificationType.Error:
                    control = new ErrorNotificationUserControl(notificationsController, ((SolrivikErrorNotification)notification));
                    break;
                // Unknown types yield null, which RefreshNotifications skips.
                default:
                    control = null;
                    break;
            }
            return control;
        }

        /// <summary>
        /// Draws the whole window by hand because the designer sets no border; the panel is a child
        /// control drawn on top.
        /// </summary>
        private void NotificationForm_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.Bicubic;

            // LightGray equals the form's TransparencyKey set in the designer, so every pixel left
            // uncovered, including the area outside the rounded corners, is transparent.
            g.Clear(Color.LightGray);

            // Draw Form
            if (!this.minimized)
            {
                // The white body and coloured border are only painted when expanded; when
                // minimized only the header is drawn and the rest stays transparent.
                FillRoundRectangle(g, new SolidBrush(Color.White), new Rectangle(0, 0, this.Size.Width, this.Size.Height), this.radius);
                DrawRoundRectangle(g, new Pen(this.mainColor, 1.5f), new Rectangle(0, 0, this.Size.Width - 1, this.Size.Height - 1), this.radius);
            }

            // Draw Head
            FillHalfRoundRectangle(g, new SolidBrush(this.mainColor), new Rectangle(0, 0, this.Size.Width, (int)GetScaleY(70)), this.radius);


            // Draw Heading
            g.DrawString(
                SOLRIVIKStrings.Notification_Heading,
                new Font(FontFamily.GenericSansSerif, 12),
                new SolidBrush(Color.White),
                new PointF(GetScaleX(15), GetScaleY(15)));

            // Draw Notification Envelop
            g.DrawImage(this.envelope, this.envelopeRect);

            // Draw Notification Count-Bubble
            g.FillEllipse(new SolidBrush(Color.White), new RectangleF(this.envelopeRect.X + GetScaleX(17), this.envelopeRect.Y - GetScaleY(8), GetScaleX(18), GetScaleY(18)));
            // The bubble shows at most the digit 9; with, say, 12 notifications it reads "9" and
            // the extra "+" bubble below is added.
            g.DrawEllipse(new Pen(this.mainColor, GetScaleX(2)), new RectangleF(this.envelopeRect.X + GetScaleX(17), this.envelopeRect.Y - GetScaleY(8), GetScaleX(18), GetScaleY(18)));

            // Draw Notification Count - Text
            g.DrawString(
                Math.Min(notificationsController.GetNotifications(SolrivikNotification.Priority.Low).Count, 9).ToString(),
                new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold),
                new SolidBrush(this.mainColor),
                new PointF(this.envelopeRect.X + GetScaleX(20.5f), this.envelopeRect.Y - GetScaleY(7)));

            // Any count above 9 adds a small "+" bubble to mark that the displayed number is
            // capped.
            if (notificationsController.GetNotifications(SolrivikNotification.Priority.Low).Count > 9)
            {
                // Draw Notification Count-Sub-Bubble
                g.FillEllipse(new SolidBrush(Color.White), new RectangleF(this.envelopeRect.X + GetScaleX(32), this.envelopeRect.Y - GetScaleY(8), GetScaleX(11), GetScaleY(11)));
                g.DrawEllipse(new Pen(this.mainColor, GetScaleX(2)), new RectangleF(this.envelopeRect.X + GetScaleX(32), this.envelopeRect.Y - GetScaleY(8), GetScaleX(11), GetScaleY(11)));

                // Draw Notification Count-Sub-Text
                g.DrawString(
                    "+",
                    new Font(FontFamily.GenericSansSerif, GetScaleX(7), FontStyle.Bold),
                    new SolidBrush(this.mainColor),
                    new PointF(this.envelopeRect.X + GetScaleX(33), this.envelopeRect.Y - GetScaleY(8)));
            }

            // Draw Minimize-Button
            g.DrawString(
                this.minimizeString,
                new Font(FontFamily.GenericSansSerif, 9),
                new SolidBrush(Color.White),
                new PointF(this.minimizeRect.X, this.minimizeRect.Y));

            // Draw Close-Button
            g.DrawString(
                "X",
                new Font(FontFamily.GenericSansSerif, 9),
                new SolidBrush(Color.White),
                new PointF(this.closeRect.X, this.closeRect.Y));
        }

        /// <summary>
        /// Builds a closed path of four edges joined by quarter arcs of diameter 2*radius, starting
        /// with the top-right arc at 270 degrees and going clockwise, then fills it.
        /// </summary>
        private void FillRoundRectangle(Graphics g, Brush p, Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            //Top side
            path.AddLine(rect.X + radius, rect.Y, rect.X + rect.Width - (radius * 2), rect.Y);
            //Top Right corner
            path.AddArc(rect.X + rect.Width - (radius * 2), rect.Y, radius * 2, radius * 2, 270, 90);
            //Right side
            path.AddLine(rect.X + rect.Width, rect.Y + radius, rect.X + rect.Width, rect.Y + rect.Height - (radius * 2));
            //Bottom Right corner
            path.AddArc(rect.X + rect.Width - (radius * 2), rect.Y + rect.Height - (radius * 2), radius * 2, radius * 2, 0, 90);
            //Bottom side
            path.AddLine(rect.X + rect.Width - (radius * 2), rect.Y + rect.Height, rect.X + radius, rect.Y + rect.Height);
            //Bottom left corner
            path.AddArc(rect.X, rect.Y + rect.Height - (radius * 2), radius * 2, radius * 2, 90, 90);
            //Left side
            path.AddLine(rect.X, rect.Y + rect.Height - (radius * 2), rect.X, rect.Y + radius);
            //Top left corner
            path.AddArc(rect.X, rect.Y, radius * 2, radius * 2, 180, 90);
            // Closes the path so the last arc joins the starting point of the top side.
            path.CloseFigure();

            g.FillPath(p, path);
        }

        /// <summary>
        /// Same path as FillRoundRectangle but stroked; the caller passes width and height minus 1
        /// so the right and bottom edges of the border stay inside the form.
        /// </summary>
        private void DrawRoundRectangle(Graphics g, Pen p, Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            //Top side
            path.AddLine(rect.X + radius, rect.Y, rect.X + rect.Width - (radius * 2), rect.Y);
            //Top Right corner
            path.AddArc(rect.X + rect.Width - (radius * 2), rect.Y, radius * 2, radius * 2, 270, 90);
            //Right side
            path.AddLine(rect.X + rect.Width, rect.Y + radius, rect.X + rect.Width, rect.Y + rect.Height - (radius * 2));
            //Bottom Right corner
            path.AddArc(rect.X + rect.Width - (radius * 2), rect.Y + rect.Height - (radius * 2), radius * 2, radius * 2, 0, 90);
            //Bottom side
            path.AddLine(rect.X + rect.Width - (radius * 2), rect.Y + rect.Height, rect.X + radius, rect.Y + rect.Height);
            //Bottom left corner
            path.AddArc(rect.X, rect.Y + rect.Height - (radius * 2), radius * 2, radius * 2, 90, 90);
            //Left side
            path.AddLine(rect.X, rect.Y + rect.Height - (radius * 2), rect.X, rect.Y + radius);
            //Top left corner
            path.AddArc(rect.X, rect.Y, radius * 2, radius * 2, 180, 90);
            path.CloseFigure();

            g.DrawPath(p, path);
        }

        /// <summary>
        /// Rounds only the top corners and leaves the bottom edge square, so the header joins the
        /// white body beneath it without a gap.
        /// </summary>
        private void FillHalfRoundRectangle(Graphics g, Brush p, Rectangle rect, int radius)
        {
            GraphicsPath path = new GraphicsPath();
            //Top side
            path.AddLine(rect.X + radius, rect.Y, rect.X + rect.Width - (radius * 2), rect.Y);
            //Top Right corner
            path.AddArc(rect.X + rect.Width - (radius * 2), rect.Y, radius * 2, radius * 2, 270, 90);
            //Right side
            path.AddLine(rect.X + rect.Width, rect.Y + radius, rect.X + rect.Width, rect.Y + rect.Height - (radius * 2));
            //Bottom side
            path.AddLine(rect.X + rect.Width, rect.Y + rect.Height, rect.X + radius, rect.Y + rect.Height);
            //Left side
            path.AddLine(rect.X, rect.Y + rect.Height, rect.X, rect.Y + radius);
            //Top left corner
            path.AddArc(rect.X, rect.Y, radius * 2, radius * 2, 180, 90);
            path.CloseFigure();

            g.FillPath(p, path);
        }

        /// <summary>
        /// Forces the expanded state regardless of the current one, unlike Minimize which toggles.
        /// </summary>
        private void Maximize()
        {
            this.minimized = false;
            this.minimizeString = "_";
            this.panel.Visible = true;
            this.SetAccordingPosition();
            this.Invalidate();
        }

        /// <summary>
        /// Toggles between expanded and header-only states, then repositions so the header stays
        /// anchored to the bottom edge.
        /// </summary>
        private void Minimize()
        {
            if (this.minimized)
            {
                this.minimized = false;
                this.minimizeString = "_";
                this.panel.Visible = true;

            }
            else
            {
                this.minimized = true;
                this.minimizeString = "+";
                this.panel.Visible = false;
            }
            this.SetAccordingPosition();
            this.Invalidate();
        }

        /// <summary>
        /// Only priorities above Low pop the form up and expand it; a Low notification updates the
        /// list without showing a hidden form.
        /// </summary>
        private void ShowNotification(SolrivikNotification.Priority priority)
        {
            if (priority > SolrivikNotification.Priority.Low)
            {
                this.Show();
                this.Maximize();
            }
        }

        #endregion Private Methods

        #region Events

        /// <summary>
        /// Unsubscribes from the controller so it no longer calls into a closed form; hiding via
        /// the close button does not raise this, so a hidden form keeps listening.
        /// </summary>
        private void NotificationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            notificationsController.ShowNotification -= NotificationsController_ShowNotification;
            notificationsController.NotificationAdded -= NotificationsController_NotificationAdded;
            notificationsController.NotificationRemoved -= NotificationsController_NotificationRemoved;
            notificationsController.NotificationsCleared -= NotificationsController_NotificationsCleared;
        }

        /// <summary>
        /// The close area hides the form rather than closing it, so it can be shown again by later
        /// notifications.
        /// </summary>
        private void NotificationForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.closeRect.Contains(e.Location))
            {
                this.Hide();
            }
            else if (this.minimizeRect.Contains(e.Location))
            {
                this.Minimize();
            }
        }

        /// <summary>
        /// Fills the panel from the controller the first time the form is displayed.
        /// </summary>
        private void NotificationForm_Shown(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { RefreshNotifications(); }));
            }
            else
            {
                RefreshNotifications();
            }
        }

        /// <summary>
        /// Refreshes and then conditionally shows the form for the given priority on the UI thread.
        /// </summary>
        private void NotificationsController_ShowNotification(object sender, SolrivikNotification.Priority priority)
        {
            Action showResult = () =>
            {
                this.RefreshNotifications();
                this.ShowNotification(priority);
            };

            if (this.InvokeRequired)
            {
                // Skips marshalling when the form is already disposed, since Invoke on a disposed
                // control throws.
                if (this.IsDisposed == false)
                {
                    this.Invoke(new MethodInvoker(() => { showResult.Invoke(); }));
                }
            }
            else
            {
                showResult.Invoke();
            }
        }

        /// <summary>
        /// Same refresh-and-show sequence as the show request, driven by the added notification's
        /// priority.
        /// </summary>
        private void NotificationsController_NotificationAdded(object sender, SolrivikNotification notification)
        {
            Action showResult = () =>
            {
                this.RefreshNotifications();
                this.ShowNotification(notification.priority);
            };
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { showResult.Invoke(); }));
            }
            else
            {
                showResult.Invoke();
            }
        }

        /// <summary>
        /// Rebuilds the list and hides the form once the controller reports no notifications for
        /// Priority.Low.
        /// </summary>
        private void NotificationsController_NotificationRemoved(object sender, SolrivikNotification notification)
        {
            Action refreshNotifications = () =>
            {
                RefreshNotifications();
                if (notificationsController.GetNotifications(SolrivikNotification.Priority.Low).Count == 0)
                {
                    this.Hide();
                }
            };
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { refreshNotifications.Invoke(); }));
            }
            else
            {
                refreshNotifications.Invoke();
            }
        }

        /// <summary>
        /// Only hides the form; the panel keeps its controls until the next refresh.
        /// </summary>
        private void NotificationsController_NotificationsCleared(object sender)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { this.Hide(); }));
            }
            else
            {
                this.Hide();
            }
        }

        #endregion Events
    }
}
