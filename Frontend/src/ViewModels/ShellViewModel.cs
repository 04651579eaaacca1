/*
 * Hosts the installer wizard as a state machine: a static table maps each state id to a page
 * view-model type and to the transitions allowed from that state. Pages publish a
 * ChangePageMessage naming a transition; the shell looks it up in the current state, merges the
 * arguments and publishes a SetStateMessage. That message's handler updates the orchestrator's
 * guide action, resolves the state, obtains the page from the view-model provider and activates it
 * if the page's BeforeActivation allows. The close command quits the application with code 0, is
 * enabled on initialization, and is disabled while a WorkingStatusMessage reports work in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Helpers;
using Frontend.Services;
using Frontend.VisualFlow;
using Tobii.Tech.NETCommon.Logging.Statistics;
using Action = System.Action;

namespace Frontend.ViewModels
{
    public sealed class ShellViewModel : Conductor<object>, IShell,
        IHandle<ChangePageMessage>,
        IHandle<SetStateMessage>,
        IHandle<WorkingStatusMessage>
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private readonly IViewModelProvider _viewModelProvider;
        private readonly IBurnOrchestrator _burnOrchestrator;
        private readonly ILogger _logger;
        private readonly IStatisticsRecorder _statisticsRecorder;

        /// <summary>
        /// Null until the first SetStateMessage resolves a state that has a view type; until then
        /// every ChangePageMessage is ignored.
        /// </summary>
        private FlowState _currentState;
        private CloseWindowCommand _closeCommand;

        // All the possible states of Burn installer wizard
        private static readonly FlowState[] _flowStates = new[]
        {
            new FlowState
            {
                // Each state lists its transitions as pairs of StateTransition and target id. A
                // target that matches no Id in this table, or an Id with a null ViewType such as
                // REPAIR and NEXT, ends in the not-found branch of Handle(SetStateMessage), and
                // the page does not change.
                Id = "START",
                ViewType = typeof(StartPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.ConfirmUninstall, "CONFIRMUNINSTALL"),
                    new FlowTransitionData(StateTransition.AlreadyInstalled, "INSTALLED"),
                    new FlowTransitionData(StateTransition.Update, "LICENSE"),
                    new FlowTransitionData(StateTransition.NotInstalled, "LICENSE")
                }
            },
            new FlowState
            {
                Id = "INSTALLED",
                ViewType = typeof(AlreadyInstalledViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "AFTER_INSTALL"),
                    new FlowTransitionData(StateTransition.Uninstall, "UNINSTALL"),
                    new FlowTransitionData(StateTransition.Repair, "REPAIR"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "LICENSE",
                ViewType = typeof(LicenseAgreementPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "INSTALLING"),
                    new FlowTransitionData(StateTransition.Update, "UPDATE"),
                }
            },
            new FlowState
            {
                Id = "CONFIRMUNINSTALL",
                ViewType = typeof(ConfirmUninstallViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "UNINSTALL"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "UNINSTALL",
                ViewType = typeof(InstallingPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.InstallationSuccess, "INSTALL SUCCESS"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartInitiated, "INSTALL SUCCESS RESTARTING"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartRequired, "INSTALL SUCCESS SHOULD RESTART"),
                    new FlowTransitionData(StateTransition.InstallationError, "INSTALL ERROR"),
                }
            },
            new FlowState
            {
                Id = "UPDATE",
                ViewType = typeof(InstallingPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.InstallationSuccess, "INSTALL SUCCESS"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartInitiated, "INSTALL SUCCESS RESTARTING"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartRequired, "INSTALL SUCCESS SHOULD RESTART"),
                    new FlowTransitionData(StateTransition.InstallationError, "INSTALL ERROR"),
                    new FlowTransitionData(StateTransition.ForceRestart, "FORCE RESTART"),
                }
            },
            new FlowState
            {
                Id = "REPAIR",
                ViewType = null,
                Transitions = new FlowTransitionData[]{},
            },
            new FlowState
            {
                Id = "INSTALLING",
                ViewType = typeof(InstallingPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.InstallationSuccess, "INSTALL SUCCESS"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartInitiated, "INSTALL SUCCESS RESTARTING"),
                    new FlowTransitionData(StateTransition.InstallationSuccessRestartRequired, "INSTALL SUCCESS SHOULD RESTART"),
                    new FlowTransitionData(StateTransition.InstallationError, "INSTALL ERROR"),
                    new FlowTransitionData(StateTransition.ForceRestart, "FORCE RESTART"),
                }
            },
            new FlowState
            {
                Id = "INSTALL SUCCESS",
                ViewType = typeof(SuccessPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "AFTER_INSTALL"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "INSTALL SUCCESS RESTARTING",
                ViewType = typeof(RestartingPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "INSTALL SUCCESS SHOULD RESTART",
                ViewType = typeof(RestartRequiredPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "INSTALL ERROR",
                ViewType = typeof(ErrorPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "???"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "GENERIC ERROR",
                ViewType = typeof(ErrorPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "???"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "FORCE RESTART",
                ViewType = typeof(ForceRestartPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Next, "???"),
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "AFTER_INSTALL",
                ViewType = typeof(AfterInstallPageViewModel),
                Transitions = new[]
                {
                    new FlowTransitionData(StateTransition.Quit, "QUIT")
                }
            },
            new FlowState
            {
                Id = "NEXT",
                ViewType = null,
                Transitions = new FlowTransitionData[]{}
            }
        };

        public ShellViewModel(
            IEventAggregator events,
            IAppOrchestrator appOrchestrator,
            IViewModelProvider viewModelProvider,
            IBurnOrchestrator burnOrchestrator,
            IBurnContext burnContext,
            ILogger logger,
            IStatisticsRecorder statisticsRecorder)
        {
            _events = events;
            _events.Subscribe(this);
            _appOrchestrator = appOrchestrator;
            _viewModelProvider = viewModelProvider;
            _burnOrchestrator = burnOrchestrator;
            _logger = logger;
            _statisticsRecorder = statisticsRecorder;

            // The command starts unable to execute; OnInitialize enables it and
            // WorkingStatusMessage toggles it afterwards.
            CloseCommand = new CloseWindowCommand(() =>
            {
                _appOrchestrator.Quit(0);
            });

            // The chained assignment stores the product title both in the static
            // LocalizedTextHelper.ProductTitle and as the window's display name.
            DisplayName = LocalizedTextHelper.ProductTitle = burnContext.ProductTitle;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            CloseCommand.SetCanExecute(true);
            _appOrchestrator.InitializeMainWindow();
        }

        public CloseWindowCommand CloseCommand
        {
            get => _closeCommand;
            private set
            {
                // Reference comparison: assigning the same command instance again raises no change
                // notification.
                if (ReferenceEquals(_closeCommand, value))
                {
                    return;
                }
                _closeCommand = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Minimal ICommand whose enabled state is set only from outside through SetCanExecute;
        /// CanExecute ignores its parameter.
        /// </summary>
        public class CloseWindowCommand : ICommand
        {
            private readonly Action _executeAction;
            private bool _canExecute;

            public CloseWindowCommand(Action executeAction)
            {
                _executeAction = executeAction;
            }

            public void SetCanExecute(bool canExecute)
            {
                _canExecute = canExecute;
                // Raised on every call, even when the value is unchanged, so bound controls
                // re-query CanExecute.
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            public bool CanExecute(object parameter)
            {
                return _canExecute;
            }

            public void Execute(object parameter)
            {
                // Runs the action whatever _canExecute holds; gating depends on the bound control
                // calling CanExecute first.
                _executeAction?.Invoke();
            }

            public event EventHandler CanExecuteChanged;
        }

        public void Handle(ChangePageMessage message)
        {
            if (_currentState == null)
            {
                return;
            }

            _logger.Information("Page transition requested: {0} -> {1}", _currentState.Id, message.Transition);

            // Only the first transition with a matching id in the current state counts.
            var transition = _currentState.Transitions.FirstOrDefault(p => p.TransitionId == message.Transition);

            // A transition with no target, or one leading back to the current state, publishes
            // nothing, so the page stays as it is.
            if (transition.TargetStateId != null && transition.TargetStateId != _currentState.Id)
            {
                _logger.Information("Transitioning to {0}", transition.TargetStateId);
                // Arguments from the table come first and are treated as empty when null. Union
                // then appends the message's arguments and drops only pairs equal in both key and
                // value, so the same key with two different values appears twice. For example, no
                // table arguments plus a message pair ERROR_MESSAGE yield that single pair.
                var args = transition.Args ?? new KeyValuePair<string, object>[0];

                if (message.Args != null && message.Args.Any())
                {
                    args = args.Union(message.Args).ToArray();
                }

                _events.PublishOnUIThread(new SetStateMessage(transition.TargetStateId, args));
            }
        }

        public void Handle(SetStateMessage message)
        {
            // The guide action is stored before the state lookup, so it changes even if the lookup
            // below then fails. QUIT quits with exit code 0 and skips the lookup entirely.
            switch (message.StateId)
            {
                case "QUIT":
                    _appOrchestrator.Quit(0);

                    return;

                case "UNINSTALL":
                    _burnOrchestrator.CurrentInstallerGuideAction = InstallerGuideActions.Uninstall;
                    break;

                case "INSTALL":
                    _burnOrchestrator.CurrentInstallerGuideAction = InstallerGuideActions.Install;
                    break;

                case "UPDATE":
                    _burnOrchestrator.CurrentInstallerGuideAction = InstallerGuideActions.Update;
                    break;
            }

            var flowState = _flowStates.FirstOrDefault(s => s.Id == message.StateId);

            if (flowState == null || flowState.ViewType == null)
            {
                _logger.Error("Page {0} not found. Transition skipped.", message.StateId);
                _statisticsRecorder.Record(StatisticsKeys.PageNotFoundError, message.StateId);
                return;
            }

            // The state becomes current before the page is fetched, so a later ChangePageMessage
            // is resolved against it even if the page is null or refuses activation.
            _currentState = flowState;

            var page = _viewModelProvider.GetView(_currentState.ViewType);

            if (page != null)
            {
                var canActivate = true;

                if (page is IVisualFlowPage flowPage)
                {
                    // A flow page receives the merged arguments, such as ERROR_MESSAGE or
                    // FORCE_RESTART, and can stop its own activation by returning false.
                    canActivate = flowPage.BeforeActivation(message.Args);
                }

                if (canActivate)
                {
                    // Conductor<object> holds a single active item, so activating this page
                    // replaces the previous one.
                    ActivateItem(page);
                }
            }
        }

        public void Handle(WorkingStatusMessage message)
        {
            // Closing is allowed only while no work is reported; InstallingPageViewModel sends
            // true when it starts Burn.
            CloseCommand.SetCanExecute(!message.IsWorking);
        }
    }
}
