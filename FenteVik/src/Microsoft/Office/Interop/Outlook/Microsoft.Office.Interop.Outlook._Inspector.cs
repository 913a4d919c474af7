/*
 * Declares the Inspector members OutlookWindowInspector uses: CurrentItem, Close, IsWordMail,
 * WordEditor and Caption, each with its DispId.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Runtime.InteropServices;
    
    [ComImport()]
    [Guid("00063005-0000-0000-C000-000000000046")]
    public interface _Inspector {
        /// <summary>
        /// The item comes back as IDispatch typed object, so it has no specific item type until the
        /// caller casts it.
        /// </summary>
        [DispId(8450)]
        object CurrentItem {
            [DispId(8450)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// SaveMode is an OlInspectorClose value that tells Outlook how to treat unsaved changes
        /// when the window closes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(8451)]
        void Close([In()] Microsoft.Office.Interop.Outlook.OlInspectorClose SaveMode);

        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.VariantBool)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [DispId(8453)]
        bool IsWordMail();

        /// <summary>
        /// Declared dynamic and marshalled as IDispatch. OutlookWindowInspector casts it to a Word
        /// Document only after IsWordMail returns true.
        /// </summary>
        [DispId(8463)]
        dynamic WordEditor {
            [DispId(8463)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Caption crosses as a BSTR and arrives as a managed string.
        /// </summary>
        [DispId(8465)]
        string Caption {
            [DispId(8465)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
