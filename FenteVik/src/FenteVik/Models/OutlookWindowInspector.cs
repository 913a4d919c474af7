/*
 * Wraps an Outlook inspector window held by the OutlookItem base, reading its properties, editing
 * its Word body at the cursor, subscribing to its Close event and closing it. Each COM read goes
 * through ExecutionUtils.RetryCOMAction, starting from a default value that is returned unchanged
 * if the action never assigns it. The editing methods all go through WordEditor, which yields null
 * unless IsWordMail reports true, so they do nothing for non-Word inspectors. The editing methods
 * take the document, application, selection and range they use from that Word document and release
 * them before returning.
 */
using System;
using WellaVia.Outlook;
using WellaVia.Word;
using FenteVik.Utils;
using NLog;
namespace FenteVik.Models
{
    public class OutlookWindowInspector : OutlookItem
    {
        public OutlookWindowInspector(WellaVia.Outlook.Inspector item) : base(item) { }
        /// <summary>
        /// Casts the base comItem again on each access rather than caching it, so every member
        /// below goes back to the wrapped object.
        /// </summary>
        private WellaVia.Outlook.Inspector Inspector
        {
            get
            {
                WellaVia.Outlook.Inspector inspector = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    inspector = (WellaVia.Outlook.Inspector)comItem;
                }, "Error getting Inspector", 100, 3);
                return inspector;
            }
        }

        public virtual object CurrentItem
        {
            get
            {
                // Stays null if the wrapped read never assigns, so callers must handle a null
                // item.
                object currentItem = null;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    // Reads CurrentMailItem, so the result is typed only as object and callers
                    // cast it themselves.
                    currentItem = Inspector.CurrentMailItem;
                }, "Error getting current item", 100, 3);
                return currentItem;
            }
        }

        public virtual string Caption
        {
            get
            {
                // Starts as string.Empty, so a caption that could not be read comes back empty,
                // not null.
                string caption = string.Empty;
                ExecutionUtils.RetryCOMAction(() =>
                {
                    caption = Inspector.Caption;
                }, "Error getting Caption", 100, 3);
                return caption;
            }
        }

        public virtual WellaVia.Word.Document WordEditor
        {
            get
            {
                WellaVia.Word.Document doc = null;
                // Without this check no Word document is requested, and every method that inserts
                // content sees null and skips its work.
                if (IsWordMail())
                {
                    ExecutionUtils.RetryCOMAction(() =>
                    {
                        doc = Inspector.WordEditor;
                    }, "Error getting Word Document from Inspector", 100, 3);
                }
                return doc;
            }
        }
        public virtual bool IsWordMail()
        {
            bool isWordMail = false;
            ExecutionUtils.RetryCOMAction(() =>
            {
                isWordMail = Inspector.IsWordMail();
            }, "Error getting IsWordMail", 100, 3);
            return isWordMail;
        }

        public virtual bool AddLinkAtCursorPosition(string url, string linkText)
        {
            try
            {
                WellaVia.Word.Document document = WordEditor;
                // Checks both the wrapper and the COM object inside it, since a wrapper can exist
                // with no underlying document.
                if (document?.GetRaw() != null)
                {
                    WellaVia.Word.Hyperlinks hyperlinks = document.Hyperlinks;
                    WellaVia.Word.Application app = document.Application;
                    WellaVia.Word.Selection selection = app.Selection;
                    WellaVia.Word.Range range = selection.Range;

                    // The hyperlink returned by Add is released at once because nothing here keeps
                    // it, and linkText is passed twice, once for each of two parameters.
                    OutlookUtils.SafelyReleaseObject(hyperlinks.Add(range.GetRaw(), url, null, linkText, linkText, null));

                    // The range, selection, application, hyperlinks collection and document are
                    // then released, each obtained above.
                    OutlookUtils.SafelyReleaseObject(range);
                    OutlookUtils.SafelyReleaseObject(selection);
                    OutlookUtils.SafelyReleaseObject(app);
                    OutlookUtils.SafelyReleaseObject(hyperlinks);
                    OutlookUtils.SafelyReleaseObject(document);
                }
            }
            catch (System.Exception ex)
            {
                logger.Error($"Error Inserting Hyper link {url} : {ex.Message}", ex);
                return false;
            }
            // True whenever no exception is thrown, including when no Word document was available
            // and nothing was inserted.
            return true;
        }

        public virtual WellaVia.Word.Table AddTableAtCursorPosition()
        {
            WellaVia.Word.Table table = null;
            try
            {
                WellaVia.Word.Document document = WordEditor;
                if (document?.GetRaw() != null)
                {
                    WellaVia.Word.Tables tables = document.Tables;
                    WellaVia.Word.Application app = document.Application;
                    WellaVia.Word.Selection selection = app.Selection;
                    WellaVia.Word.Range range = selection.Range;

                    // Passes the wrapped range with the arguments 1 and 2. The new table is not
                    // released here because it is handed back to the caller, who then owns it.
                    table = tables.Add(range, 1, 2);

                    OutlookUtils.SafelyReleaseObject(range);
                    OutlookUtils.SafelyReleaseObject(selection);
                    OutlookUtils.SafelyReleaseObject(app);
                    OutlookUtils.SafelyReleaseObject(tables);
                    OutlookUtils.SafelyReleaseObject(document);
                }
            }
            catch (System.Exception e)
            {
                logger.Error($"Error Inserting Table {e.Message}", e);
            }
            // Null if the inspector is not Word mail, the document is missing, or the insert threw
            // and was logged.
            return table;
        }

        public virtual void AddLineBreakAtCursorPosition()
        {
            try
            {
                WellaVia.Word.Document document = WordEditor;
                if (document?.GetRaw() != null)
                {
                    WellaVia.Word.Application app = document.Application;
                    WellaVia.Word.Selection selection = app.Selection;
                    selection.TypeText("\v"); // \v represents a vertical tab (line break)

                    // Only the document, selection and application were obtained here, so only
                    // those three are released.
                    OutlookUtils.SafelyReleaseObject(document);
                    OutlookUtils.SafelyReleaseObject(selection);
                    OutlookUtils.SafelyReleaseObject(app);
                }
            }
            catch (System.Exception e)
            {
                logger.Error($"Error Inserting Line Break {e.Message}", e);
            }
        }

        public virtual void MoveCursorToNextLineAfterButton(WellaVia.Word.Range buttonRange)
        {
            try
            {
                WellaVia.Word.Document document = WordEditor;
                // Both the document and the caller's range must wrap live COM objects. buttonRange
                // itself is never released here, so the caller keeps ownership of it.
                if (document?.GetRaw() != null && buttonRange?.GetRaw() != null)
                {
                    WellaVia.Word.Application app = document.Application;
                    WellaVia.Word.Selection selection = app.Selection;

                    // Set the selection to the end of the button
                    selection.SetRange(buttonRange.End, buttonRange.End);

                    OutlookUtils.SafelyReleaseObject(selection);
                    OutlookUtils.SafelyReleaseObject(app);
                }
                // Sits outside the if, so the document is also released when buttonRange was null.
                OutlookUtils.SafelyReleaseObject(document);
            }
            catch (System.Exception e)
            {
                logger.Error($"Error Inserting Line Break {e.Message}", e);
            }
        }

        public virtual void AddCloseEventHandler(Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler handler)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // ComAwareEventInfo attaches the handler to the raw interop object returned by
                // GetRaw, not to the wrapper.
                new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event), "Close")
                .AddEventHandler((Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event)Inspector.GetRaw(), handler);
            }, "Error adding CloseEventHandler", 100, 3);
        }

        // Remove event handler for Close event
        public virtual void RemoveCloseEventHandler(Microsoft.Office.Interop.Outlook.InspectorEvents_10_CloseEventHandler handler)
        {
            // Detaches through the same raw-object route, so the handler passed in must be the
            // same delegate instance that was added.
            ExecutionUtils.RetryCOMAction(() =>
            {
                new System.Runtime.InteropServices.ComAwareEventInfo(typeof(Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event), "Close")
                .RemoveEventHandler((Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event)Inspector.GetRaw(), handler);
            }, "Error removing CloseEventHandler", 100, 3);
        }

        // Close the inspector with the provided OlInspectorClose mode
        public virtual void Close(Microsoft.Office.Interop.Outlook.OlInspectorClose saveMode)
        {
            ExecutionUtils.RetryCOMAction(() =>
            {
                // saveMode is passed to Inspector.Close unchanged.
                Inspector.Close(saveMode);
            }, "Error calling Inspector.Close", 100, 3);
        }
    }
}
