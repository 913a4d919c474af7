/*
 * Wraps an Outlook explorer COM object held by the base item and lets callers attach and detach
 * handlers for its inline-response open and close, close and selection-change events, and close or
 * activate the window. Each handler method builds a ComAwareEventInfo for the named event on
 * ExplorerEvents_10_Event and applies it to Explorer.Raw, so each event name string must match the
 * interface's event name exactly. Detaching needs a delegate equal to the one attached, with the
 * same target and method, or the handler stays attached.
 */
using WellaVia.Outlook;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using Explorer = WellaVia.Outlook.Explorer;

namespace FenteVik.Models
{
    public class OutlookExplorer
        : OutlookItem
    {
        #region Properties

        /// <summary>
        /// Casts the base class's comItem on every access; if comItem does not hold an Explorer the
        /// cast throws InvalidCastException.
        /// </summary>
        private Explorer Explorer
        {
            get { return (Explorer)comItem; }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public SOLRIVIKExplorerRibbon Ribbon { get; set; }

        #endregion

        public OutlookExplorer(Explorer item)
            : base(item)
        {
        }

        public virtual void AddInlineResponseOpenEventhandler(ExplorerEvents_10_InlineResponseEventHandler handler)
        {
            // A new ComAwareEventInfo is built on each call and none is cached, so add and remove
            // calls share no state and match handlers only by delegate equality.
            ComAwareEventInfo eInfo_InlineResponseOpen = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "InlineResponse");
            eInfo_InlineResponseOpen.AddEventHandler(Explorer.Raw, handler);
        }

        public virtual void AddInlineResponseCloseEventhandler(ExplorerEvents_10_InlineResponseCloseEventHandler handler)
        {
            ComAwareEventInfo eInfo_InlineResponseClose = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "InlineResponseClose");
            eInfo_InlineResponseClose.AddEventHandler(Explorer.Raw, handler);
        }

        /// <summary>
        /// Pass a delegate equal to the one given to AddInlineResponseOpenEventhandler; a different
        /// target or method leaves the original handler attached.
        /// </summary>
        public virtual void RemoveInlineResponseOpenEventhandler(ExplorerEvents_10_InlineResponseEventHandler handler)
        {
            ComAwareEventInfo eInfo_InlineResponseOpen = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "InlineResponse");
            eInfo_InlineResponseOpen.RemoveEventHandler(Explorer.Raw, handler);
        }

        public virtual void RemoveInlineResponseCloseEventhandler(ExplorerEvents_10_InlineResponseCloseEventHandler handler)
        {
            ComAwareEventInfo eInfo_InlineResponseClose = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "InlineResponseClose");
            eInfo_InlineResponseClose.RemoveEventHandler(Explorer.Raw, handler);
        }

        public virtual void AddCloseEventHandler(ExplorerEvents_10_CloseEventHandler handler)
        {
            ComAwareEventInfo eInfo_Close = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "Close");
            eInfo_Close.AddEventHandler(Explorer.Raw, handler);
        }

        public virtual void RemoveCloseEventHandler(ExplorerEvents_10_CloseEventHandler handler)
        {
            ComAwareEventInfo eInfo_Close = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "Close");
            eInfo_Close.RemoveEventHandler(Explorer.Raw, handler);
        }

        public virtual void AddSelectionChangeEventHandler(ExplorerEvents_10_SelectionChangeEventHandler handler)
        {
            ComAwareEventInfo eInfo_SelectionChange = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "SelectionChange");
            eInfo_SelectionChange.AddEventHandler(Explorer.Raw, handler);
        }

        public virtual void RemoveSelectionChangeEventHandler(ExplorerEvents_10_SelectionChangeEventHandler handler)
        {
            ComAwareEventInfo eInfo_SelectionChange = new ComAwareEventInfo(typeof(ExplorerEvents_10_Event), "SelectionChange");
            eInfo_SelectionChange.RemoveEventHandler(Explorer.Raw, handler);
        }

        /// <summary>
        /// The cast to _Explorer reaches the Close method, which in the Outlook interop types
        /// shares its name with the Close event.
        /// </summary>
        public virtual void Close()
        {
            ((_Explorer)Explorer.Raw).Close();
        }

        public virtual void Activate()
        {
            Explorer.Raw.Activate();
        }
    }
}
