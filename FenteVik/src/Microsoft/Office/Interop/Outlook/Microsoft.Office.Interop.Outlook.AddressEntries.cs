/*
 * Declares Outlook's address entry collection as a COM interface. It has a Count, a default
 * indexer at DispId 0, and IEnumerable so foreach can walk the entries.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Collections;
    using System.Runtime.InteropServices;

    
    [ComImport()]
    [Guid("0006304A-0000-0000-C000-000000000046")]
    public interface AddressEntries : System.Collections.IEnumerable {
        [DispId(80)]
        int Count {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(80)]
            get;
        }
        
        /// <summary>
        /// Index is marshalled as a VARIANT, so either a number or another key type can be passed.
        /// Outlook collections count from 1.
        /// </summary>
        [DispId(0)]
        Microsoft.Office.Interop.Outlook.AddressEntry this[[In()] [MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
