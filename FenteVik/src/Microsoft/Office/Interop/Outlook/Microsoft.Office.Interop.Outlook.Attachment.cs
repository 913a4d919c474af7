/*
 * Declares the embedded COM interface the program uses to work with one Outlook attachment.
 * Through it the program reads the attachment's names, index, path, type and size, renames it,
 * saves it to disk and reaches its raw MAPI properties. Each accessor is an InternalCall stub
 * bound to Outlook's dispatch ID, so every call goes straight to Outlook's object. Strings cross
 * as BSTRs and numbers and enums as 32-bit ints.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Embedded copy of Outlook's Attachment. Only these members are callable.
    /// </summary>
    [ComImport()]
    [Guid("00063007-0000-0000-C000-000000000046")]
    public interface Attachment {
        /// <summary>
        /// DisplayName uses dispatch ID 12289, the same number AddressEntry.Name and Recipient.Name
        /// use; dispatch IDs are looked up per interface, so the repeat does not clash.
        /// </summary>
        [DispId(12289)]
        string DisplayName {
            // The get and set accessors carry the property's own DispId, so reading and writing
            // reach the same Outlook member.
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12289)]
            get;
            // The [In] marks the new name as sent to Outlook only, with nothing marshalled back
            // into the managed string.
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12289)]
            set;
        }
 
        /// <summary>
        /// FileName is read-only here. Only DisplayName can be set.
        /// </summary>
        [DispId(14084)]
        string FileName {
            // FileName has no set accessor, so code that assigns it does not compile.
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(14084)]
            get;
        }
        
        /// <summary>
        /// Index counts from 1 and is the value Attachments.Remove expects.
        /// </summary>
        [DispId(91)]
        int Index {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(91)]
            get;
        }

        /// <summary>
        /// PathName is read-only and comes back as a BSTR.
        /// </summary>
        [DispId(14088)]
        string PathName {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(14088)]
            get;
        }
        
        /// <summary>
        /// Check Type before treating the attachment as a plain file.
        /// </summary>
        [DispId(14085)]
        Microsoft.Office.Interop.Outlook.OlAttachmentType Type {
            // The enum is marshalled as I4, so Outlook's value arrives as the enum's underlying
            // 32-bit int.
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(14085)]
            get;
        }
        
        /// <summary>
        /// Path must include the file name, not just a folder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(104)]
        void SaveAsFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// PropertyAccessor shares dispatch ID 64253 with the PropertyAccessor of AddressEntry and
        /// Recipient, and is returned as an interface pointer.
        /// </summary>
        [DispId(64253)]
        Microsoft.Office.Interop.Outlook.PropertyAccessor PropertyAccessor {
            [DispId(64253)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Size is in bytes, as a 32-bit int.
        /// </summary>
        [DispId(64489)]
        int Size {
            [DispId(64489)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
