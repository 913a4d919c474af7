/*
 * Wraps Outlook's explorer collection only to subscribe to and unsubscribe from its NewExplorer
 * event.
 */
namespace WellaVia.Outlook
{
	public class Explorers : ComObject
	{
		private Microsoft.Office.Interop.Outlook.Explorers obj;

		public virtual event Microsoft.Office.Interop.Outlook.ExplorersEvents_NewExplorerEventHandler NewExplorer
		{
			add
			{
				// ComAwareEventInfo attaches the delegate to the COM event source of the wrapped
				// object. To detach it, removal must pass an equal delegate.
				new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.ExplorersEvents_Event), "NewExplorer")
					.AddEventHandler(obj, value);
			}
			remove
			{
				new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.ExplorersEvents_Event), "NewExplorer")
					.RemoveEventHandler(obj, value);
			}
		}

		public Explorers() : base("", true)
		{
			obj = null;
		}

		public Explorers(Microsoft.Office.Interop.Outlook.Explorers obj, bool noRelease = false) : base(obj, noRelease)
        {
			this.obj = obj;
		}
	}
}
