/*
 * Declares the folder members that are read. Items and StoreID carry DispIds, while EntryID,
 * FolderPath, Folders, Name and DefaultItemType are plain get-only properties.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Outlook's MAPIFolder, with the members that WellaVia and FenteVik read.
    /// </summary>
    [ComImport()]
    [Guid("00063006-0000-0000-C000-000000000046")]
    public interface MAPIFolder {
        /// <summary>
        /// Returns the folder's contents as an Items collection, marshalled as an interface.
        /// </summary>
        [DispId(12544)]
        Microsoft.Office.Interop.Outlook.Items Items {
            [DispId(12544)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// StoreID, paired with EntryID below, identifies the folder within its message store.
        /// </summary>
        [DispId(12552)]
        string StoreID {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [DispId(12552)]
            get;
        }

        string EntryID { get; }
        string FolderPath { get; }
        Microsoft.Office.Interop.Outlook.Folders Folders { get; }
        string Name { get; }
        Microsoft.Office.Interop.Outlook.OlItemType DefaultItemType { get; }
    }
}
