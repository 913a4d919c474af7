/*
 * Wraps an Outlook Explorer COM object held by the base class and lets callers subscribe to its
 * inline-response, inline-response-close, close and selection-change events, or call Close and
 * Activate on it. Each add or remove method builds a ComAwareEventInfo for one named event of
 * ExplorerEvents_10_Event and attaches or detaches the caller's delegate on the underlying
 * explorer. A handler is detached only when the same delegate instance that was added is passed to
 * the matching remove method. All public members are virtual, so a subclass can replace any of
 * them.
 */
using System.Runtime.InteropServices;
using MSOutlook = Microsoft.Office.Interop.Outlook;

namespace FenteVik.Models
{
    public class OutlookExplorer : OutlookItem
    {
        /// <summary>
        /// Casts the base class's COM object on every access, so if that object is not an Explorer
        /// each member below fails with an InvalidCastException.
        /// </summary>
        private MSOutlook.Explorer Explorer
        {
            get
            {
                return (MSOutlook.Explorer)comItem;
            }
        }

        public OutlookExplorer(MSOutlook.Explorer item) : base(item)
        {

        }

        /// <summary>
        /// ComAwareEventInfo attaches the delegate through the COM object's event interface rather
        /// than a managed event accessor on the wrapper.
        /// </summary>
        public virtual void AddInlineResponseOpenEventhandler(MSOutlook.ExplorerEvents_10_InlineResponseEventHandler handler)
        {
            // A fresh descriptor is built on each call; nothing is cached between an add and its
            // remove, so the event name string is the only link between them.
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.InlineResponse));
            eventInfo.AddEventHandler(Explorer, handler);
        }

        public virtual void AddInlineResponseCloseEventhandler(MSOutlook.ExplorerEvents_10_InlineResponseCloseEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.InlineResponseClose));
            eventInfo.AddEventHandler(Explorer, handler);
        }

        /// <summary>
        /// Removal matches by delegate, so passing a newly created delegate over the same method
        /// leaves the original subscription in place.
        /// </summary>
        public virtual void RemoveInlineResponseOpenEventhandler(MSOutlook.ExplorerEvents_10_InlineResponseEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.InlineResponse));
            eventInfo.RemoveEventHandler(Explorer, handler);
        }

        public virtual void RemoveInlineResponseCloseEventhandler(MSOutlook.ExplorerEvents_10_InlineResponseCloseEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.InlineResponseClose));
            eventInfo.RemoveEventHandler(Explorer, handler);
        }

        /// <summary>
        /// Subscribes to the explorer's Close event, which is a different member from the Close
        /// method further down.
        /// </summary>
        public virtual void AddCloseEventHandler(MSOutlook.ExplorerEvents_10_CloseEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.Close));
            eventInfo.AddEventHandler(Explorer, handler);
        }

        public virtual void RemoveCloseEventHandler(MSOutlook.ExplorerEvents_10_CloseEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.Close));
            eventInfo.RemoveEventHandler(Explorer, handler);
        }

        public virtual void AddSelectionChangeEventHandler(MSOutlook.ExplorerEvents_10_SelectionChangeEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.SelectionChange));
            eventInfo.AddEventHandler(Explorer, handler);
        }

        public virtual void RemoveSelectionChangeEventHandler(MSOutlook.ExplorerEvents_10_SelectionChangeEventHandler handler)
        {
            ComAwareEventInfo eventInfo = new ComAwareEventInfo(typeof(MSOutlook.ExplorerEvents_10_Event), nameof(MSOutlook.ExplorerEvents_10_Event.SelectionChange));
            eventInfo.RemoveEventHandler(Explorer, handler);
        }

        /// <summary>
        /// Explorer exposes both a Close method and a Close event, so the call goes through the
        /// _Explorer interface to name the method without ambiguity.
        /// </summary>
        public virtual void Close()
        {
            ((MSOutlook._Explorer)Explorer).Close();
        }

        /// <summary>
        /// Forwards straight to the COM explorer, which brings its window to the foreground.
        /// </summary>
        public virtual void Activate()
        {
            Explorer.Activate();
        }
    }
}
