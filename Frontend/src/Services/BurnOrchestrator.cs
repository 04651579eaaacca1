/*
 * Drives the whole Burn session through event-aggregator messages. Run publishes
 * BurnInitializeMessage. Its handler loads the manifest, runs detection, chooses
 * CurrentInstallerGuideAction and publishes BurnInitializedMessage. That handler switches the page
 * and, when no UI is shown, publishes BurnStartMessage to plan or BurnDoneMessage to finish; the
 * planner's PlanCompletedMessage then triggers apply. Start has to run before Run, because it
 * subscribes this instance and reads the display and launch action from the Burn context; other
 * services such as the localized text helper read CurrentInstallerGuideAction afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Manifest;
using Frontend.Domain.Messages;
using Frontend.Extensions;
using Frontend.VisualFlow;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Ninject;
using PackageState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState;

namespace Frontend.Services
{
    public sealed class BurnOrchestrator : IBurnOrchestrator,
        IHandleWithTask<BurnInitializeMessage>,
        IHandle,
        IHandleWithTask<BurnStartMessage>,
        IHandleWithTask<PlanCompletedMessage>,
        IHandle<BurnInitializedMessage>,
        IHandle<BurnDoneMessage>,
        IStartable
    {
        private readonly ManifestResolver _resolver;
        private readonly BurnDetector _detector;
        private readonly BurnPlaner _planer;
        private readonly BurnApplier _applier;
        private readonly IEventAggregator _events;

        /// <summary>
        /// Set by the initialize handler from the resolver's cached manifest; it is null until
        /// then.
        /// </summary>
        private BundleManifest _manifest;

        private readonly IAppOrchestrator _appOrchestrator;

        private readonly ILogger _logger;

        // The current guide action that's being handled
        public InstallerGuideActions CurrentInstallerGuideAction { get; set; }

        // The current display and launch action
        public LaunchAction CurrentLaunchAction { get; set; }
        public Display CurrentDisplay { get; set; }

        // whether this is an update
        public bool IsUpdate { get; set; }

        public BurnOrchestrator(ILogger logger, ManifestResolver resolver, BurnDetector detector, BurnPlaner planer, BurnApplier applier, IEventAggregator events, IAppOrchestrator appOrchestrator)
        {
            _logger = logger;
            _resolver = resolver;
            _detector = detector;
            _planer = planer;
            _applier = applier;
            _events = events;
            _appOrchestrator = appOrchestrator;
            IsUpdate = false;
        }

        public void Start()
        {
            _events.Subscribe(this);
            // Display, launch action and update flag are read once here; Run and the handlers rely
            // on these copies.
            CurrentLaunchAction = _planer.Context.GetAction();
            CurrentDisplay = _planer.Context.GetDisplay();
            IsUpdate = _planer.Context.IsUpdate;
        }

        public void Stop()
        {
            _events.Unsubscribe(this);
        }

        public void Run()
        {
            // Only a full UI gets the start page, but initialization is published for every
            // display mode.
            if (CurrentDisplay == Display.Full)
            {
                _logger.Information("BURNORC: show the first page");
                _events.PublishOnUIThread(new SetStateMessage("START"));
            }

            _logger.Information("BURNORC: initializing Burn");
            _events.PublishOnBackgroundThread(new BurnInitializeMessage());
        }

        public Task Handle(BurnInitializeMessage message)
        {
            // Detection blocks until Burn reports completion, so it runs on a pool thread instead
            // of the thread that publishes the message.
            return Task.Run(() =>
            {
                _logger.Information("BURNORC: Burn initialize message processing...");
                _manifest = _resolver.GetManifest();
                var result = _detector.Detect(_manifest);
                // The context's update flag takes precedence over the launch action.
                if (IsUpdate)
                {
                    _logger.Information("BURNORC: It's an update!");
                    CurrentInstallerGuideAction = InstallerGuideActions.Update;
                }
                else
                {
                    _logger.Information($"BURNORC: planner detected the current action as [{_planer.Context.GetAction()}]");
                    // Launch actions other than Uninstall, UpdateReplace and Install leave
                    // CurrentInstallerGuideAction at whatever value it already had.
                    if (_planer.Context.GetAction() == LaunchAction.Uninstall)
                    {
                        _logger.Information("BURNORC: It's an uninstallation!");
                        CurrentInstallerGuideAction = InstallerGuideActions.Uninstall;
                    }
                    else if (_planer.Context.GetAction() == LaunchAction.UpdateReplace)
                    {
                        _logger.Information("BURNORC: It's an update (via update+replace)!");
                        CurrentInstallerGuideAction = InstallerGuideActions.Update;
                    }
                    else if (_planer.Context.GetAction() == LaunchAction.Install)
                    {
                        _logger.Information("BURNORC: It's an installation!");
                        // Installed comes from DetectBegin, meaning Burn reports this bundle
                        // itself as installed.
                        if (result.Installed)
                        {
                            _logger.Information("BURNORC: already installed, doing nothing");
                            CurrentInstallerGuideAction = InstallerGuideActions.DoNothing;
                        }
                        else
                        {
                            // Permanent packages are ignored here. If only permanent packages are
                            // Present, the decision falls through to the related-bundle check.
                            if (result.Manifest.Packages.Any(t => !t.Permanent && t.State == PackageState.Present))
                            {
                                _logger.Information("BURNORC: there are already installed packages, so this will be an update");
                                _logger.Information("BURNORC: the packages are:");
                                foreach (var package in result.Manifest.Packages.Where(t => !t.Permanent && t.State == PackageState.Present))
                                {
                                    _logger.Information("id='" + package.Package + "', name='" + package.DisplayName + "', version='" + package.Version + "', type='" + package.PackageType + "', condition=" + package.InstallCondition);
                                }
                                CurrentInstallerGuideAction = InstallerGuideActions.Update;
                            }
                            else if (result.InstalledVersion != null || result.RelatedBundlesPackagesDetected)
                            {
                                _logger.Information("BURNORC: related bundle/packages detected, so this will be an update");

                                if (result.InstalledVersion != null)
                                {
                                    _logger.Information($"BURNORC: the related bundle version is: {result.InstalledVersion}");
                                }

                                CurrentInstallerGuideAction = InstallerGuideActions.Update;
                            }
                            else
                            {
                                _logger.Information("BURNORC: no packages are already installed, so this will be a new installation");
                                CurrentInstallerGuideAction = InstallerGuideActions.Install;
                            }
                        }
                    }
                }
                // The chosen action is already stored on this instance. The message carries the
                // detection result and is handled on the UI thread.
                _events.PublishOnUIThread(new BurnInitializedMessage(result));
            });
        }

        public void Handle(BurnInitializedMessage message)
        {
            _logger.Information($"BURNORC: Burn initialization completed, installer guide action is {CurrentInstallerGuideAction}");
            // Repair has no case here, so it publishes no page change.
            switch (CurrentInstallerGuideAction)
            {
                case InstallerGuideActions.Uninstall:
                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.ConfirmUninstall));
                    break;
                case InstallerGuideActions.Install:
                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.NotInstalled));
                    break;
                case InstallerGuideActions.Update:
                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Update));
                    break;
                case InstallerGuideActions.DoNothing:
                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.AlreadyInstalled));
                    break;
            }

            // With Display.None nothing waits for the user, so the flow continues on its own.
            // DoNothing goes straight to done; any other action is converted with ToLaunchAction
            // and planned.
            if (CurrentDisplay == Display.None)
            {
                if (CurrentInstallerGuideAction == InstallerGuideActions.DoNothing)
                {
                    _logger.Information("Installer action=DoNothing while in a silent mode. Proceeding right to the InstallationDone mode.");
                    _events.PublishOnBackgroundThread(new BurnDoneMessage());
                }
                else
                {
                    _events.PublishOnBackgroundThread(new BurnStartMessage(CurrentInstallerGuideAction.ToLaunchAction()));
                }
            }
        }

        public Task Handle(BurnStartMessage message)
        {
            // Plan only asks the engine to start. The planner publishes PlanCompletedMessage when
            // Burn finishes, and the next handler picks that up.
            return Task.Run(() =>
            {
                _planer.Plan(message.Action);
            });
        }

        public Task Handle(PlanCompletedMessage message)
        {
            // Apply is started on a pool thread rather than on the publishing thread.
            return Task.Run(() =>
            {
                _applier.Apply();
            });
        }

        public void Handle(BurnDoneMessage message)
        {
            // Only silent mode quits here, passing the message's error code along; with a UI this
            // handler does nothing.
            if (CurrentDisplay == Display.None)
            {
                // Quiet (silent) installation, shut down the app
                _logger.Information("Silent installation completed. Closing the application.");
                _appOrchestrator.Quit(message.ErrorCode);
            }
        }
    }
}
