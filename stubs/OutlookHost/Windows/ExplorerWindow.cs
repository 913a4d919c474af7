// Part of the stand-in Outlook: the explorer window: folder tree, mail list, reading pane (plain text) and the explorer
// ribbon. Closing the last one quits the Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OutlookHost.Model;

namespace OutlookHost.Windows
{
    public class ExplorerWindow : HostWindow
    {
        const int WM_CLOSE = 0x10;
        static readonly IntPtr Unanswered = (IntPtr)0x5EC;
        readonly TreeView folders = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        /// <summary>
        /// The reading pane is a read-only plain-text box of headers and body, unlike Outlook,
        /// which renders the mail's formatting.
        /// </summary>
        readonly TextBox pane = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        readonly Timer timer = new Timer { Interval = 500 };
        readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
        readonly SplitContainer right = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        MailItem[] shown = new MailItem[0], selected = new MailItem[0];
        string signature;
        bool refreshing;

        internal ExplorerWindow(HostSession session, Explorer explorer) : base(session, explorer, "Microsoft.Outlook.Explorer")
        {
            Explorer = explorer;
            Content.Controls.Add(split);
            split.Panel1.Controls.Add(folders);
            split.Panel2.Controls.Add(right);
            right.Panel1.Controls.Add(list);
            right.Panel2.Controls.Add(pane);
            // Only Subject, From and Received are listed, and From and Received stay blank for an
            // unsent mail, where Outlook's mail list has more columns.
            list.Columns.Add("Subject", 380);
            list.Columns.Add("From", 220);
            list.Columns.Add("Received", 140);
            // New mail and Open are the only built-in commands here, where Outlook's explorer
            // ribbon has many; the add-in's ribbons come later as further tool strips.
            var bar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
            bar.Items.Add("New mail", null, (s, e) => session.NewMail());
            bar.Items.Add("Open", null, (s, e) => Array.ForEach(selected, m => session.OpenInspector(m)));
            AddBar(bar);
            foreach (var store in session.Application.Session.Stores.List)
            {
                var node = folders.Nodes.Add(store.DisplayName);
                // Each store shows only the direct subfolders of its root, one level deep, whereas
                // Outlook's folder tree nests folders at any depth.
                foreach (var f in store.Root.Folders.List)
                {
                    var child = node.Nodes.Add(f.Name);
                    child.Tag = f;
                    if (f == explorer.CurrentFolder) folders.SelectedNode = child;
                }
            }
            folders.ExpandAll();
            folders.AfterSelect += (s, e) =>
            {
                if (!(e.Node.Tag is Folder f) || f == Explorer.CurrentFolder) return;
                Explorer.CurrentFolder = f;
                RefreshView();
            };
            list.SelectedIndexChanged += (s, e) =>
            {
                if (!refreshing) SelectMails(list.SelectedIndices.Cast<int>().Select(i => shown[i]).ToArray());
            };
            list.DoubleClick += (s, e) => Array.ForEach(selected, m => session.OpenInspector(m));
            timer.Tick += (s, e) => RefreshView();
            timer.Start();
            RefreshView();
        }

        public Explorer Explorer { get; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            split.SplitterDistance = 220;
            right.SplitterDistance = Math.Max(100, right.Height / 2);
        }

        void SelectMails(MailItem[] items)
        {
            if (items.SequenceEqual(selected)) return;
            selected = items;
            Explorer.Select(items);
            RefreshView();
        }

        // The list follows the current folder (newest first); the pane shows the single selected mail.
        void RefreshView()
        {
            Text = Explorer.Caption;
            var items = Explorer.CurrentFolder.Items.View.OrderByDescending(m => m.ReceivedTime).ToArray();
            string sig = string.Join("\n", items.Select(m => m.GetHashCode() + m.Subject + m.SenderName + m.ReceivedTime));
            if (sig != signature)
            {
                signature = sig;
                shown = items;
                refreshing = true;
                list.BeginUpdate();
                list.Items.Clear();
                foreach (var m in items)
                {
                    var row = list.Items.Add(m.Subject.Length > 0 ? m.Subject : "(no subject)");
                    row.SubItems.Add(m.Sent ? m.SenderName : "");
                    row.SubItems.Add(m.Sent ? m.ReceivedTime.ToString("g") : "");
                    row.Selected = selected.Contains(m);
                }
                list.EndUpdate();
                refreshing = false;
                SelectMails(selected.Where(items.Contains).ToArray());
            }
            string text = selected.Length == 1 ? InspectorWindow.Headers(selected[0]) + "\r\n" + selected[0].Body : "";
            if (pane.Text != text) pane.Text = text;
        }

        // Closing the last explorer quits; another one only closes its own window, as in Outlook.
        protected override bool CloseModel(bool modelClosed)
        {
            if (Session.Application.Explorers.Count > (modelClosed ? 0 : 1))
            {
                if (!modelClosed) Explorer.Close();
                return true;
            }
            return Session.QuitCore();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Dispose();
            base.OnFormClosed(e);
        }

        // Mono hands a message to every NativeWindow on a handle, this form's first, so the add-in's subclass of the
        // explorer window (ThisAddIn.SubclassHwnd) could not keep WM_CLOSE from it. Here the others see WM_CLOSE first,
        // newest first as in a Windows subclass chain; one that doesn't pass it on (DefWndProc) stops the close.
        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_CLOSE)
            {
                base.WndProc(ref m);
                return;
            }
            var table = typeof(NativeWindow).GetField("window_collection", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as Hashtable;
            var windowProc = typeof(NativeWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Message).MakeByRefType() }, null);
            var others = new List<NativeWindow>();
            if (table?[Handle] is ArrayList all)
                lock (all) others.AddRange(all.OfType<NativeWindow>().Where(w => w.GetType().Assembly != typeof(NativeWindow).Assembly).Reverse());
            bool pass = true;
            foreach (var w in others)
            {
                var probe = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
                probe.Result = Unanswered;
                var args = new object[] { probe };
                windowProc.Invoke(w, args);
                if (((Message)args[0]).Result == Unanswered) { pass = false; break; }
            }
            if (pass) base.WndProc(ref m);
            m.Msg = 0; // WM_NULL for the others that Mono calls after this form
        }
    }
}
