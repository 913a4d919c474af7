/*
 * Wraps the Outlook inspectors collection, exposing its count and its NewInspector event.
 */
#pragma warning disable
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Core;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Outlook;

namespace WellaVia.Outlook
{
    public class Inspectors : ComObject
    {
        
        private Microsoft.Office.Interop.Outlook.Inspectors obj;

        
        public virtual event Microsoft.Office.Interop.Outlook.InspectorsEvents_NewInspectorEventHandler NewInspector
        {
            // Each add or remove builds a ComAwareEventInfo over the InspectorsEvents_Event source
            // interface and binds the delegate directly to the interop object, so removing a
            // handler needs the same delegate instance that was added.
            add { new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.InspectorsEvents_Event),"NewInspector").AddEventHandler(obj,value); }
            remove { new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.InspectorsEvents_Event),"NewInspector").RemoveEventHandler(obj,value); }
        }
        
        public virtual int Count { get { return this.obj.Count; } }
        
        /// <summary>
        /// With this constructor obj stays null, so Count then throws NullReferenceException.
        /// </summary>
        public Inspectors() : base("", true)
        {
            this.obj = null;
        }
        
        public Inspectors(Microsoft.Office.Interop.Outlook.Inspectors obj, bool noRelease = false) : base(obj, noRelease)
        {
            this.obj = obj;
        }
    }
}
