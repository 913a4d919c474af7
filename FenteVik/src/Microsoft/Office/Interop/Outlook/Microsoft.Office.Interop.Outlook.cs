/*
 * Gives managed form to three Outlook event sources (explorer, inspector and item) plus the
 * delegate types their events use. Each source is an IDispatch interface whose DispIds identify
 * the events the host raises. The matching _Event interfaces tie .NET event declarations to those
 * sources through ComEventInterface. Arguments cross the COM boundary as the MarshalAs and In/Out
 * attributes state, so a handler's write to a ref Cancel flag travels back to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// These types are compiled into the interop stand-in assembly (OfficeInterop), not embedded;
    /// consumers reference that assembly, so each type exists exactly once.
    /// </summary>
    public delegate void ApplicationEvents_11_QuitEventHandler();

    public delegate void ApplicationEvents_11_StartupEventHandler();

    [ComImport]
    [Guid("0006300F-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ExplorerEvents_10
    {
        /// <summary>
        /// Calls through an IDispatch interface are matched by DispId rather than by declaration
        /// order, so these numbers must equal the host's. Close uses 61448 here and in
        /// InspectorEvents_10 alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61447)]
        void SelectionChange();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61448)]
        void Close();
        /// <summary>
        /// Item arrives as a bare IDispatch object, not a typed interface, so a handler reaches its
        /// members only by casting it or by late binding.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(64658)]
        void InlineResponse([MarshalAs(UnmanagedType.IDispatch)] object Item);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(64662)]
        void InlineResponseClose();
    }

    public delegate void ExplorerEvents_10_CloseEventHandler();

    /// <summary>
    /// Each event below mirrors a method of ExplorerEvents_10 by name, and each delegate's
    /// parameter list matches that method's parameters: none, except Item for InlineResponse.
    /// </summary>
    [ComEventInterface(typeof(ExplorerEvents_10), typeof(ExplorerEvents_10))]
    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
        event ExplorerEvents_10_InlineResponseCloseEventHandler InlineResponseClose;
    }

    public delegate void ExplorerEvents_10_InlineResponseCloseEventHandler();

    public delegate void ExplorerEvents_10_InlineResponseEventHandler([MarshalAs(UnmanagedType.IDispatch)] object Item);

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    /// <summary>
    /// The Explorer interface pointer is marshalled in one direction only, from the host into the
    /// handler, as [In] declares.
    /// </summary>
    public delegate void ExplorersEvents_NewExplorerEventHandler([MarshalAs(UnmanagedType.Interface), In] Explorer Explorer);

    [ComImport]
    [Guid("0006302A-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface InspectorEvents_10
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61448)]
        void Close();
    }

    public delegate void InspectorEvents_10_CloseEventHandler();

    [ComEventInterface(typeof(InspectorEvents_10), typeof(InspectorEvents_10))]
    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public delegate void InspectorsEvents_NewInspectorEventHandler([MarshalAs(UnmanagedType.Interface), In] Inspector Inspector);

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0006302B-0000-0000-C000-000000000046")]
    public interface ItemEvents_10
    {
        /// <summary>
        /// Every method of ItemEvents_10 ends in a ref Cancel declared [Out, In]. Whatever value
        /// the handler leaves in it is therefore marshalled back to the calling host when the
        /// handler returns, not just read on the way in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61443)]
        void Open([Out, In] ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62568)]
        void Forward([MarshalAs(UnmanagedType.IDispatch), In] object Forward, [Out, In] ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61444)]
        void Close([Out, In] ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62566)]
        void Reply([MarshalAs(UnmanagedType.IDispatch), In] object Response, [Out, In] ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62567)]
        void ReplyAll([MarshalAs(UnmanagedType.IDispatch), In] object Response, [Out, In] ref bool Cancel);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61445)]
        void Send([Out, In] ref bool Cancel);
    }
    
    public delegate void ItemEvents_10_AttachmentRemoveEventHandler([MarshalAs(UnmanagedType.Interface), In] Attachment Attachment);

    public delegate void ItemEvents_10_CloseEventHandler([Out, In] ref bool Cancel);
}
