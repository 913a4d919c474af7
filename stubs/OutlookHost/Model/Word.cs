// Part of the stand-in Outlook: the minimal Word document an inspector edits the mail body with. Positions index into
// the mail's plain-text body; every edit is written back into the mail's HTMLBody.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using W = Microsoft.Office.Interop.Word;

namespace OutlookHost.Model
{
    public class WordDocument : W.Document
    {
        readonly MailItem mail;
        readonly List<WeakReference<WordRange>> ranges = new List<WeakReference<WordRange>>();
        int tables;

        internal WordDocument(MailItem mail)
        {
            this.mail = mail;
            Selection = new WordSelection(this);
            Application = new WordApplication(Selection);
            Hyperlinks = new WordHyperlinks(this);
            Tables = new WordTables(this);
        }

        public WordSelection Selection { get; }
        public W.Application Application { get; }
        public W.Hyperlinks Hyperlinks { get; }
        public W.Tables Tables { get; }
        public string Text => Map.Text;

        internal string Html { get => mail.HTMLBody; set => mail.HTMLBody = value; }
        internal HtmlText.Map Map => HtmlText.Parse(mail.HTMLBody);
        internal int Clamp(int p) => Math.Max(0, Math.Min(p, Map.Text.Length));

        internal WordRange NewRange(int start, int end)
        {
            var r = new WordRange(this, start, end);
            ranges.RemoveAll(w => !w.TryGetTarget(out _));
            ranges.Add(new WeakReference<WordRange>(r));
            return r;
        }

        /// <summary>Replaces the text [start,end) by an HTML fragment; returns the text position just after it.</summary>
        internal int Replace(int start, int end, string fragment)
        {
            var m = Map;
            start = Clamp(start);
            end = Math.Max(start, Clamp(end));
            var html = new StringBuilder(mail.HTMLBody);
            int at = m.HtmlAt(start);
            for (int i = end - 1; i >= start; i--) if (m.Len[i] > 0) html.Remove(m.Pos[i], m.Len[i]);
            html.Insert(at, fragment);
            Html = html.ToString();
            int added = Map.Text.Length - (m.Text.Length - (end - start));
            // Live ranges follow the edit as in Word: before it they stay, after it they move, inside it they end up after the new text.
            int Adj(int x, bool growingStart) =>
                x < start || x == start && (start < end || !growingStart) ? x : x >= end ? x + added - (end - start) : start + added;
            foreach (var w in ranges)
                if (w.TryGetTarget(out var r)) { bool grow = r.Start < r.End; r.Start = Adj(r.Start, grow); r.End = Adj(r.End, false); }
            return Map.TextAt(at + fragment.Length);
        }

        /// <summary>Puts open/close tags around the text [start,end) (formatting; the text stays the same).</summary>
        internal void Wrap(int start, int end, string open, string close)
        {
            if (end <= start) return;
            var m = Map;
            Html = new StringBuilder(Html).Insert(m.HtmlAfter(end), close).Insert(m.HtmlAt(start), open).ToString();
        }

        internal string NewTableId()
        {
            string id;
            do id = "Table" + ++tables; while (Html.IndexOf("id=\"" + id + "\"", StringComparison.OrdinalIgnoreCase) >= 0);
            return id;
        }
    }

    public class WordApplication : W.Application
    {
        internal WordApplication(W.Selection selection) => Selection = selection;
        public W.Selection Selection { get; }
    }

    public class WordSelection : W.Selection
    {
        readonly WordDocument doc;
        readonly WordRange r;

        internal WordSelection(WordDocument doc)
        {
            this.doc = doc;
            r = doc.NewRange(0, 0);
        }

        public int Start => r.Start;
        public int End => r.End;
        public W.Range Range => doc.NewRange(r.Start, r.End);

        public void SetRange(int Start, int End)
        {
            r.Start = doc.Clamp(Start);
            r.End = Math.Max(r.Start, doc.Clamp(End));
        }

        /// <summary>Replaces the selection by the text and puts the cursor after it ("\v", "\r", "\n" make line breaks).</summary>
        public void TypeText(string Text)
        {
            r.End = r.Start = doc.Replace(r.Start, r.End, HtmlText.Escape(Text ?? ""));
        }
    }

    public class WordRange : W.Range
    {
        WordFont font;
        WordParagraphFormat paragraph;
        WordFind find;

        internal WordRange(WordDocument doc, int start, int end)
        {
            Doc = doc;
            Start = start;
            End = end;
        }

        internal WordDocument Doc { get; }
        public int Start { get; internal set; }
        public int End { get; internal set; }
        public W.Hyperlinks Hyperlinks => Doc.Hyperlinks;
        public W.Font Font => font ?? (font = new WordFont(this));
        public W.ParagraphFormat ParagraphFormat => paragraph ?? (paragraph = new WordParagraphFormat(this));
        public W.Find Find => find ?? (find = new WordFind(this));

        public string Text
        {
            get { var t = Doc.Map.Text; int s = Math.Min(Start, t.Length); return t.Substring(s, Math.Min(Math.Max(End, s), t.Length) - s); }
            set => End = Doc.Replace(Start, End, HtmlText.Escape(value ?? ""));
        }

        public void Select() => Doc.Selection.SetRange(Start, End);
        internal void Span(string css) => Doc.Wrap(Start, End, "<span style=\"" + WebUtility.HtmlEncode(css) + "\">", "</span>");
    }

    public class WordFont : W.Font
    {
        readonly WordRange r;
        /// <summary>
        /// The getters return the last value set through this Font object, or these fixed defaults,
        /// not the formatting of the text. Word reads the formatting from the range.
        /// </summary>
        W.WdColor color = (W.WdColor)(-16777216);
        string name = "Calibri";
        float size = 11;
        int bold;
        W.WdUnderline underline;
        internal WordFont(WordRange r) => this.r = r;

        public W.WdColor Color { get => color; set { color = value; r.Span("color:" + HtmlText.Css((int)value)); } }
        public string Name { get => name; set { name = value; r.Span("font-family:'" + value + "'"); } }
        public float Size { get => size; set { size = value; r.Span("font-size:" + value.ToString(CultureInfo.InvariantCulture) + "pt"); } }
        public int Bold { get => bold; set { bold = value; r.Span("font-weight:" + (value != 0 ? "bold" : "normal")); } }
        public W.WdUnderline Underline { get => underline; set { underline = value; r.Span("text-decoration:" + ((int)value != 0 ? "underline" : "none")); } }
    }

    public class WordParagraphFormat : W.ParagraphFormat
    {
        static readonly string[] Names = { "left", "center", "right", "justify" };
        readonly WordRange r;
        W.WdParagraphAlignment alignment;
        internal WordParagraphFormat(WordRange r) => this.r = r;

        public W.WdParagraphAlignment Alignment
        {
            get => alignment;
            // Word aligns whole paragraphs, but this only makes the range itself a block. Only
            // four CSS names exist, picked by the value's low two bits, so 4 maps to "left" again.
            set { alignment = value; r.Span("display:block;text-align:" + Names[(int)value & 3]); }
        }
    }

    public class WordFind : W.Find
    {
        readonly WordRange r;
        internal WordFind(WordRange r) => this.r = r;

        // Formatting criteria are not modelled, so there are none to clear.
        public void ClearFormatting() { }

        /// <summary>Finds FindText in the range (to the end when collapsed); the range becomes the match. Replace 1 = one, 2 = all.</summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike,
            ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace,
            ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            // MatchWholeWord, MatchWildcards, MatchSoundsLike, MatchAllWordForms, Forward, Wrap,
            // Format and the script options are ignored. The search always runs forward and stops
            // at the end of the range or text, where Word honours each of these options.
            string what = HostUtil.Given(FindText) ? FindText.ToString() : "", with = HostUtil.Given(ReplaceWith) ? ReplaceWith.ToString() : null;
            if (what.Length == 0) return false;
            var comparison = HostUtil.Given(MatchCase) && Convert.ToBoolean(MatchCase) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int mode = HostUtil.Given(Replace) && with != null ? Convert.ToInt32(Replace) : 0;
            bool bounded = r.End > r.Start, found = false;
            int from = r.Start, to = r.End;
            while (true)
            {
                var text = r.Doc.Map.Text;
                int limit = bounded ? Math.Min(to, text.Length) : text.Length;
                int i = from <= limit ? text.IndexOf(what, from, limit - from, comparison) : -1;
                if (i < 0) return found;
                found = true;
                r.Start = i;
                r.End = i + what.Length;
                if (mode == 0) return true;
                r.Text = with;
                if (mode == 1) return true;
                to += r.End - r.Start - what.Length;
                from = r.End;
            }
        }
    }

    public class WordHyperlinks : W.Hyperlinks
    {
        readonly WordDocument doc;
        internal WordHyperlinks(WordDocument doc) => this.doc = doc;

        /// <summary>Puts an &lt;a href&gt; in place of the anchor range; a cursor inside the anchor moves after the link.</summary>
        public W.Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
        {
            // Word also accepts a Shape as the anchor, but here anything other than this stub's
            // range throws.
            var at = Anchor as WordRange ?? throw HostUtil.Err("The anchor must be a Range.");
            string address = HostUtil.Given(Address) ? Address.ToString() : "", sub = HostUtil.Given(SubAddress) ? SubAddress.ToString() : "";
            string href = address + (sub.Length > 0 ? "#" + sub : ""), anchorText = at.Text;
            string text = HostUtil.Given(TextToDisplay) && TextToDisplay.ToString().Length > 0 ? TextToDisplay.ToString() : anchorText.Length > 0 ? anchorText : href;
            string tags = "<a href=\"" + WebUtility.HtmlEncode(href) + "\""
                + (HostUtil.Given(ScreenTip) ? " title=\"" + WebUtility.HtmlEncode(ScreenTip.ToString()) + "\"" : "")
                + (HostUtil.Given(Target) ? " target=\"" + WebUtility.HtmlEncode(Target.ToString()) + "\"" : "") + ">";
            var selection = doc.Selection;
            bool moveCursor = selection.Start >= at.Start && selection.End <= at.End;
            int start = at.Start, end = doc.Replace(at.Start, at.End, tags + HtmlText.Escape(text) + "</a>");
            if (moveCursor) selection.SetRange(end, end);
            return new WordHyperlink(doc, doc.NewRange(start, end), address, text);
        }
    }

    public class WordHyperlink : W.Hyperlink
    {
        readonly WordDocument doc;
        readonly WordRange range;
        string address, text;

        internal WordHyperlink(WordDocument doc, WordRange range, string address, string text)
        {
            this.doc = doc;
            this.range = range;
            this.address = address;
            this.text = text;
        }

        public W.Range Range => range;
        public string Address { get => address; set { address = value; doc.Html = HtmlText.SetAttr(doc.Html, Tag, "href", value); } }
        public string TextToDisplay { get => text; set { text = value; range.Text = value; } }
        int Tag => doc.Html.LastIndexOf("<a ", doc.Map.HtmlAt(range.Start), StringComparison.OrdinalIgnoreCase);
    }

    public class WordTables : W.Tables
    {
        readonly WordDocument doc;
        internal WordTables(WordDocument doc) => this.doc = doc;

        /// <summary>Puts a bordered &lt;table&gt; with empty cells in place of the range.</summary>
        public W.Table Add(W.Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            // DefaultTableBehavior is ignored, and the table always gets a border of 1 with no
            // spacing or padding, whatever Word's default table style would give.
            var at = (WordRange)Range;
            string id = doc.NewTableId();
            var sb = new StringBuilder("<table id=\"" + id + "\" data-host-id=\"" + id + "\" border=\"1\" cellspacing=\"0\" cellpadding=\"0\">");
            for (int r = 0; r < NumRows; r++)
            {
                sb.Append("<tr>");
                for (int c = 0; c < NumColumns; c++) sb.Append("<td></td>");
                sb.Append("</tr>");
            }
            doc.Replace(at.Start, at.End, sb.Append("</table>").ToString());
            var table = new WordTable(doc, id);
            if (HostUtil.Given(AutoFitBehavior)) table.AutoFitBehavior((W.WdAutoFitBehavior)Convert.ToInt32(AutoFitBehavior));
            return table;
        }
    }

    /// <summary>A table in the mail's HTML, found by the host's own data-host-id attribute, which setting ID leaves as it is.</summary>
    public class WordTable : W.Table
    {
        readonly Dictionary<(int, int), WordCell> cells = new Dictionary<(int, int), WordCell>();
        readonly string mark;
        string id, title;

        internal WordTable(WordDocument doc, string id)
        {
            Doc = doc;
            this.id = mark = id;
            Borders = new WordBorders(this);
        }

        internal WordDocument Doc { get; }
        public string ID { get => id; set { Doc.Html = HtmlText.SetAttr(Doc.Html, TagIndex, "id", value); id = value; } }
        public string Title { get => title; set { Doc.Html = HtmlText.SetAttr(Doc.Html, TagIndex, "title", value); title = value; } }
        public W.Borders Borders { get; }

        public W.Range Range
        {
            get
            {
                int t = TagIndex, e = Doc.Html.IndexOf("</table>", t, StringComparison.OrdinalIgnoreCase);
                var m = Doc.Map;
                return Doc.NewRange(m.TextAt(t), e < 0 ? m.Text.Length : m.TextAt(e + 8));
            }
        }

        public W.Cell Cell(int Row, int Column)
        {
            if (!cells.TryGetValue((Row, Column), out var c))
            {
                CellTag(Row, Column);
                cells[(Row, Column)] = c = new WordCell(this, Row, Column);
            }
            return c;
        }

        /// <summary>
        /// Fit-to-window (2) gives a width of 100%. Fixed and fit-to-content both give "auto", so
        /// unlike Word, no fixed column widths are ever set.
        /// </summary>
        public void AutoFitBehavior(W.WdAutoFitBehavior Behavior) =>
            Doc.Html = HtmlText.SetStyle(Doc.Html, TagIndex, "width", (int)Behavior == 2 ? "100%" : "auto");

        internal int TagIndex
        {
            get
            {
                var m = Regex.Match(Doc.Html, "<table\\b[^>]*\\sdata-host-id=\"" + Regex.Escape(mark) + "\"", RegexOptions.IgnoreCase);
                return m.Success ? m.Index : throw HostUtil.Err("The table is no longer in the document.");
            }
        }

        /// <summary>Index of the &lt;td&gt; tag of the cell (1-based row and column).</summary>
        internal int CellTag(int row, int column)
        {
            string html = Doc.Html;
            int i = TagIndex, end = html.IndexOf("</table>", i, StringComparison.OrdinalIgnoreCase);
            for (int r = 0; r < row; r++) i = Next(html, "<tr", i + 1, end);
            int rowEnd = html.IndexOf("</tr", i, StringComparison.OrdinalIgnoreCase);
            for (int c = 0; c < column; c++) i = Next(html, "<td", i + 1, rowEnd < 0 ? end : rowEnd);
            return i;
        }

        static int Next(string html, string tag, int from, int limit)
        {
            var m = new Regex(tag + "[\\s>]", RegexOptions.IgnoreCase).Match(html, from);
            return m.Success && (limit < 0 || m.Index < limit) ? m.Index : throw HostUtil.Err("The requested member of the collection does not exist.");
        }
    }

    public class WordCell : W.Cell
    {
        readonly WordTable table;
        readonly int row, column;
        bool wrap = true;
        float top, bottom, left, right;
        W.WdCellVerticalAlignment alignment;

        internal WordCell(WordTable table, int row, int column)
        {
            this.table = table;
            this.row = row;
            this.column = column;
            Shading = new WordShading(this);
        }

        public W.Range Range
        {
            get
            {
                string html = table.Doc.Html;
                int s = html.IndexOf('>', table.CellTag(row, column)) + 1, e = html.IndexOf("</td", s, StringComparison.OrdinalIgnoreCase);
                var m = table.Doc.Map;
                return table.Doc.NewRange(m.TextAt(s), m.TextAt(e));
            }
        }

        public W.Shading Shading { get; }
        public bool WordWrap { get => wrap; set { wrap = value; Style("white-space", value ? "normal" : "nowrap"); } }
        public float TopPadding { get => top; set { top = value; Style("padding-top", Pt(value)); } }
        public float BottomPadding { get => bottom; set { bottom = value; Style("padding-bottom", Pt(value)); } }
        public float LeftPadding { get => left; set { left = value; Style("padding-left", Pt(value)); } }
        public float RightPadding { get => right; set { right = value; Style("padding-right", Pt(value)); } }

        // wdCellAlignVerticalTop 0, Center 1, Bottom 3.
        public W.WdCellVerticalAlignment VerticalAlignment
        {
            get => alignment;
            set { alignment = value; Style("vertical-align", (int)value == 1 ? "middle" : (int)value == 3 ? "bottom" : "top"); }
        }

        internal void Style(string property, string value) => table.Doc.Html = HtmlText.SetStyle(table.Doc.Html, table.CellTag(row, column), property, value);
        static string Pt(float v) => v.ToString(CultureInfo.InvariantCulture) + "pt";
    }

    public class WordShading : W.Shading
    {
        readonly WordCell cell;
        W.WdColor color = (W.WdColor)(-16777216);
        internal WordShading(WordCell cell) => this.cell = cell;
        public W.WdColor BackgroundPatternColor { get => color; set { color = value; cell.Style("background", HtmlText.Css((int)value)); } }
    }

    public class WordBorders : W.Borders
    {
        readonly WordTable table;
        int enable = 1;
        internal WordBorders(WordTable table) => this.table = table;
        /// <summary>
        /// Word's Enable applies a line style to each border of the table. Here it only sets the
        /// table's HTML border attribute to 1 or 0.
        /// </summary>
        public int Enable { get => enable; set { enable = value; table.Doc.Html = HtmlText.SetAttr(table.Doc.Html, table.TagIndex, "border", value != 0 ? "1" : "0"); } }
    }
}
