using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Embedded interop types are matched to the host's types by the type library Guid and full
    /// name in TypeIdentifier, so neither may be changed.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_QuitEventHandler")]
    public delegate void ApplicationEvents_11_QuitEventHandler();

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_StartupEventHandler")]
    public delegate void ApplicationEvents_11_StartupEventHandler();

    /// <summary>
    /// Dispatch event sink interface: the DispId values, not method order or names, decide which
    /// host event calls which method.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("0006300F-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ExplorerEvents_10
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61447)]
        void SelectionChange();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61448)]
        void Close();
        /// <summary>
        /// PreserveSig keeps the host's return code as is instead of turning failures into
        /// exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(64658)]
        void InlineResponse([MarshalAs(UnmanagedType.IDispatch)] object Item);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(64662)]
        void InlineResponseClose();
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_10_CloseEventHandler")]
    public delegate void ExplorerEvents_10_CloseEventHandler();

    /// <summary>
    /// Maps the .NET events below onto the ExplorerEvents_10 sink so handlers can be attached with
    /// +=.
    /// </summary>
    [ComEventInterface(typeof(ExplorerEvents_10), typeof(ExplorerEvents_10))]
    [ComImport]
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_10_Event")]
    public interface ExplorerEvents_10_Event
    {
        /// <summary>
        /// Every event here needs a matching delegate and a method with the same name on
        /// ExplorerEvents_10.
        /// </summary>
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
        event ExplorerEvents_10_InlineResponseCloseEventHandler InlineResponseClose;
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_10_InlineResponseCloseEventHandler")]
    public delegate void ExplorerEvents_10_InlineResponseCloseEventHandler();

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_10_InlineResponseEventHandler")]
    public delegate void ExplorerEvents_10_InlineResponseEventHandler([MarshalAs(UnmanagedType.IDispatch)] object Item);

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_10_SelectionChangeEventHandler")]
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorersEvents_NewExplorerEventHandler")]
    public delegate void ExplorersEvents_NewExplorerEventHandler([MarshalAs(UnmanagedType.Interface), In] Explorer Explorer);

    /// <summary>
    /// Close has DispId 61448 here as well as on ExplorerEvents_10; DispIds are only unique within
    /// one interface.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("0006302A-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface InspectorEvents_10
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61448)]
        void Close();
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler")]
    public delegate void InspectorEvents_10_CloseEventHandler();

    /// <summary>
    /// Only the Close event of inspectors is exposed through this event interface.
    /// </summary>
    [ComEventInterface(typeof(InspectorEvents_10), typeof(InspectorEvents_10))]
    [ComImport]
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event")]
    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorsEvents_NewInspectorEventHandler")]
    public delegate void InspectorsEvents_NewInspectorEventHandler([MarshalAs(UnmanagedType.Interface), In] Inspector Inspector);

    /// <summary>
    /// Setting Cancel to true in these handlers tells the host to stop the action, such as opening,
    /// sending or forwarding the item.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0006302B-0000-0000-C000-000000000046")]
    public interface ItemEvents_10
    {
        /// <summary>
        /// Open, Close and Send use DispIds 61443, 61444 and 61445; these must match the host's
        /// item events exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(61443)]
        void Open([Out, In] ref bool Cancel);
        /// <summary>
        /// Forward, Reply and ReplyAll pass the newly created item as an IDispatch object before it
        /// is shown.
        /// </summary>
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
    
    /// <summary>
    /// Raised with the attachment being removed from an item.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemEvents_10_AttachmentRemoveEventHandler")]
    public delegate void ItemEvents_10_AttachmentRemoveEventHandler([MarshalAs(UnmanagedType.Interface), In] Attachment Attachment);

    /// <summary>
    /// Cancel is passed by reference so the handler's change reaches the host.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ItemEvents_10_CloseEventHandler")]
    public delegate void ItemEvents_10_CloseEventHandler([Out, In] ref bool Cancel);
}
