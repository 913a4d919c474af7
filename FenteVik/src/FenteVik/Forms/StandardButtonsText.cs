namespace FenteVik.Forms
{
    /// <summary>
    /// Texts of the standard dialog buttons.
    /// </summary>
    internal static class StandardButtonsText
    {
        internal static string Abort => "Abort";
    }
}
