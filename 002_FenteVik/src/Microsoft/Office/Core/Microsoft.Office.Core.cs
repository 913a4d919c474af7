using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Embedded COM interop type (TypeIdentifier); the Guid must match the host's IRibbonUI
    /// interface, or the cast from the host object fails.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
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
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoAppLanguageID")]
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
    [TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.RibbonControlSize")]
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular,
        RibbonControlSizeLarge
    }
}
