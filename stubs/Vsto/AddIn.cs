// Stand-in for the VSTO runtime: the add-in base classes and factories. The host drives an add-in through the
// public Run* methods in the order the VSTO runtime uses, and hands its Outlook Application to GetHostItem
// through an IHostItemProvider that its IServiceProvider returns.
using System;
using System.ComponentModel;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public interface IHostItemProvider
    {
        object GetHostObject(Type primaryType, string primaryCookie);
    }

    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object component);
        void StartCaching(object component, string propertyName);
        void StopCaching(object component, string propertyName);
        bool IsCached(object component, string propertyName);
        bool NeedsFill(object component, string propertyName);
    }

    /// <summary>
    /// Unlike the VSTO CustomTaskPaneCollection, which can add, remove and count task panes, this
    /// stub interface offers only BeginInit, EndInit and Dispose, so no pane can be created or
    /// looked up through it.
    /// </summary>
    public interface CustomTaskPaneCollection : ISupportInitialize, IDisposable { }

    public interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider,
            string primaryCookie, string identifier, object containerComponent);
        RibbonFactory GetRibbonFactory();
    }

    public abstract class AddInBase : ISupportInitialize
    {
        private readonly IServiceProvider serviceProvider;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected ICachedDataProvider DataHost => serviceProvider?.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider;

        public void BeginInit() { }

        public void EndInit() { }

        protected virtual void Initialize() { }

        protected virtual void InitializeDataBindings() { }

        protected virtual void FinishInitialization() { }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected T GetHostItem<T>(Type primaryType, string primaryCookie)
        {
            var provider = (IHostItemProvider)serviceProvider.GetService(typeof(IHostItemProvider));
            return (T)provider.GetHostObject(primaryType, primaryCookie);
        }

        public void RunInitialize() => Initialize();

        public void RunInitializeDataBindings() => InitializeDataBindings();

        public void RunFinishInitialization() => FinishInitialization();

        public void RunShutdown() => OnShutdown();
    }

    internal sealed class TaskPaneCollection : CustomTaskPaneCollection
    {
        public void BeginInit() { }

        public void EndInit() { }

        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public interface Factory : Tools.Factory { }

    public abstract class OutlookAddInBase : AddInBase
    {
        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
            : base(factory, serviceProvider, primaryCookie, identifier) { }
    }

    public sealed class OutlookFactory : Factory
    {
        private readonly RibbonFactory ribbonFactory = new StandardRibbonFactory();

        public RibbonFactory GetRibbonFactory() => ribbonFactory;

        /// <summary>
        /// All five arguments are ignored, and each call gives a new TaskPaneCollection whose
        /// methods do nothing. The VSTO factory instead builds a collection tied to the host and
        /// identifier it is given.
        /// </summary>
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider,
            string primaryCookie, string identifier, object containerComponent) => new TaskPaneCollection();
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
