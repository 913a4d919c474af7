// Part of the stand-in Outlook: the inspector windows: compose (To, Cc, Subject, body, Attach file, Send) for an unsent
// mail and read (headers, body, attachments with Save) for a sent or received one, each with its ribbon. The fields
// follow the mail both ways: what the user types goes into it, what the add-in changes in it shows up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OutlookHost.Model;

namespace OutlookHost.Windows
{
    public abstract class InspectorWindow : HostWindow
    {
        readonly List<Field> fields = new List<Field>();
        readonly Timer timer = new Timer { Interval = 500 };
        /// <summary>
        /// The body is edited and shown as plain text, unlike Outlook, whose inspectors use a
        /// formatted Word editor.
        /// </summary>
        protected readonly TextBox Body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true, AcceptsTab = true };
        protected readonly ListBox AttachmentList = new ListBox { Dock = DockStyle.Bottom, Height = 64 };
        protected readonly ToolStrip Bar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        string attachmentNames;

        internal InspectorWindow(HostSession session, Inspector inspector, string ribbonType) : base(session, inspector, ribbonType)
        {
            Inspector = inspector;
            AddBar(Bar);
            timer.Tick += (s, e) => Sync();
            timer.Start();
        }

        public Inspector Inspector { get; }
        public MailItem Item => Inspector.Item;

        internal static string Recipients(MailItem m, int type) => string.Join("; ", m.Recipients.List.Where(r => r.Type == type).Select(r => r.Text));

        internal static string Headers(MailItem m) => "From: " + (m.SenderEmailAddress.Length > 0 ? m.SenderName + " <" + m.SenderEmailAddress + ">" : "")
            + "\r\nTo: " + Recipients(m, 1) + "\r\nCc: " + Recipients(m, 2) + "\r\nSubject: " + m.Subject
            + "\r\nReceived: " + (m.Sent ? m.ReceivedTime.ToString("g") : "")
            + (m.Attachments.Count > 0 ? "\r\nAttachments: " + string.Join(", ", m.Attachments.List.Select(a => a.DisplayName)) : "") + "\r\n";

        protected void Bind(TextBox box, Func<string> read, Action<string> write = null) => fields.Add(new Field { Box = box, Read = read, Write = write, Text = box.Text });

        /// <summary>Puts edits into the mail and changes of the mail into the window.</summary>
        public void Sync()
        {
            if (IsDisposed) return;
            Text = Inspector.Caption;
            foreach (var f in fields) f.Sync();
            string names = string.Join("\n", Item.Attachments.List.Select(a => a.DisplayName));
            if (names == attachmentNames) return;
            attachmentNames = names;
            AttachmentList.Items.Clear();
            AttachmentList.Items.AddRange(Item.Attachments.List.Select(a => (object)a.DisplayName).ToArray());
        }

        protected override bool CloseModel(bool modelClosed)
        {
            if (modelClosed) return true;
            Sync();
            return Session.Application.CloseInspector(Inspector);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Dispose();
            base.OnFormClosed(e);
        }

        sealed class Field
        {
            public TextBox Box;
            public Func<string> Read;
            public Action<string> Write;
            public string Text, Model;

            public void Sync()
            {
                if (Write != null && Box.Text != Text)
                {
                    Write(Box.Text);
                    Text = Box.Text;
                    Model = Read();
                    return;
                }
                string m = Read();
                if (m == Model) return;
                Model = m;
                Box.Text = m;
                Text = Box.Text;
            }
        }
    }

    public class ComposeWindow : InspectorWindow
    {
        internal ComposeWindow(HostSession session, Inspector inspector) : base(session, inspector, "Microsoft.Outlook.Mail.Compose")
        {
            var header = new Panel { Dock = DockStyle.Top, Height = 92 };
            var to = new TextBox();
            var cc = new TextBox();
            var subject = new TextBox();
            int y = 6;
            foreach (var (label, box) in new[] { ("To", to), ("Cc", cc), ("Subject", subject) })
            {
                header.Controls.Add(new Label { Text = label, Left = 8, Top = y + 3, Width = 60 });
                box.SetBounds(72, y, header.Width - 80, 22);
                box.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                header.Controls.Add(box);
                y += 28;
            }
            Content.Controls.AddRange(new Control[] { Body, AttachmentList, header });
            Bind(to, () => Recipients(Item, 1), t => SetRecipients(1, t));
            Bind(cc, () => Recipients(Item, 2), t => SetRecipients(2, t));
            Bind(subject, () => Item.Subject, t => Item.Subject = t);
            Bind(Body, () => Item.Body, EditBody);
            // Send and Attach file are the only compose commands, where Outlook's compose window
            // offers many more.
            Bar.Items.Add("Send", null, (s, e) => Send());
            Bar.Items.Add("Attach file...", null, (s, e) => AttachFile());
            Sync();
        }

        /// <summary>What the Send button does: the fields go into the mail, then MailItem.Send (which the add-in may cancel).</summary>
        public void Send()
        {
            Sync();
            try { Item.Send(); }
            catch (COMException e) { MessageBox.Show(this, e.Message, "Outlook", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        void AttachFile()
        {
            using (var dialog = new OpenFileDialog { Multiselect = true })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                foreach (var file in dialog.FileNames) Item.Attachments.Add(file);
            }
            Sync();
        }

        void SetRecipients(int type, string text)
        {
            Item.Recipients.List.RemoveAll(r => r.Type == type);
            foreach (var a in text.Split(';', ',').Select(x => x.Trim()).Where(x => x.Length > 0)) Item.Recipients.Add(a, type);
            Item.Changed();
        }

        // Only the changed stretch of text is replaced (through the inspector's Word document), so the HTML around it
        // (links, tables the add-in put in) stays.
        void EditBody(string text)
        {
            text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            if (!(Inspector.WordEditor is WordDocument doc))
            {
                Item.Body = text;
                return;
            }
            string old = doc.Text;
            int p = 0, s = 0;
            while (p < old.Length && p < text.Length && old[p] == text[p]) p++;
            while (s < old.Length - p && s < text.Length - p && old[old.Length - 1 - s] == text[text.Length - 1 - s]) s++;
            doc.NewRange(p, old.Length - s).Text = text.Substring(p, text.Length - p - s);
        }
    }

    public class ReadWindow : InspectorWindow
    {
        internal ReadWindow(HostSession session, Inspector inspector) : base(session, inspector, "Microsoft.Outlook.Mail.Read")
        {
            var header = new TextBox { Dock = DockStyle.Top, Multiline = true, ReadOnly = true, Height = 96 };
            Body.ReadOnly = true;
            Content.Controls.AddRange(new Control[] { Body, AttachmentList, header });
            Bind(header, () => Headers(Item));
            Bind(Body, () => Item.Body);
            // Save attachment is the only read-window command; with nothing selected it saves the
            // first attachment, and it does nothing when the mail has none.
            Bar.Items.Add("Save attachment...", null, (s, e) => SaveAttachment());
            Item.UnRead = false;
            Sync();
        }

        void SaveAttachment()
        {
            int i = AttachmentList.SelectedIndex >= 0 ? AttachmentList.SelectedIndex : 0;
            if (i >= Item.Attachments.Count) return;
            var a = Item.Attachments.List[i];
            using (var dialog = new SaveFileDialog { FileName = a.FileName })
                if (dialog.ShowDialog(this) == DialogResult.OK) a.SaveAsFile(dialog.FileName);
        }
    }
}
