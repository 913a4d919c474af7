namespace Microsoft.Office.Core {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The indexer maps to the COM member LanguageID. Given an MsoAppLanguageID, it returns that
    /// setting's locale ID as a 32-bit int.
    /// </summary>
    [ComImport()]
    [Guid("000C0353-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface LanguageSettings : _IMsoDispObj {
        [System.Runtime.CompilerServices.IndexerName("LanguageID")]
        [DispId(1)]
        int this[[In] MsoAppLanguageID Id] {
            [DispId(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
