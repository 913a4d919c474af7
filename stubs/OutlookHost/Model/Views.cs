// Part of the stand-in Outlook: the explorer and inspector window objects (UI-free; the forms drive them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OL = Microsoft.Office.Interop.Outlook;

namespace OutlookHost.Model
{
    public class Explorer : OL.Explorer, IWin32Window
    {
        readonly OutlookApplication app;
        OL.ExplorerEvents_10_CloseEventHandler close;

        internal Explorer(OutlookApplication app, Folder folder)
        {
            this.app = app;
            CurrentFolder = folder;
        }

        public Folder CurrentFolder { get; set; }
        public string Caption => CurrentFolder.Name + " - " + CurrentFolder.Store.DisplayName + " - Outlook";
        public Selection Selection { get; private set; } = new Selection(new MailItem[0]);
        public MailItem InlineResponseItem { get; private set; }
        /// <summary>The form that shows this window (set by the host); the window's handle is the form's.</summary>
        public IWin32Window Window { get; set; }
        public IntPtr Handle => Window?.Handle ?? IntPtr.Zero;
        OL.Selection OL._Explorer.Selection => Selection;

        public void Activate() => app.Activate(this);

        public void Close()
        {
            close?.Invoke();
            app.Explorers.List.Remove(this);
            app.Windows.Remove(this);
        }

        // Host-facing: the mail list selection and the reading pane's inline response.
        public void Select(params MailItem[] items)
        {
            Selection = new Selection(items);
            SelectionChange?.Invoke();
        }

        public void StartInlineResponse(MailItem item)
        {
            InlineResponseItem = item;
            InlineResponse?.Invoke(item);
        }

        public void EndInlineResponse()
        {
            if (InlineResponseItem == null) return;
            InlineResponseItem = null;
            InlineResponseClose?.Invoke();
        }

        public event OL.ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event OL.ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
        public event OL.ExplorerEvents_10_InlineResponseCloseEventHandler InlineResponseClose;
        event OL.ExplorerEvents_10_CloseEventHandler OL.ExplorerEvents_10_Event.Close { add => close += value; remove => close -= value; }
    }

    public class Selection : OL.Selection
    {
        readonly List<MailItem> list;
        internal Selection(IEnumerable<MailItem> items) => list = items.ToList();
        public int Count => list.Count;
        public object this[object Index] => HostUtil.At(list, Index, m => m.Subject);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Inspector : OL.Inspector, IWin32Window
    {
        readonly OutlookApplication app;
        OL.InspectorEvents_10_CloseEventHandler close;
        WordDocument editor;

        internal Inspector(OutlookApplication app, MailItem item)
        {
            this.app = app;
            Item = item;
        }

        public MailItem Item { get; }
        public IWin32Window Window { get; set; }
        public IntPtr Handle => Window?.Handle ?? IntPtr.Zero;
        public object CurrentItem => Item;
        /// <summary>
        /// Any format other than plain text is shown as HTML, so rich-text items also get "HTML".
        /// </summary>
        public string Caption => (Item.Subject.Length > 0 ? Item.Subject : "Untitled") + " - Message ("
            + (Item.BodyFormat == OL.OlBodyFormat.olFormatPlain ? "Plain Text" : "HTML") + ")";
        /// <summary>
        /// Only HTML mail counts as Word mail in this stub, so plain-text and rich-text items get
        /// no WordEditor. Current Outlook edits every body format with Word.
        /// </summary>
        public bool IsWordMail() => Item.BodyFormat == OL.OlBodyFormat.olFormatHTML;
        /// <summary>The Word document over the mail's body (the same one for the inspector's life), for HTML mail.</summary>
        public object WordEditor => IsWordMail() ? editor ?? (editor = new WordDocument(Item)) : null;
        public void Activate() => app.Activate(this);
        public void Close(OL.OlInspectorClose SaveMode) => app.CloseInspector(this, SaveMode);

        internal void Remove()
        {
            close?.Invoke();
            app.Inspectors.List.Remove(this);
            app.Windows.Remove(this);
        }

        event OL.InspectorEvents_10_CloseEventHandler OL.InspectorEvents_10_Event.Close { add => close += value; remove => close -= value; }
    }
}
