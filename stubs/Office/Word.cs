// Stand-in for the Office interop assemblies: the Word types and members that WellaVia uses.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// These enums declare no members here, unlike Word's own (WdColor, for one, names colours such
    /// as wdColorAutomatic), so code built against this stub can get values only by casting
    /// numbers.
    /// </summary>
    public enum WdColor { }
    public enum WdUnderline { }
    public enum WdParagraphAlignment { }
    public enum WdCellVerticalAlignment { }
    public enum WdAutoFitBehavior { }

    public interface _Application { Selection Selection { get; } }
    public interface Application : _Application { }

    public interface _Document
    {
        Application Application { get; }
        Hyperlinks Hyperlinks { get; }
        Tables Tables { get; }
    }

    public interface Document : _Document { }

    public interface Selection
    {
        Range Range { get; }
        void SetRange(int Start, int End);
        void TypeText(string Text);
    }

    public interface Range
    {
        Hyperlinks Hyperlinks { get; }
        Font Font { get; }
        string Text { get; set; }
        int End { get; }
        Find Find { get; }
        ParagraphFormat ParagraphFormat { get; }
        void Select();
    }

    public interface Hyperlinks
    {
        Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target);
    }

    public interface Hyperlink
    {
        string Address { get; set; }
        string TextToDisplay { get; set; }
        Range Range { get; }
    }

    // ComImport lets callers pass Type.Missing to the ref parameters without "ref".
    [ComImport, Guid("0002094D-0000-0000-C000-000000000046")]
    public interface Tables
    {
        Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior);
    }

    public interface Table
    {
        string ID { get; set; }
        string Title { get; set; }
        Borders Borders { get; }
        Range Range { get; }
        Cell Cell(int Row, int Column);
        void AutoFitBehavior(WdAutoFitBehavior Behavior);
    }

    public interface Cell
    {
        Range Range { get; }
        Shading Shading { get; }
        bool WordWrap { get; set; }
        float TopPadding { get; set; }
        float BottomPadding { get; set; }
        float LeftPadding { get; set; }
        float RightPadding { get; set; }
        WdCellVerticalAlignment VerticalAlignment { get; set; }
    }

    public interface Borders { int Enable { get; set; } }
    public interface Shading { WdColor BackgroundPatternColor { get; set; } }

    public interface _Font
    {
        WdColor Color { get; set; }
        string Name { get; set; }
        float Size { get; set; }
        int Bold { get; set; }
        WdUnderline Underline { get; set; }
    }

    public interface Font : _Font { }

    public interface _ParagraphFormat { WdParagraphAlignment Alignment { get; set; } }
    public interface ParagraphFormat : _ParagraphFormat { }

    [ComImport, Guid("000209B0-0000-0000-C000-000000000046")]
    public interface Find
    {
        void ClearFormatting();
        bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike,
            ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace,
            ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl);
    }
}
