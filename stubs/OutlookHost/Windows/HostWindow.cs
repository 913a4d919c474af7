// Part of the stand-in Outlook: what explorer and inspector windows share: the raw window object (whose Handle is this
// form's), the ribbons of the window's ribbon type shown as tool strips, and closing in step with the model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using OutlookHost.Model;

namespace OutlookHost.Windows
{
    public abstract class HostWindow : Form
    {
        readonly List<RibbonBase> ribbons = new List<RibbonBase>();
        /// <summary>Everything below the tool strips.</summary>
        protected readonly Panel Content = new Panel { Dock = DockStyle.Fill };
        bool opened, released, closing, modelClosed;

        internal HostWindow(HostSession session, object raw, string ribbonType)
        {
            Session = session;
            Raw = raw;
            RibbonType = ribbonType;
            if (raw is Explorer e) e.Window = this; else ((Inspector)raw).Window = this;
            Controls.Add(Content);
            Width = 1000;
            Height = 700;
            Activated += (s, a) => { if (!modelClosed) session.Application.Activate(raw); };
        }

        public HostSession Session { get; }
        /// <summary>The model's Explorer or Inspector: the ribbons' Context.</summary>
        public object Raw { get; }
        public string RibbonType { get; }
        public IReadOnlyList<RibbonBase> Ribbons => ribbons;

        /// <summary>The ribbon control of that name (in groups, boxes and menus), or null.</summary>
        public RibbonControl FindControl(string name)
        {
            IEnumerable<RibbonControl> All(IEnumerable<RibbonControl> cs) => cs.SelectMany(c => new[] { c }.Concat(All(
                c is RibbonBox b ? b.Items : c is RibbonMenu m ? m.Items : c is RibbonSplitButton s ? s.Items : Enumerable.Empty<RibbonControl>())));
            return ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => All(g.Items)).FirstOrDefault(c => c.Name == name);
        }

        /// <summary>Tool strips go above the content, in the order added.</summary>
        protected void AddBar(ToolStrip bar)
        {
            bar.Dock = DockStyle.Top;
            Controls.Add(bar);
            bar.BringToFront();
            Content.BringToFront();
        }

        /// <summary>Shows the window (once) and loads its ribbons: parameterless constructor, Context, Load.</summary>
        internal void Open()
        {
            if (opened || IsDisposed) return;
            opened = true;
            ribbons.AddRange(Session.CreateRibbons(RibbonType));
            foreach (var r in ribbons)
            {
                r.SetContext(Raw);
                AddBar(new RibbonBar(Session, r));
            }
            Show();
            foreach (var r in ribbons) Session.Guard(() => r.RaiseLoad());
        }

        internal void ReleaseRibbons()
        {
            if (released) return;
            released = true;
            foreach (var r in ribbons)
            {
                Session.Guard(r.RaiseClose);
                r.Dispose();
            }
        }

        /// <summary>The model closed the window (its Close event): the form follows once the event is over.</summary>
        internal void ModelClosed()
        {
            modelClosed = true;
            if (closing) return;
            if (!opened)
            {
                Session.Remove(this);
                Dispose();
            }
            else if (IsHandleCreated && !IsDisposed) BeginInvoke(new Action(() => { if (!IsDisposed) Close(); }));
        }

        /// <summary>Whether the window may close; asks the model (and through it the add-in) unless it closed already.</summary>
        protected abstract bool CloseModel(bool modelClosed);

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel || closing) return;
            closing = true;
            e.Cancel = !CloseModel(modelClosed);
            closing = !e.Cancel;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ReleaseRibbons();
            Session.Remove(this);
            base.OnFormClosed(e);
        }
    }
}
