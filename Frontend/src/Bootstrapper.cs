/*
 * Starts the installer UI as a Caliburn.Micro application whose services come from a Ninject
 * kernel. The constructor merges the theme resources, creates the kernel and calls Initialize,
 * which runs Configure to bind default singletons and then lets the injected registrar add its
 * own. On startup a machine-wide mutex is taken on the UI thread, crash statistics are hooked, and
 * SingleInstanceGuard decides whether this process runs the Burn orchestrator or wakes the earlier
 * copy and quits. The guard shares a named auto-reset event between processes and listens for it
 * on a background thread. On exit the kernel is disposed, and the mutex and guard are released on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Globalization;
using System.Runtime.CompilerServices;
using Ninject;
using Frontend.Services;
using Frontend.Helpers;
using Caliburn.Micro;
using Frontend.ViewModels;
using Frontend.Views;
using Frontend.Domain.Manifest;
using Tobii.Tech.NETCommon.Logging;
using Tobii.Tech.NETCommon.Logging.Statistics;
using Frontend.IO;
using Tobii.EyeTracking.Common;

namespace Frontend
{
    public class Bootstrapper : BootstrapperBase
    {
        /// <summary>
        /// The installing bundle version is appended to this value to name the shared event, so
        /// copies installing different bundle versions do not block each other.
        /// </summary>
        private const string AppInstanceGuid = "14FCC270-9559-4D2B-AA94-8BC5B09E2B17";

        private readonly IRegistrar _registrar;
        private readonly IKernel _kernel;
        /// <summary>
        /// Assigned in OnStartup before InitStatistics, because the crash handlers it attaches read
        /// this field.
        /// </summary>
        private IStatisticsRecorder _statisticsRecorder;
        private Mutex _mutex;
        /// <summary>
        /// True only when this process created the named mutex and so holds it; OnExit releases the
        /// mutex only in that case.
        /// </summary>
        private bool _ownsMutex;
        private SingleInstanceGuard _singleInstanceGuard;

        public Bootstrapper(IRegistrar registrar) : base(useApplication: true)
        {
            // Runs before the kernel exists and relies on Application.Current already being set.
            LoadBrandingResources();
            _registrar = registrar;
            _kernel = new StandardKernel();
            // Initialize leads to Configure, so _registrar and _kernel must be assigned before
            // this call.
            Initialize();
        }

        protected override void Configure()
        {
            _kernel.Bind<IEventAggregator>().To<EventAggregator>().InSingletonScope();
            _kernel.Bind<IWindowManager>().To<WindowManager>().InSingletonScope();
            // AppOrchestrator receives the WPF Application object as a constructor argument.
            _kernel.Bind<IAppOrchestrator>().To<AppOrchestrator>().InSingletonScope()
                .WithConstructorArgument(Application);
            _kernel.Bind<IViewModelProvider>().To<ViewModelProvider>().InSingletonScope();
            _kernel.Bind<IBurnOrchestrator>().To<BurnOrchestrator>().InSingletonScope();
            _kernel.Bind<BurnDetector>().ToSelf().InSingletonScope();
            _kernel.Bind<ManifestResolver>().ToSelf().InSingletonScope();
            _kernel.Bind<IBundleManifestReader>().To<BundleManifestReader>().InSingletonScope();
            _kernel.Bind<ILocalizedTextService>().To<LocalizedTextHelper>().InSingletonScope();
            _kernel.Bind<IVersionProvider>().To<AssemblyVersionProvider>().InSingletonScope();
            _kernel.Bind<IUsageStatisticsFactory>().To<UsageStatisticsFactory>().InSingletonScope();
            _kernel.Bind<IStatisticsRecorder>().To<StatisticsRecorder>().InSingletonScope();
            _kernel.Bind<IFileSystem>().To<FileSystem>().InSingletonScope();
            _kernel.Bind<IEnvironment>().To<Frontend.IO.Environment>().InSingletonScope();
            // DisplayRootViewFor<IShell> in OnStartup resolves the shell through this binding.
            _kernel.Bind<IShell>().To<ShellViewModel>().InSingletonScope();
            _kernel.Bind<ShellView>().ToSelf().InSingletonScope();

            // Runs after every default binding above, so the registrar sees a kernel that already
            // holds them.
            _registrar.Register(_kernel);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Resolution goes through the kernel by type only; the "as" cast yields null for an
            // unexpected type, which the null-conditional calls below tolerate.
            var burnOrchestrator = GetInstance(typeof(IBurnOrchestrator), "") as IBurnOrchestrator;
            var appOrc = GetInstance(typeof(IAppOrchestrator), "") as IAppOrchestrator;

            // Queued rather than run inline, but still on the UI thread, which then owns the
            // mutex; ReleaseMutex in OnExit is queued to the same thread for that reason.
            Execute.OnUIThreadAsync(SetupGlobalMutex);

            _statisticsRecorder = _kernel.Get<IStatisticsRecorder>();
            // Hooked before the single-instance check, so a crash in a second copy that is about
            // to quit is recorded too.
            InitStatistics();

            // IBurnContext has no binding in Configure, so the registrar must supply one or this
            // Get fails.
            _singleInstanceGuard = new SingleInstanceGuard(AppInstanceGuid + _kernel.Get<IBurnContext>().InstallingBundleVersion);

            // The first copy creates the event and gets true; a later copy with the same bundle
            // version opens the existing event and gets false.
            if (_singleInstanceGuard.TryRegisterNewInstance())
            {
                // The shell window appears only for the Full display mode; in any other mode Burn
                // still runs, without a root view.
                if (burnOrchestrator?.CurrentDisplay == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display.Full)
                {
                    DisplayRootViewFor<IShell>();
                }
                // The guard raises this event on its background listener thread, so the window
                // activation is marshalled to the UI thread.
                _singleInstanceGuard.ExistingInstanceWasSignaledFromAnotherProcess += (s, ea) => Execute.OnUIThreadAsync(() => appOrc?.ActivateMainWindow());

                burnOrchestrator?.Run();
            }
            else
            {
                // Sets the shared event, waking the listener thread in the first process.
                _singleInstanceGuard.SignalToExistingInstance();

                appOrc?.Quit(0);
            }
        }

        private void InitStatistics()
        {
            _statisticsRecorder.Init("middleware_installer", "");

            // The handler only records and does not set Handled, so the exception continues on its
            // normal path.
            Application.DispatcherUnhandledException += (sender, ex) =>
            {
                _statisticsRecorder.Record(StatisticsKeys.InstallerCrashed);
            };

            // Covers exceptions raised on threads other than the dispatcher's.
            AppDomain.CurrentDomain.UnhandledException += (sender, ex) =>
            {
                _statisticsRecorder.Record(StatisticsKeys.InstallerCrashed);
            };
        }

        /// <summary>
        /// Any failure while loading the theme dictionary is swallowed, so the installer starts
        /// with default styling.
        /// </summary>
        void LoadBrandingResources()
        {
            try
            {
                var resources = new ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/Frontend;component/Theme/Generic.xaml", UriKind.Absolute)
                };

                Application.Current.Resources.MergedDictionaries.Add(resources);
            }
            catch (Exception)
            {
                // Branding failure does not stop us
            }
        }

        /// <summary>
        /// We need a common place to release the mutex at the end of the bootstrapper process.
        /// </summary>
        private void SetupGlobalMutex()
        {
            // The doubled braces in the format string put one more pair of braces around the
            // argument, and the Global prefix makes the name visible across all sessions.
            var mutexName = string.Format(CultureInfo.InvariantCulture, "Global\\{{{0}}}", "{737B4AD1-3385-41D7-B0B0-3C3CAE341EF9}");
            // Passing true requests initial ownership, which is granted only when this call creates
            // the mutex; then this thread holds the lock until ReleaseMutex.
            this._mutex = new Mutex(true, mutexName, out _ownsMutex);

            // set up the mutex access control to allow other users to check it
            var accessRule = new MutexAccessRule(identity: new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                 eventRights: MutexRights.FullControl,
                                                 type: AccessControlType.Allow);
            // WorldSid is the Everyone group, so processes under other accounts can open the
            // mutex.
            var security = new MutexSecurity();
            security.AddAccessRule(accessRule);
            this._mutex.SetAccessControl(security);
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            // Avoids disposing the kernel twice if OnExit runs again.
            if (!_kernel.IsDisposed)
            {
                _kernel.Dispose();
            }

            // ReleaseMutex has to be called on the thread that holds the mutex, and only if it does.
            Execute.OnUIThreadAsync(() => { if (_ownsMutex) { _mutex.ReleaseMutex(); } });

            // It does not matter much when we dispose the _singleInstanceGuard, only that we do it after the services have shut down.
            Execute.OnUIThreadAsync(() => { _singleInstanceGuard.Dispose(); });

            base.OnExit(sender, e);
        }

        /// <summary>
        /// The key is ignored; every lookup is by type alone.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            return _kernel.Get(service);
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            return _kernel.GetAll(service);
        }

        protected override void BuildUp(object instance)
        {
            // Lets the kernel inject dependencies into an object it did not create.
            this._kernel.Inject(instance);
        }

        /// <summary>
        /// Caliburn.Micro looks in these assemblies when matching views to view models.
        /// </summary>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return new[]
            {
                typeof(Bootstrapper).Assembly
            };
        }
    }

    public class SingleInstanceGuard : DisposableBase
    {
        public event EventHandler ExistingInstanceWasSignaledFromAnotherProcess;

        private readonly string _appInstanceCode;
        /// <summary>
        /// Null until TryRegisterNewInstance runs; that makes a second call throw, makes
        /// SignalToExistingInstance a no-op before registration, and tells Dispose there is nothing
        /// to release.
        /// </summary>
        private EventWaitHandle _eventWaitHandle;
        private Thread _listenForInterprocessSignalsThread;
        private bool _stopListeningForInterprocessSignals;

        public SingleInstanceGuard(string appInstanceCode)
        {
            _appInstanceCode = appInstanceCode;
        }

        public void SignalToExistingInstance()
        {
            _eventWaitHandle?.Set();
        }

        public bool TryRegisterNewInstance()
        {
            if (_eventWaitHandle != null)
            {
                throw new InvalidOperationException("TryRegisterNewInstance may only be called once on a SingleInstanceGuard.");
            }

            // Opening and creating are one step, so of two copies starting at the same moment only
            // one creates the event.
            _eventWaitHandle = new EventWaitHandle(initialState: false, mode: EventResetMode.AutoReset, name: _appInstanceCode, createdNew: out var eventCreatedNew);

            // Only the process that created the event listens; a copy that opened an existing one
            // only signals it.
            if (eventCreatedNew)
            {
                _listenForInterprocessSignalsThread = new Thread(ListenForInterprocessSignalsThreadProc) { IsBackground = true };
                _listenForInterprocessSignalsThread.Start();
            }

            return eventCreatedNew;
        }

        /// <summary>
        /// Skips cleanup on the finalizer path, where the handle and thread fields may not be
        /// touched.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (!disposeManaged)
            {
                return;
            }

            if (_eventWaitHandle == null)
            {
                return;
            }

            // The flag is set before Set so the woken listener sees it on its next loop check, and
            // Join waits for that thread to end before the handle it waits on is disposed.
            _stopListeningForInterprocessSignals = true;
            _eventWaitHandle.Set();
            _listenForInterprocessSignalsThread?.Join();

            _eventWaitHandle.Dispose();
        }

        private void ListenForInterprocessSignalsThreadProc()
        {
            while (!_stopListeningForInterprocessSignals)
            {
                // Auto-reset mode releases one wait per Set and resets the event, so each signal
                // from another process wakes the loop once.
                _eventWaitHandle.WaitOne();
                OnExistingInstanceWasSignaledFromAnotherProcess();
            }
        }

        private void OnExistingInstanceWasSignaledFromAnotherProcess()
        {
            ExistingInstanceWasSignaledFromAnotherProcess?.Invoke(this, EventArgs.Empty);
        }
    }

    
}
