/*
 * Wraps one Outlook Inspector window behind virtual members that read it, edit its body and close
 * it. Property reads, event wiring and Close each run inside Utils.ExecutionUtils.RetryCOMAction
 * with a message naming the step, and each of them reaches the window through the private
 * Inspector property. The four editing helpers instead use their own try/catch and log through
 * logger. All four start from WordEditor, which yields a document only when IsWordMail is true, so
 * on a non-Word window they do nothing. Insertions happen at the Word application's current
 * Selection, so MoveCursorToNextLineAfterButton has to run before any insert that should land
 * after a given range.
 */
using System;

namespace FenteVik.Models
{
    /// <summary>
    /// Every public member is virtual, so a subclass can override any of them.
    /// </summary>
    public class OutlookWindowInspector : OutlookItem
    {
        public OutlookWindowInspector(Microsoft.Office.Interop.Outlook.Inspector item) : base(item)
        {
        }

        /// <summary>
        /// Casts comItem from the OutlookItem base to Inspector on each access. If the action never
        /// assigns it, this returns the initial null.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Inspector Inspector
        {
            get
            {
                Microsoft.Office.Interop.Outlook.Inspector inspector = null;
                Utils.ExecutionUtils.RetryCOMAction(() =>
                {
                    inspector = (Microsoft.Office.Interop.Outlook.Inspector)comItem;
                }, "Error getting Inspector");
                return inspector;
            }
        }

        /// <summary>
        /// Returns the shown item as an untyped object, so callers must cast it. The read nests two
        /// RetryCOMAction calls, one here and one inside Inspector, and null comes back if nothing
        /// was assigned.
        /// </summary>
        public virtual object CurrentItem
        {
            get
            {
                object currentItem = null;
                Utils.ExecutionUtils.RetryCOMAction(() =>
                {
                    currentItem = Inspector.CurrentItem;
                }, "Error getting current item");
                return currentItem;
            }
        }

        /// <summary>
        /// Defaults to an empty string, not null, so callers can use the result without a null
        /// check.
        /// </summary>
        public virtual string Caption
        {
            get
            {
                string caption = string.Empty;
                Utils.ExecutionUtils.RetryCOMAction(() =>
                {
                    caption = Inspector.Caption;
                }, "Error getting Caption");
                return caption;
            }
        }

        /// <summary>
        /// Returns null unless IsWordMail reports true, and only then asks the Inspector for its
        /// editor and casts it to a Word Document. Each access makes a fresh COM call, and the
        /// editing methods release the document they got once their work is done.
        /// </summary>
        public virtual Microsoft.Office.Interop.Word.Document WordEditor
        {
            get
            {
                Microsoft.Office.Interop.Word.Document doc = null;
                if (IsWordMail())
                {
                    Utils.ExecutionUtils.RetryCOMAction(() =>
                    {
                        doc = (Microsoft.Office.Interop.Word.Document)Inspector.WordEditor;
                    }, "Error getting Word Document from Inspector");
                }
                return doc;
            }
        }

        /// <summary>
        /// Stays false when the action does not assign a value, so a failed read makes WordEditor
        /// return null.
        /// </summary>
        public virtual bool IsWordMail()
        {
            bool isWordMail = false;
            Utils.ExecutionUtils.RetryCOMAction(() =>
            {
                isWordMail = Inspector.IsWordMail();
            }, "Error getting IsWordMail");
            return isWordMail;
        }

        /// <summary>
        /// Returns false only when an exception is caught and logged. It also returns true when
        /// there is no Word editor and nothing was inserted.
        /// </summary>
        public virtual bool AddLinkAtCursorPosition(string url, string linkText)
        {
            try
            {
                var editor = WordEditor;
                if (editor != null)
                {
                    var links = editor.Hyperlinks;
                    var range = editor.Application.Selection.Range;
                    // Hyperlinks.Add takes its optional arguments by ref as objects, so each value
                    // is boxed into a local first. linkText fills the third and fourth of them,
                    // and the other two are passed as null.
                    object address = url;
                    object subAddress = null;
                    object extraInfo = linkText;
                    object screenTip = linkText;
                    object target = null;
                    links.Add(range, ref address, ref subAddress, ref extraInfo, ref screenTip, ref target);
                    Utils.OutlookUtils.SafelyReleaseObject(editor);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Error Inserting Hyper link {url} : {ex.Message}", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts a table of one row and two columns at the selection. The two trailing arguments
        /// are passed as Type.Missing so Word applies its defaults. The result is null when the
        /// window is not Word mail or when Tables.Add throws.
        /// </summary>
        public virtual Microsoft.Office.Interop.Word.Table AddTableAtCursorPosition()
        {
            Microsoft.Office.Interop.Word.Table table = null;
            try
            {
                var editor = WordEditor;
                if (editor != null)
                {
                    var tables = editor.Tables;
                    var range = editor.Application.Selection.Range;
                    var rows = 1;
                    var columns = 2;
                    table = tables.Add(range, rows, columns, System.Type.Missing, System.Type.Missing);
                    Utils.OutlookUtils.SafelyReleaseObject(editor);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Error Inserting Table {ex.Message}", ex);
            }

            return table;
        }

        /// <summary>
        /// Typing "\v", a vertical tab, makes Word add a manual line break inside the current
        /// paragraph instead of starting a new paragraph.
        /// </summary>
        public virtual void AddLineBreakAtCursorPosition()
        {
            try
            {
                var editor = WordEditor;
                if (editor != null)
                {
                    editor.Application.Selection.TypeText("\v");
                    Utils.OutlookUtils.SafelyReleaseObject(editor);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Error Inserting Line Break {ex.Message}", ex);
            }
        }
        /// <summary>
        /// Collapses the selection to an empty range at buttonRange.End, so the next insert lands
        /// right after that range. A null range does nothing.
        /// </summary>
        public virtual void MoveCursorToNextLineAfterButton(Microsoft.Office.Interop.Word.Range buttonRange)
        {
            try
            {
                var editor = WordEditor;
                if (editor != null && buttonRange != null)
                {
                    editor.Application.Selection.SetRange(buttonRange.End, buttonRange.End);
                    Utils.OutlookUtils.SafelyReleaseObject(editor);
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Error Inserting Line Break {ex.Message}", ex);
            }
        }
        /// <summary>
        /// Uses ComAwareEventInfo on the Close event of InspectorEvents_10_Event to attach the
        /// handler to the COM event source.
        /// </summary>
        public virtual void AddCloseEventHandler(Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler handler)
        {
            Utils.ExecutionUtils.RetryCOMAction(() =>
            {
                var inspectorEvents = Inspector;
                System.Runtime.InteropServices.ComAwareEventInfo events = new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event), "Close");
                events.AddEventHandler(inspectorEvents, handler);
            }, "Error adding CloseEventHandler");
        }

        /// <summary>
        /// Detaching needs the same delegate instance that was passed to AddCloseEventHandler.
        /// </summary>
        public virtual void RemoveCloseEventHandler(Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler handler)
        {
            Utils.ExecutionUtils.RetryCOMAction(() =>
            {
                var inspectorEvents = Inspector;
                System.Runtime.InteropServices.ComAwareEventInfo events = new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event), "Close");
                events.RemoveEventHandler(inspectorEvents, handler);
            }, "Error removing CloseEventHandler");
        }

        public virtual void Close(Microsoft.Office.Interop.Outlook.OlInspectorClose saveMode)
        {
            // The cast selects the Close method declared on _Inspector (DispId 8451). saveMode is
            // passed through unchanged.
            Utils.ExecutionUtils.RetryCOMAction(() =>
            {
                ((Microsoft.Office.Interop.Outlook._Inspector)Inspector).Close(saveMode);
            }, "Error calling Inspector.Close");
        }
    }
}
