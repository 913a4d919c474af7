using FenteVik.Helper;
using System;
using System.Windows.Forms;

namespace FenteVik.Utils
{
    public static class DelayUtils
    {
        /// <summary>
        /// The wait is built from 10 ms steps, giving 100 steps for each second of timeout.
        /// </summary>
        private static readonly int delayStepSizeInMilliSeconds = 10;
        private static readonly int stepsPerSecond = (1000 / delayStepSizeInMilliSeconds);

        /// <summary>
        /// Blocks the calling thread for TimeoutPostProcessingAfterSent seconds while pumping
        /// messages, so the UI stays responsive. A zero or negative setting returns immediately.
        /// </summary>
        public static void DelayExecution()
        {
            for ( int i = (ApplicationSettings.Default.TimeoutPostProcessingAfterSent * stepsPerSecond); i > 0; i--)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(delayStepSizeInMilliSeconds);
            }            
        }
        /// <summary>
        /// Runs an action once on the UI thread after the given delay.
        /// </summary>
        /// <param name="action">The action to run.</param>
        /// <param name="delayInSeconds">Delay before the action runs (at least 100 ms).</param>
        /// <returns>Returns a Timer handle.</returns>
		public static Timer RunDelayedOnUIThread(Action action, int delayInSeconds)
		{
			// This is a Windows Forms timer, so Tick runs on the thread that created it. That
			// thread must pump messages.
			var delayTimer = new Timer();
			delayTimer.Interval = Math.Max(100, delayInSeconds * 1000);
			delayTimer.Tick += (s, args) =>
			{
				// Stopping the timer before the action ensures it runs only once. The returned
				// handle is disposed after the first tick.
				delayTimer.Stop();
				delayTimer.Dispose();
				action();
			};
			delayTimer.Start();
			return delayTimer;
		}

	}
}
