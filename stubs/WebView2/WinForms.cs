// Plain stand-in for the Edge WebView2 engine: the WinForms control, which shows only its background colour.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties { }

    public class WebView2 : Control, ISupportInitialize
    {
        private TaskCompletionSource<bool> initialization;

        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get => BackColor; set => BackColor = value; }
        /// <summary>
        /// ZoomFactor is only stored here; unlike the real control, nothing is scaled.
        /// </summary>
        public double ZoomFactor { get; set; } = 1;
        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public void BeginInit() { }

        public void EndInit() { }

        // Like the real control, initialisation completes only once the control has a window handle.
        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            // This stub ignores the environment argument, whereas the real control creates its
            // core from it.
            if (initialization == null)
            {
                initialization = new TaskCompletionSource<bool>();
                if (IsHandleCreated)
                    BeginInvoke(new Action(Initialize));
            }
            return initialization.Task;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (initialization != null && CoreWebView2 == null)
                BeginInvoke(new Action(Initialize));
        }

        protected override void Dispose(bool disposing)
        {
            CoreWebView2?.Stop();
            base.Dispose(disposing);
        }

        private void Initialize()
        {
            if (CoreWebView2 != null)
                return;
            CoreWebView2 = new CoreWebView2();
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs { IsSuccess = true });
            initialization.SetResult(true);
        }
    }
}
