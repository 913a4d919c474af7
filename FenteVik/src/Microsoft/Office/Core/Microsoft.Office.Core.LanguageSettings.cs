namespace Microsoft.Office.Core {
    using System.Runtime.InteropServices;

    /// <summary>
    /// get_LanguageID is the accessor of the COM property LanguageID. Given an MsoAppLanguageID, it
    /// returns that setting's locale ID as a 32-bit int.
    /// </summary>
    [ComImport()]
    [Guid("000C0353-0000-0000-C000-000000000046")]
    public interface LanguageSettings : _IMsoDispObj {
        [DispId(1)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        int get_LanguageID([In] MsoAppLanguageID Id);
    }
}
