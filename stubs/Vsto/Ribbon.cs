// Stand-in for the VSTO runtime: the ribbon model. Controls keep their properties, collections are real lists, and
// any change inside a ribbon raises RibbonBase.Changed so the host can redraw. The host sets Context, raises
// Load/Close (SetContext, RaiseLoad, RaiseClose) and user actions (PerformClick, PerformSelect, PerformTextChange).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs { }

    public class RibbonUIEventArgs : EventArgs { }

    public enum RibbonControlIdType { Custom, Office }

    public enum RibbonBoxStyle { Horizontal, Vertical }

    public enum RibbonPositionType { Default, BeforeOfficeId, AfterOfficeId }

    public sealed class RibbonPosition
    {
        internal RibbonPosition(RibbonPositionType positionType, string officeId)
        {
            PositionType = positionType;
            OfficeId = officeId;
        }

        public RibbonPositionType PositionType { get; }
        public string OfficeId { get; }
    }

    public interface RibbonPositionStatics
    {
        RibbonPosition BeforeOfficeId(string officeId);
    }

    public sealed class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    /// <summary>
    /// Unlike the VSTO RibbonFactory, this interface has no CreateRibbonCheckBox or
    /// CreateRibbonComboBox, and no factory methods for the gallery, toggle button and other
    /// control types. Because the RibbonCheckBox and RibbonComboBox constructors below are
    /// internal, code outside this assembly has no way to create either of them.
    /// </summary>
    public interface RibbonFactory
    {
        RibbonPositionStatics RibbonPosition { get; }
        RibbonTab CreateRibbonTab();
        RibbonGroup CreateRibbonGroup();
        RibbonBox CreateRibbonBox();
        RibbonButton CreateRibbonButton();
        RibbonSplitButton CreateRibbonSplitButton();
        RibbonMenu CreateRibbonMenu();
        RibbonSeparator CreateRibbonSeparator();
        RibbonDropDown CreateRibbonDropDown();
        RibbonDropDownItem CreateRibbonDropDownItem();
        RibbonEditBox CreateRibbonEditBox();
        RibbonLabel CreateRibbonLabel();
    }

    internal sealed class StandardRibbonFactory : RibbonFactory, RibbonPositionStatics
    {
        public RibbonPositionStatics RibbonPosition => this;
        public RibbonPosition BeforeOfficeId(string officeId) => new RibbonPosition(RibbonPositionType.BeforeOfficeId, officeId);
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonBox CreateRibbonBox() => new RibbonBox();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonSplitButton CreateRibbonSplitButton() => new RibbonSplitButton();
        public RibbonMenu CreateRibbonMenu() => new RibbonMenu();
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
        public RibbonDropDown CreateRibbonDropDown() => new RibbonDropDown();
        public RibbonDropDownItem CreateRibbonDropDownItem() => new RibbonDropDownItem();
        public RibbonEditBox CreateRibbonEditBox() => new RibbonEditBox();
        public RibbonLabel CreateRibbonLabel() => new RibbonLabel();
    }

    public abstract class RibbonBase : Component
    {
        private static readonly List<RibbonBase> live = new List<RibbonBase>();

        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            Tabs = new RibbonItems<RibbonTab>(this);
            lock (live)
                live.Add(this);
        }

        public RibbonFactory Factory { get; }
        public object Context { get; private set; }
        public IRibbonUI RibbonUI { get; private set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; }

        public event RibbonUIEventHandler Load;
        public event EventHandler Close;
        /// <summary>Raised with the changed component (or this ribbon, on Invalidate) as sender.</summary>
        public event EventHandler Changed;

        public void SuspendLayout() { }

        public void ResumeLayout(bool performLayout) { }

        public void SetContext(object context)
        {
            Context = context;
        }

        /// <summary>Without a host IRibbonUI, Invalidate raises Changed.</summary>
        public void RaiseLoad(IRibbonUI ribbonUI = null)
        {
            RibbonUI = ribbonUI ?? new Invalidator(this);
            Load?.Invoke(this, new RibbonUIEventArgs());
        }

        public void RaiseClose()
        {
            Close?.Invoke(this, EventArgs.Empty);
        }

        internal void OnChanged(object sender)
        {
            Changed?.Invoke(sender, EventArgs.Empty);
        }

        internal static T Find<T>(object context) where T : RibbonBase
        {
            lock (live)
                return live.OfType<T>().FirstOrDefault(r => context == null || r.Context == context);
        }

        protected override void Dispose(bool disposing)
        {
            lock (live)
                live.Remove(this);
            base.Dispose(disposing);
        }

        private sealed class Invalidator : IRibbonUI
        {
            private readonly RibbonBase ribbon;

            public Invalidator(RibbonBase ribbon)
            {
                this.ribbon = ribbon;
            }

            public void Invalidate() => ribbon.OnChanged(ribbon);
        }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;
        private object context;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        protected T GetRibbon<T>() where T : RibbonBase => RibbonBase.Find<T>(context);

        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            var collection = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { factory }, null);
            collection.context = context;
            return collection;
        }
    }

    internal sealed class RibbonItems<T> : Collection<T> where T : RibbonComponent
    {
        private readonly object owner;

        internal RibbonItems(object owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
            Notify();
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Owner = null;
            item.Owner = owner;
            base.SetItem(index, item);
            Notify();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
            Notify();
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.Owner = null;
            base.ClearItems();
            Notify();
        }

        private void Notify()
        {
            (owner as RibbonBase ?? ((RibbonComponent)owner).Ribbon)?.OnChanged(owner);
        }
    }

    public abstract class RibbonComponent
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal object Owner;

        public string Name { get => Get<string>(); set => Set(value); }
        public dynamic Tag { get => Get<object>(); set => Set((object)value); }
        public string Label { get => Get<string>(); set => Set(value); }
        public Image Image { get => Get<Image>(); set => Set(value); }
        public string ScreenTip { get => Get<string>(); set => Set(value); }
        public string SuperTip { get => Get<string>(); set => Set(value); }
        public RibbonComponent Parent => Owner as RibbonComponent;
        public RibbonBase Ribbon => Owner as RibbonBase ?? Parent?.Ribbon;
        public IRibbonUI RibbonUI => Ribbon?.RibbonUI;

        public void SuspendLayout() { }

        public void ResumeLayout(bool performLayout) { }

        public void PerformLayout() { }

        protected T Get<T>(T fallback = default, [CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out object value) ? (T)value : fallback;
        }

        protected void Set(object value, [CallerMemberName] string name = null)
        {
            if (values.TryGetValue(name, out object old) && Equals(old, value))
                return;
            values[name] = value;
            Ribbon?.OnChanged(this);
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        public bool Enabled { get => Get(true); set => Set(value); }
        public bool Visible { get => Get(true); set => Set(value); }
        public string OfficeImageId { get => Get<string>(); set => Set(value); }
        public bool ShowImage { get => Get<bool>(); set => Set(value); }
        public bool ShowLabel { get => Get(true); set => Set(value); }
        public RibbonControlSize ControlSize { get => Get<RibbonControlSize>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string SizeString { get => Get<string>(); set => Set(value); }
    }

    public sealed class RibbonTab : RibbonComponent
    {
        internal RibbonTab()
        {
            Groups = new RibbonItems<RibbonGroup>(this);
        }

        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public IList<RibbonGroup> Groups { get; }
        public RibbonPosition Position { get => Get<RibbonPosition>(); set => Set(value); }
    }

    public sealed class RibbonGroup : RibbonComponent
    {
        internal RibbonGroup()
        {
            Items = new RibbonItems<RibbonControl>(this);
        }

        public IList<RibbonControl> Items { get; }
        public RibbonPosition Position { get => Get<RibbonPosition>(); set => Set(value); }
    }

    public sealed class RibbonBox : RibbonControl
    {
        internal RibbonBox()
        {
            Items = new RibbonItems<RibbonControl>(this);
        }

        public IList<RibbonControl> Items { get; }
        public RibbonBoxStyle BoxStyle { get => Get<RibbonBoxStyle>(); set => Set(value); }
    }

    public sealed class RibbonButton : RibbonControl
    {
        internal RibbonButton() { }

        public event RibbonControlEventHandler Click;

        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }

    public sealed class RibbonSplitButton : RibbonControl
    {
        internal RibbonSplitButton()
        {
            Items = new RibbonItems<RibbonControl>(this);
        }

        public IList<RibbonControl> Items { get; }

        public event RibbonControlEventHandler Click;

        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }

    public sealed class RibbonMenu : RibbonControl
    {
        internal RibbonMenu()
        {
            Items = new RibbonItems<RibbonControl>(this);
        }

        public IList<RibbonControl> Items { get; }
        public bool Dynamic { get => Get<bool>(); set => Set(value); }
    }

    public sealed class RibbonSeparator : RibbonControl
    {
        internal RibbonSeparator() { }
    }

    public sealed class RibbonLabel : RibbonControl
    {
        internal RibbonLabel() { }
    }

    public sealed class RibbonDropDownItem : RibbonComponent
    {
        internal RibbonDropDownItem() { }
    }

    public sealed class RibbonDropDown : RibbonControl
    {
        internal RibbonDropDown()
        {
            Items = new RibbonItems<RibbonDropDownItem>(this);
        }

        public IList<RibbonDropDownItem> Items { get; }
        public int SelectedItemIndex { get => Get<int>(); set => Set(value); }

        /// <summary>The item at SelectedItemIndex (the first one until another is chosen), or null.</summary>
        public RibbonDropDownItem SelectedItem
        {
            get => SelectedItemIndex >= 0 && SelectedItemIndex < Items.Count ? Items[SelectedItemIndex] : null;
            set => SelectedItemIndex = Items.IndexOf(value);
        }

        public event RibbonControlEventHandler SelectionChanged;

        public void PerformSelect(RibbonDropDownItem item)
        {
            SelectedItem = item;
            SelectionChanged?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public sealed class RibbonEditBox : RibbonControl
    {
        internal RibbonEditBox() { }

        public string Text { get => Get(""); set => Set(value ?? ""); }

        public event RibbonControlEventHandler TextChanged;

        public void PerformTextChange(string text)
        {
            Text = text;
            TextChanged?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    /// <summary>
    /// Unlike the VSTO RibbonCheckBox, which has a Checked property and a Click event, this stub
    /// adds nothing to RibbonControl, so a check state can't be read, set or reacted to.
    /// </summary>
    public sealed class RibbonCheckBox : RibbonControl
    {
        internal RibbonCheckBox() { }
    }

    /// <summary>
    /// Unlike the VSTO RibbonComboBox, which has Text, an Items collection and a TextChanged event,
    /// this stub adds nothing to RibbonControl, so it holds no items or text and raises no events
    /// of its own.
    /// </summary>
    public sealed class RibbonComboBox : RibbonControl
    {
        internal RibbonComboBox() { }
    }
}
