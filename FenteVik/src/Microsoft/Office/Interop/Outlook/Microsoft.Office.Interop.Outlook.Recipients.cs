/*
 * Declares the embedded COM interface for an Outlook recipient collection, which a caller counts,
 * indexes, enumerates through IEnumerable and resolves in a single ResolveAll call.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Collections;
    using System.Runtime.InteropServices;
    
    [ComImport()]
    [Guid("0006303B-0000-0000-C000-000000000046")]
    public interface Recipients : System.Collections.IEnumerable {
        /// <summary>
        /// Count uses dispatch ID 80, as the other collections here do, so a loop from 1 to Count
        /// reaches each recipient once; with Count 0 the loop runs no times.
        /// </summary>
        [DispId(80)]
        int Count {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(80)]
            get;
        }

        /// <summary>
        /// Index counts from 1. A name string is also accepted.
        /// </summary>
        [DispId(0)]
        Microsoft.Office.Interop.Outlook.Recipient this[[In()] [MarshalAs(UnmanagedType.Struct)] object Index] {
            // The index is marshalled as a VARIANT, so either an int or a string can be passed
            // through the one indexer.
            [DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// True only when every recipient in the collection resolved.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(126)]
        bool ResolveAll();
    }
}
