// Part of the stand-in Outlook: shows one VSTO ribbon (tabs, groups, controls) as a tool strip, redrawn after it changes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace OutlookHost.Windows
{
    public class RibbonBar : ToolStrip
    {
        readonly HostSession session;
        bool pending, building;

        internal RibbonBar(HostSession session, RibbonBase ribbon)
        {
            this.session = session;
            Ribbon = ribbon;
            Dock = DockStyle.Top;
            LayoutStyle = ToolStripLayoutStyle.Flow;
            GripStyle = ToolStripGripStyle.Hidden;
            ribbon.Changed += (s, e) => Schedule();
            Rebuild();
        }

        public RibbonBase Ribbon { get; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Schedule();
        }

        // Changes come from any thread and in bursts (RefreshUI sets many properties): one redraw on the UI thread after them.
        void Schedule()
        {
            lock (this)
            {
                if (pending || !IsHandleCreated || IsDisposed) return;
                pending = true;
            }
            try { BeginInvoke(new Action(Rebuild)); }
            catch (Exception e) when (e is InvalidOperationException || e is ObjectDisposedException) { pending = false; }
        }

        void Rebuild()
        {
            pending = false;
            if (IsDisposed) return;
            building = true;
            SuspendLayout();
            try
            {
                Items.Clear();
                // All tabs are flattened into one strip and neither tab nor group Visible is
                // checked, so every group shows; Office shows one tab at a time and hides tabs and
                // groups whose Visible is false.
                foreach (var group in Ribbon.Tabs.ToArray().SelectMany(t => t.Groups.ToArray()))
                {
                    if (Items.Count > 0) Items.Add(new ToolStripSeparator());
                    if (!string.IsNullOrEmpty(group.Label)) Items.Add(new ToolStripLabel(group.Label) { Font = new Font(Font, FontStyle.Bold) });
                    foreach (var c in group.Items.ToArray()) Add(c);
                }
            }
            catch (InvalidOperationException) { Schedule(); } // changed by another thread while read
            finally
            {
                ResumeLayout();
                building = false;
            }
        }

        void Add(RibbonControl c)
        {
            if (!c.Visible) return;
            ToolStripItem item;
            switch (c)
            {
                case RibbonBox box:
                    foreach (var x in box.Items.ToArray()) Add(x);
                    return;
                case RibbonSeparator _:
                    Items.Add(new ToolStripSeparator());
                    return;
                case RibbonButton b:
                    item = new ToolStripButton();
                    item.Click += (s, e) => session.Guard(b.PerformClick);
                    break;
                case RibbonSplitButton sb:
                    var split = new ToolStripSplitButton();
                    split.ButtonClick += (s, e) => session.Guard(sb.PerformClick);
                    Fill(split.DropDownItems, sb.Items);
                    item = split;
                    break;
                case RibbonMenu m:
                    var menu = new ToolStripDropDownButton();
                    Fill(menu.DropDownItems, m.Items);
                    if (m.Dynamic) menu.DropDownOpening += (s, e) => Fill(menu.DropDownItems, m.Items);
                    item = menu;
                    break;
                case RibbonDropDown d:
                    AddLabel(c);
                    var options = d.Items.ToArray();
                    var combo = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    combo.Items.AddRange(options.Select(o => (object)(o.Label ?? o.Name ?? "")).ToArray());
                    if (d.SelectedItemIndex >= 0 && d.SelectedItemIndex < options.Length) combo.SelectedIndex = d.SelectedItemIndex;
                    combo.SelectedIndexChanged += (s, e) =>
                    {
                        if (!building && combo.SelectedIndex >= 0) session.Guard(() => d.PerformSelect(options[combo.SelectedIndex]));
                    };
                    item = combo;
                    break;
                case RibbonEditBox eb:
                    AddLabel(c);
                    var text = new ToolStripTextBox { Text = eb.Text };
                    void Commit()
                    {
                        if (!building && text.Text != eb.Text) session.Guard(() => eb.PerformTextChange(text.Text));
                    }
                    text.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Commit(); };
                    text.Leave += (s, e) => Commit();
                    item = text;
                    break;
                default:
                    // Controls with no case above, such as toggle buttons, check boxes, galleries
                    // and labels, become a plain label that does nothing when clicked, while
                    // Office makes toggle buttons, check boxes and galleries interactive.
                    item = new ToolStripLabel();
                    break;
            }
            // Only text, enabled state and screen tip are copied: images are ignored, unlike
            // Office, which draws them.
            if (!(item is ToolStripControlHost)) item.Text = c.Label ?? c.Name;
            item.Name = c.Name;
            item.Tag = c;
            item.Enabled = c.Enabled;
            item.ToolTipText = c.ScreenTip;
            Items.Add(item);
        }

        void AddLabel(RibbonControl c)
        {
            if (c.ShowLabel && !string.IsNullOrEmpty(c.Label)) Items.Add(new ToolStripLabel(c.Label));
        }

        // Menu contents; dynamic menus read them again each time they open.
        void Fill(ToolStripItemCollection items, IList<RibbonControl> controls)
        {
            items.Clear();
            foreach (var c in controls.ToArray().Where(x => x.Visible))
            {
                if (c is RibbonSeparator)
                {
                    items.Add(new ToolStripSeparator());
                    continue;
                }
                var mi = new ToolStripMenuItem(c.Label ?? c.Name) { Name = c.Name, Tag = c, Enabled = c.Enabled, ToolTipText = c.ScreenTip };
                if (c is RibbonButton b) mi.Click += (s, e) => session.Guard(b.PerformClick);
                else if (c is RibbonSplitButton sb)
                {
                    Fill(mi.DropDownItems, sb.Items);
                    mi.Click += (s, e) => session.Guard(sb.PerformClick);
                }
                else if (c is RibbonMenu m)
                {
                    Fill(mi.DropDownItems, m.Items);
                    if (m.Dynamic) mi.DropDownOpening += (s, e) => Fill(mi.DropDownItems, m.Items);
                }
                items.Add(mi);
            }
        }
    }
}
