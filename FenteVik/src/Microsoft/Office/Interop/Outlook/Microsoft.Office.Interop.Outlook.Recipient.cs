/*
 * Declares the part of Outlook's Recipient COM interface used to look up a message recipient. It
 * covers the linked AddressEntry, Name, Address, Resolve and a property accessor.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Runtime.InteropServices;
    
    [ComImport()]
    [Guid("00063045-0000-0000-C000-000000000046")]
    public interface Recipient {
        /// <summary>
        /// AddressEntry can be both read and replaced, and both directions are marshalled as an
        /// interface pointer.
        /// </summary>
        [DispId(121)]
        Microsoft.Office.Interop.Outlook.AddressEntry AddressEntry {
            [DispId(121)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [param: In()]
            [param: MarshalAs(UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(121)]
            set;
        }
        
        [DispId(12289)]
        string Name {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12289)]
            get;
        }

        /// <summary>
        /// Address declares no DispId or marshalling attributes, unlike Name above.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// The VARIANT_BOOL result is converted to a bool. True means Outlook matched the recipient
        /// to an address book entry.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(113)]
        bool Resolve();

        /// <summary>
        /// Shares DispId 64253 with AddressEntry.PropertyAccessor.
        /// </summary>
        [DispId(64253)]
        Microsoft.Office.Interop.Outlook.PropertyAccessor PropertyAccessor {
            [DispId(64253)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
