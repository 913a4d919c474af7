using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office's IRibbonUI, compiled into the interop stand-in assembly; the host's ribbon object
    /// implements it.
    /// </summary>
    [ComImport]
    [Guid("000C03A7-0000-0000-C000-000000000046")]
    public interface IRibbonUI
    {
        /// <summary>
        /// Invalidate makes the host re-query all ribbon control callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Invalidate();
    }

    /// <summary>
    /// Only the members used here are declared; values follow on from msoLanguageIDInstall = 1, so
    /// msoLanguageIDUI is 2.
    /// </summary>
    public enum MsoAppLanguageID
    {
        msoLanguageIDInstall = 1,
        msoLanguageIDUI,
        msoLanguageIDHelp,
        msoLanguageIDExeMode,
        msoLanguageIDUIPrevious
    }

    /// <summary>
    /// Values start at 0: Regular is 0 and Large is 1, matching the host's enum.
    /// </summary>
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular,
        RibbonControlSizeLarge
    }
}
