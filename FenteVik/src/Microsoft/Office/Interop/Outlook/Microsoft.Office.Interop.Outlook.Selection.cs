/*
 * Declares Outlook's collection of selected items, with a Count, a VARIANT indexer and IEnumerable
 * for foreach.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Collections;
    using System.Runtime.InteropServices;
    
    [ComImport()]
    [Guid("00063087-0000-0000-C000-000000000046")]
    public interface Selection : System.Collections.IEnumerable {
        [DispId(80)]
        int Count {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(80)]
            get;
        }
        
        /// <summary>
        /// Items come back as IDispatch typed object, so callers must test or cast each one to the
        /// item type they expect.
        /// </summary>
        [DispId(0)]
        object this[[In()] [MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
