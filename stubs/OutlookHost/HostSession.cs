// Part of the stand-in Outlook: one run of the host on the calling thread, which becomes the UI thread: the Application,
// its windows, and the add-in loaded and started the way the VSTO runtime does it. Program runs it with a message loop;
// tests drive it in-process and pump messages with Pump.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using OutlookHost.Model;
using OutlookHost.Windows;
using OL = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public sealed class HostSession : IServiceProvider, IHostItemProvider
    {
        readonly List<HostWindow> windows = new List<HostWindow>();
        readonly Dictionary<Type, string> ribbonTypes = new Dictionary<Type, string>();

        HostSession(OutlookApplication application) => Application = application;

        public OutlookApplication Application { get; }
        /// <summary>The add-in's ThisAddIn.</summary>
        public AddInBase AddIn { get; private set; }
        public ExplorerWindow Explorer { get; private set; }
        public IReadOnlyList<HostWindow> Windows => windows;
        /// <summary>Exceptions the host caught from the add-in's ribbon handlers (the VSTO runtime swallows those too).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();
        public bool Ended { get; private set; }
        /// <summary>Raised once the Application has quit and the add-in has shut down.</summary>
        public event EventHandler Exited;

        /// <summary>Arguments as for OutlookHost.exe: `--account address[=Name]`..., `--accounts file`.</summary>
        public static HostSession Start(params string[] args) => Start(OutlookApplication.FromArgs(args));

        /// <summary>Opens the explorer, loads the add-in (from the FenteVik assembly unless given), shows the explorer with its ribbon, raises Application Startup.</summary>
        public static HostSession Start(OutlookApplication application, Assembly addIn = null)
        {
            // As in Outlook, an exception escaping a window's message handling is reported, and the host goes on.
            System.Windows.Forms.Application.ThreadException += (s, e) => Console.Error.WriteLine("Unhandled: " + e.Exception);
            var session = new HostSession(application);
            // The host's handlers come first, so a window exists before the add-in hears of it.
            application.Explorers.NewExplorer += session.OnNewExplorer;
            application.Inspectors.NewInspector += session.OnNewInspector;
            application.OpenExplorer();
            session.Load(addIn ?? Assembly.Load("FenteVik"));
            session.Explorer.Open();
            application.RaiseStartup();
            return session;
        }

        // The VSTO way: the class marked StartupObject, constructed with (Factory, IServiceProvider); Initialize,
        // InitializeDataBindings, FinishInitialization (raises Startup). Ribbon classes: RibbonBase subclasses with a
        // public parameterless constructor; their RibbonType says which windows get one.
        void Load(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var main = types.FirstOrDefault(t => t.IsDefined(typeof(StartupObjectAttribute), false))
                ?? throw new InvalidOperationException(assembly.GetName().Name + " has no class with StartupObjectAttribute.");
            AddIn = (AddInBase)New(main, new OutlookFactory(), this);
            foreach (var t in types.Where(t => t.IsSubclassOf(typeof(RibbonBase)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                using (var probe = (RibbonBase)New(t)) ribbonTypes[t] = probe.RibbonType ?? "";
            AddIn.RunInitialize();
            AddIn.RunInitializeDataBindings();
            AddIn.RunFinishInitialization();
        }

        static object New(Type type, params object[] args)
        {
            try { return Activator.CreateInstance(type, args); }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal IEnumerable<RibbonBase> CreateRibbons(string windowType) => ribbonTypes
            .Where(p => p.Value.Split(',').Any(x => x.Trim() == windowType)).Select(p => (RibbonBase)New(p.Key)).ToList();

        object IServiceProvider.GetService(Type serviceType) => serviceType == typeof(IHostItemProvider) ? this : null;

        object IHostItemProvider.GetHostObject(Type primaryType, string primaryCookie) =>
            primaryCookie == "Application" ? Application : throw new ArgumentException("No host item " + primaryCookie);

        // The first explorer is shown by Start, once the add-in is loaded; a later one (a folder opened in a new window)
        // is shown once NewExplorer is over, like an inspector.
        void OnNewExplorer(OL.Explorer raw)
        {
            var window = new ExplorerWindow(this, (Model.Explorer)raw);
            Explorer = Explorer ?? window;
            Add(window);
            ((OL.ExplorerEvents_10_Event)raw).Close += window.ModelClosed;
            if (window != Explorer) window.BeginInvoke(new Action(() => { if (!window.IsDisposed) window.Open(); }));
        }

        // Compose window for a mail not yet sent, read window otherwise. Shown once NewInspector and Open are over.
        void OnNewInspector(OL.Inspector raw)
        {
            var inspector = (Model.Inspector)raw;
            InspectorWindow window = inspector.Item.Sent ? new ReadWindow(this, inspector) : (InspectorWindow)new ComposeWindow(this, inspector);
            Add(window);
            ((OL.InspectorEvents_10_Event)raw).Close += window.ModelClosed;
            window.BeginInvoke(new Action(() => { if (!window.IsDisposed) window.Open(); }));
        }

        void Add(HostWindow window)
        {
            windows.Add(window);
            window.CreateControl();
            _ = window.Handle;
        }

        internal void Remove(HostWindow window) => windows.Remove(window);

        public HostWindow WindowOf(object raw) => windows.FirstOrDefault(w => w.Raw == raw);

        /// <summary>Opens the mail in an inspector (compose or read window) and shows it; null if the add-in cancelled Open.</summary>
        public InspectorWindow OpenInspector(MailItem item)
        {
            var inspector = Application.OpenInspector(item);
            if (!(WindowOf(inspector) is InspectorWindow window)) return null;
            window.Open();
            return window;
        }

        public ComposeWindow NewMail() => (ComposeWindow)OpenInspector(Application.CreateMail());

        /// <summary>Clicks a ribbon button or split button of the window, as the user would; throws if it is missing, hidden or disabled.</summary>
        public void Click(HostWindow window, string controlName)
        {
            var c = window.FindControl(controlName) ?? throw new ArgumentException("No ribbon control " + controlName);
            if (!c.Visible || !c.Enabled) throw new InvalidOperationException(controlName + " is " + (c.Visible ? "disabled" : "hidden"));
            if (c is RibbonButton b) b.PerformClick();
            else if (c is RibbonSplitButton s) s.PerformClick();
            else throw new ArgumentException(controlName + " is a " + c.GetType().Name);
        }

        /// <summary>Runs the message loop until the condition holds (true) or the time is up (false).</summary>
        public bool Pump(Func<bool> until, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!until())
            {
                if (DateTime.UtcNow > end) return false;
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>Closes the explorer window as the user would (the add-in may keep it open); true once the host has ended.</summary>
        public bool Quit()
        {
            if (!Ended) Explorer.Close();
            return Ended;
        }

        // Closing the explorer: Application Quit (inspectors close first, which may be refused), then the add-in's Shutdown.
        internal bool QuitCore()
        {
            if (Ended) return true;
            if (!Application.Quit()) return false;
            foreach (var w in windows.ToList()) w.ReleaseRibbons();
            AddIn.RunShutdown();
            Ended = true;
            foreach (var w in windows.Where(w => w != Explorer).ToList()) w.Close();
            Exited?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Runs an add-in handler the way the VSTO runtime does: an exception is reported, not passed on.</summary>
        internal void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                Errors.Add(e);
                Console.Error.WriteLine("Add-in exception: " + e);
            }
        }
    }
}
