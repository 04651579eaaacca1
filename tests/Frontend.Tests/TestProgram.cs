/*
 * Composes the program as Bootstrapper.Configure and BurnRegistrar.Register do: the bootstrapper
 * application created by BootstrapperApplicationFactory over the Burn engine stand-in, Caliburn's
 * UI thread on a thread of its own, and a recording IAppOrchestrator in place of the WPF one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BurnEngine;
using Caliburn.Micro;
using Frontend.Burn;
using Frontend.Domain.Manifest;
using Frontend.Domain.Messages;
using Frontend.IO;
using Frontend.Services;
using Frontend.ViewModels;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Ninject;
using Tobii.Tech.NETCommon.Logging;
using Tobii.Tech.NETCommon.Logging.Statistics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Frontend.Tests
{
    /// <summary>
    /// Builds one complete program per instance. The set-up delegate configures the engine, the
    /// factory creates the application, and a fresh Ninject kernel gets singleton bindings. Every
    /// message published on the aggregator is recorded. Tests drive the program with Start, Press
    /// and the Wait methods, then dispose it.
    /// </summary>
    internal sealed class TestProgram : IDisposable
    {
        /// <summary>
        /// The engine is built over this file beside the test assembly.
        /// </summary>
        public static readonly string Manifest = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperApplicationData.xml");
        /// <summary>
        /// This is the upper bound for every WaitUntil, and so for WaitFor and WaitForQuit as well.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private readonly UiThread _uiThread = new UiThread();
        /// <summary>
        /// The queue is concurrent because messages may be published on the UI thread while the
        /// test thread reads them.
        /// </summary>
        private readonly ConcurrentQueue<object> _messages = new ConcurrentQueue<object>();
        private readonly MessageRecorder _recorder;

        public StandInEngine Engine { get; }
        public BurnBootstrapperApplication Application { get; }
        public IKernel Kernel { get; } = new StandardKernel();
        /// <summary>
        /// The cast holds because IAppOrchestrator is bound to RecordingAppOrchestrator as a
        /// singleton.
        /// </summary>
        public RecordingAppOrchestrator AppOrchestrator => (RecordingAppOrchestrator)Kernel.Get<IAppOrchestrator>();

        /// <summary>
        /// setUp runs on the engine before CreateCommand and before the application exists. The
        /// switches and variables set there are therefore what ProcessParameters reads.
        /// </summary>
        public TestProgram(Action<StandInEngine> setUp = null)
        {
            Engine = new StandInEngine(Manifest);
            setUp?.Invoke(Engine);
            var command = Engine.CreateCommand();
            Application = (BurnBootstrapperApplication)new BootstrapperApplicationFactory().Create(Engine, ref command);
            Engine.Application = Application;
            // Run() reads the command line and Burn variables this way before it starts WPF.
            typeof(BurnBootstrapperApplication).GetMethod("ProcessParameters", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Application, null);

            // PlatformProvider.Current and IoC.GetInstance are static, so each program replaces
            // the previous one's. The assembly attribute that turns off parallel tests keeps two
            // programs from using them at once.
            PlatformProvider.Current = _uiThread;
            Kernel.Bind<IEventAggregator>().To<EventAggregator>().InSingletonScope();
            Kernel.Bind<IAppOrchestrator>().To<RecordingAppOrchestrator>().InSingletonScope();
            Kernel.Bind<IViewModelProvider>().To<ViewModelProvider>().InSingletonScope();
            Kernel.Bind<IBurnOrchestrator>().To<BurnOrchestrator>().InSingletonScope();
            Kernel.Bind<BurnDetector>().ToSelf().InSingletonScope();
            Kernel.Bind<ManifestResolver>().ToSelf().InSingletonScope();
            Kernel.Bind<IBundleManifestReader>().To<BundleManifestReader>().InSingletonScope();
            Kernel.Bind<ILocalizedTextService>().To<LocalizedTextHelper>().InSingletonScope();
            Kernel.Bind<IVersionProvider>().To<AssemblyVersionProvider>().InSingletonScope();
            Kernel.Bind<IUsageStatisticsFactory>().To<UsageStatisticsFactory>().InSingletonScope();
            Kernel.Bind<IStatisticsRecorder>().To<StatisticsRecorder>().InSingletonScope();
            Kernel.Bind<IFileSystem>().To<FileSystem>().InSingletonScope();
            Kernel.Bind<IEnvironment>().To<Frontend.IO.Environment>().InSingletonScope();
            Kernel.Bind<IShell>().To<ShellViewModel>().InSingletonScope();
            // Adds the Burn-side bindings that the tests resolve from this kernel, such as
            // IBurnContext, ILogger and BurnApplier.
            new BurnRegistrar(Application).Register(Kernel);
            // Caliburn code that resolves through IoC gets its instances from this kernel.
            IoC.GetInstance = (service, key) => Kernel.Get(service);

            // The statistics recorder is initialised before test code runs, so records such as the
            // page-not-found one can be read through Statistics.
            Kernel.Get<IStatisticsRecorder>().Init("middleware_installer", "");
            _recorder = new MessageRecorder(_messages);
            // The recorder is subscribed last, so anything published before this point is not
            // recorded.
            Kernel.Get<IEventAggregator>().Subscribe(_recorder);
        }

        public T Get<T>() => Kernel.Get<T>();

        public IEnumerable<T> Messages<T>() => _messages.OfType<T>();

        /// <summary>
        /// Gives the state ids in the order their SetStateMessage was published; the wizard tests
        /// compare the whole sequence.
        /// </summary>
        public IEnumerable<string> States => Messages<SetStateMessage>().Select(m => m.StateId);

        public IReadOnlyList<KeyValuePair<string, object>> Statistics => ((StatisticsRecorder)Get<IStatisticsRecorder>()).Statistics.Records;

        /// <summary>
        /// Starts the wizard as Bootstrapper.OnStartup does: the shell is shown for a full display,
        /// and each page it activates gets a view attached, as Caliburn's binder does.
        /// </summary>
        public ShellViewModel Shell => (ShellViewModel)Get<IShell>();

        /// <summary>
        /// Only a full display activates the shell. Run is called in every case, on the calling
        /// thread.
        /// </summary>
        public void Start()
        {
            if (Get<IBurnOrchestrator>().CurrentDisplay == Display.Full)
            {
                var shell = Shell;
                // Each page that becomes active and is view-aware gets a plain object attached as
                // its view.
                shell.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(shell.ActiveItem) && shell.ActiveItem is IViewAware page)
                    {
                        // The attach is queued rather than run inline, so it happens after the
                        // activation in progress has finished on the UI thread.
                        Execute.BeginOnUIThread(() => page.AttachView(new object()));
                    }
                };
                // Activation runs on the UI thread, and the test thread waits for it to finish.
                Execute.OnUIThread(() => ((IActivate)shell).Activate());
            }
            Get<IBurnOrchestrator>().Run();
        }

        /// <summary>
        /// Waits for the page, then presses one of its buttons on the UI thread, as a click does.
        /// </summary>
        public void Press<TPage>(Action<TPage> button)
        {
            // Polls until the shell's active page has the expected type, failing on a timeout or a
            // UI thread error.
            WaitUntil(() => Shell.ActiveItem is TPage);
            // The button runs on the UI thread, and the call returns only after it has finished.
            Execute.OnUIThread(() => button((TPage)Shell.ActiveItem));
        }

        /// <summary>
        /// Ticks the license box and presses Next, as the user does.
        /// </summary>
        public void AgreeToLicense() => Press<LicenseAgreementPageViewModel>(page => { page.Agree = true; page.NextButton(); });

        public void WaitUntil(Func<bool> condition)
        {
            // The spin also stops on a UI thread error, so a failing handler is reported by the
            // next assert instead of as a timeout.
            Assert.True(SpinWait.SpinUntil(() => _uiThread.Error != null || condition(), Timeout), "timed out");
            Assert.Null(_uiThread.Error);
            // Lets the UI thread finish the work it is doing.
            Execute.OnUIThread(() => { });
        }

        /// <summary>
        /// Returns the earliest recorded message of type T, not the latest.
        /// </summary>
        public T WaitFor<T>() where T : class
        {
            WaitUntil(() => Messages<T>().Any());
            return Messages<T>().First();
        }

        public int WaitForQuit()
        {
            // ExitCode stays null until the wizard calls Quit on the recording orchestrator.
            WaitUntil(() => AppOrchestrator.ExitCode != null);
            return AppOrchestrator.ExitCode.Value;
        }

        public void Dispose()
        {
            // The UI thread is stopped first, letting queued work run for up to five seconds. Only
            // then are the kernel and its singletons disposed.
            _uiThread.Dispose();
            Kernel.Dispose();
        }

        /// <summary>
        /// It handles IHandle&lt;object&gt;, so the aggregator hands it each published message
        /// whatever its type.
        /// </summary>
        private sealed class MessageRecorder : IHandle<object>
        {
            private readonly ConcurrentQueue<object> _messages;

            public MessageRecorder(ConcurrentQueue<object> messages)
            {
                _messages = messages;
            }

            public void Handle(object message)
            {
                _messages.Enqueue(message);
            }
        }
    }

    /// <summary>
    /// Records what the wizard asks of the application; like the real one, OnInstallComplete
    /// reports with AfterInstallMessage.
    /// </summary>
    internal sealed class RecordingAppOrchestrator : IAppOrchestrator
    {
        private readonly IEventAggregator _events;

        public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();
        /// <summary>
        /// Stays null until Quit is called; WaitForQuit polls it.
        /// </summary>
        public int? ExitCode { get; private set; }

        public RecordingAppOrchestrator(IEventAggregator events)
        {
            _events = events;
        }

        public void InitializeMainWindow() => Calls.Enqueue(nameof(InitializeMainWindow));
        public void ActivateMainWindow() => Calls.Enqueue(nameof(ActivateMainWindow));
        public void HideMainWindow() => Calls.Enqueue(nameof(HideMainWindow));
        public void OpenSupportLink() => Calls.Enqueue(nameof(OpenSupportLink));

        public void OnInstallComplete()
        {
            Calls.Enqueue(nameof(OnInstallComplete));
            // IsSuccess is always true here, and the message goes out on the UI thread.
            _events.PublishOnUIThread(new AfterInstallMessage { IsSuccess = true });
        }

        public void Quit(int errorCode)
        {
            Calls.Enqueue(nameof(Quit));
            // Only the code is recorded and nothing ends, so a test can still read state after the
            // quit.
            ExitCode = errorCode;
        }
    }

    /// <summary>
    /// Caliburn's UI thread, as WPF's dispatcher gives it: work queued from other threads runs there
    /// one item at a time.
    /// </summary>
    internal sealed class UiThread : IPlatformProvider, IDisposable
    {
        /// <summary>
        /// The UI thread's loop ends once adding is completed and every queued action has run.
        /// </summary>
        private readonly BlockingCollection<System.Action> _work = new BlockingCollection<System.Action>();
        /// <summary>
        /// View lookups and view events are passed unchanged to Caliburn's default provider.
        /// </summary>
        private readonly IPlatformProvider _views = new DefaultPlatformProvider();
        private readonly Thread _thread;

        public Exception Error { get; private set; }

        public UiThread()
        {
            // Runs queued actions in order. OnUIThreadAsync wraps each one to catch its
            // exceptions, so one failure does not end the loop.
            _thread = new Thread(() =>
            {
                foreach (var work in _work.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool InDesignMode => false;

        /// <summary>
        /// Queues the action and returns at once; a failure is still kept in Error.
        /// </summary>
        public void BeginOnUIThread(System.Action action) => OnUIThreadAsync(action);

        public Task OnUIThreadAsync(System.Action action)
        {
            var done = new TaskCompletionSource<object>();
            _work.Add(() =>
            {
                try
                {
                    action();
                    done.SetResult(null);
                }
                catch (Exception ex)
                {
                    // Keeps only the first error, which WaitUntil reports.
                    Error = Error ?? ex;
                    // The task faults too, so a caller blocked in OnUIThread gets the exception
                    // back, wrapped by Wait in an AggregateException.
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        public void OnUIThread(System.Action action)
        {
            // On the UI thread the action runs inline, because queueing and then waiting there
            // would block the only thread that drains the queue.
            if (Thread.CurrentThread == _thread)
            {
                action();
            }
            else
            {
                OnUIThreadAsync(action).Wait();
            }
        }

        public object GetFirstNonGeneratedView(object view) => _views.GetFirstNonGeneratedView(view);
        public void ExecuteOnFirstLoad(object view, Action<object> handler) => _views.ExecuteOnFirstLoad(view, handler);
        public void ExecuteOnLayoutUpdated(object view, Action<object> handler) => _views.ExecuteOnLayoutUpdated(view, handler);
        public System.Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) => _views.GetViewCloseAction(viewModel, views, dialogResult);

        /// <summary>
        /// Lets the work already queued finish.
        /// </summary>
        public void Dispose()
        {
            _work.CompleteAdding();
            // Join waits at most five seconds and its result is ignored, so an action that never
            // finishes cannot hang disposal.
            _thread.Join(TimeSpan.FromSeconds(5));
        }
    }
}
