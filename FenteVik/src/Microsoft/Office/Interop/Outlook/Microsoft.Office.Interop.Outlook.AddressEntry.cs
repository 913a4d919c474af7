/*
 * Declares the part of Outlook's AddressEntry COM interface this program calls. It has settable
 * Address and Name strings, Type, nested Members, an Exchange user lookup, the user type and a
 * property accessor. Each accessor repeats its member's DispId, and strings cross as BSTRs that
 * the marshaler converts to and from managed strings.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Runtime.InteropServices;
    
    [ComImport()]
    [Guid("0006304B-0000-0000-C000-000000000046")]
    public interface AddressEntry {
        /// <summary>
        /// Address, Name and Type all have setters whose parameter is marked In and BStr, so a
        /// managed string is sent to Outlook as a BSTR.
        /// </summary>
        [DispId(12291)]
        string Address {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12291)]
            get;
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12291)]
            set;
        }
        
        /// <summary>
        /// Returns another AddressEntries collection as an interface pointer. Entries can therefore
        /// nest and be walked with the same Count, indexer and enumerator.
        /// </summary>
        [DispId(772)]
        Microsoft.Office.Interop.Outlook.AddressEntries Members {
            [DispId(772)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Name and Address use neighbouring DispIds 12289 and 12291, and Type sits between them at
        /// 12290.
        /// </summary>
        [DispId(12289)]
        string Name {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12289)]
            get;
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12289)]
            set;
        }
        
        /// <summary>
        /// Type is a plain string, unlike AddressEntryUserType below, which is an enum.
        /// </summary>
        [DispId(12290)]
        string Type {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12290)]
            get;
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12290)]
            set;
        }
        
        /// <summary>
        /// Declared as a method rather than a property, so each call asks Outlook again. The result
        /// is marshalled as an interface typed ExchangeUser.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(64241)]
        Microsoft.Office.Interop.Outlook.ExchangeUser GetExchangeUser();
        
        /// <summary>
        /// The value crosses as a 32-bit integer (I4) and is cast to OlAddressEntryUserType, so a
        /// number with no named member still arrives unchanged.
        /// </summary>
        [DispId(64242)]
        Microsoft.Office.Interop.Outlook.OlAddressEntryUserType AddressEntryUserType {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(64242)]
            get;
        }
        
        /// <summary>
        /// Uses DispId 64253, the same as Recipient.PropertyAccessor.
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
