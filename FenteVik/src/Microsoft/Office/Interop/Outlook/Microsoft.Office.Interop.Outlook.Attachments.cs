/*
 * Declares Outlook's attachment collection as a COM interface. It can count, index, add and remove
 * attachments, and enumerate them through IEnumerable.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Collections;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("0006303C-0000-0000-C000-000000000046")]
    public interface Attachments : System.Collections.IEnumerable {
        [DispId(80)]
        int Count {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(80)]
            get;
        }
        
        /// <summary>
        /// The index is a VARIANT, so a numeric position or another key can be passed.
        /// </summary>
        [DispId(0)]
        Microsoft.Office.Interop.Outlook.Attachment this[[In()] [MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Only Source is required. Type, Position and DisplayName are marked Optional, so C#
        /// callers may omit them and Type.Missing is sent in their place. The new attachment is
        /// returned as an interface.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(101)]
        Microsoft.Office.Interop.Outlook.Attachment Add([In()] [MarshalAs(UnmanagedType.Struct)] object Source, [In(), Optional()] [MarshalAs(UnmanagedType.Struct)] object Type, [In(), Optional()] [MarshalAs(UnmanagedType.Struct)] object Position, [In(), Optional()] [MarshalAs(UnmanagedType.Struct)] object DisplayName);
        
        /// <summary>
        /// Remove takes an int position, unlike the VARIANT the indexer accepts, so only a number
        /// can be passed here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(84)]
        void Remove([In()] int Index);
    }
}
