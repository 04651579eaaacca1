/*
 * Drives the progress page for install, uninstall and update. On activation it publishes a
 * WorkingStatusMessage that disables closing, shows the preparing header and publishes a
 * BurnStartMessage, then reacts to messages from the event aggregator. Progress messages update
 * the bar and the status text, and the first progress message after a PlanCompletedMessage
 * switches the header to the in-progress text. A BurnDoneMessage hides the progress and publishes
 * a ChangePageMessage whose transition, and optional argument pair, depend on the result and the
 * restart state; the shell resolves that transition against its flow table.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Extensions;
using Frontend.Services;
using Frontend.VisualFlow;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using LogLevel = Frontend.Diagnostics.LogLevel;

namespace Frontend.ViewModels
{
    public class InstallingPageViewModel : Screen,
        IHandle<BurnProgressMessage>,
        IHandle<PlanCompletedMessage>,
        IHandle<BurnDoneMessage>
    {
        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;
        private readonly ILogger _logger;
        private readonly ILocalizedTextService _localizedText;

        private int _progressPercentage;
        private string _installationPhaseName;
        private string _progressMessage;
        private bool _installationProgressIsVisible;
        /// <summary>
        /// Starts true so the bar animates until a progress message carries a value above zero;
        /// nothing in this class sets it back to true.
        /// </summary>
        private bool _isProgressIndeterminate = true;
        /// <summary>
        /// Set by the PlanCompletedMessage handler and cleared by StartInstallation and by the
        /// first progress message that follows it, which is when the header switches to the
        /// in-progress text.
        /// </summary>
        private bool _installationPhaseNameChangePending;

        public int ProgressPercentage
        {
            get => _progressPercentage;
            // Each setter in this class returns early on an unchanged value, so bindings are
            // notified only on real changes.
            set
            {
                if (_progressPercentage == value)
                {
                    return;
                }
                _progressPercentage = value;
                NotifyOfPropertyChange();
            }
        }

        public string InstallationPhaseName
        {
            get => _installationPhaseName;
            set
            {
                if (string.Equals(_installationPhaseName, value))
                {
                    return;
                }
                _installationPhaseName = value;
                NotifyOfPropertyChange();
            }
        }

        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                if (string.Equals(_progressMessage, value))
                {
                    return;
                }
                _progressMessage = value;
                NotifyOfPropertyChange();
            }
        }

        public bool InstallationProgressIsVisible
        {
            get => _installationProgressIsVisible;
            set
            {
                if (_installationProgressIsVisible == value)
                {
                    return;
                }
                _installationProgressIsVisible = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsProgressIndeterminate
        {
            get => _isProgressIndeterminate;
            set
            {
                if (_isProgressIndeterminate == value)
                {
                    return;
                }
                _isProgressIndeterminate = value;
                NotifyOfPropertyChange();
            }
        }

        public InstallingPageViewModel(IEventAggregator events, IBurnOrchestrator burnOrchestrator, ILogger logger, ILocalizedTextService localizedText)
        {
            this._events = events;
            _orchestrator = burnOrchestrator;
            _logger = logger;
            _localizedText = localizedText;

            // The Handle methods receive messages from construction until the page is deactivated,
            // when the lambda below removes the subscription.
            _events.Subscribe(this);

            // Unsubscribe from events when we exit
            Deactivated += (s1, e1) => { _events.Unsubscribe(this); };
        }

        public void StartInstallation()
        {
            // Sent first so the shell disables its close command while Burn runs.
            _events.PublishOnUIThread(new WorkingStatusMessage(true));

            InstallationProgressIsVisible = true;

            InstallationPhaseName = _localizedText.GetPreparingHeader();
            // Cleared so the header stays on the preparing text until a PlanCompletedMessage
            // arrives and a progress message follows it.
            _installationPhaseNameChangePending = false;

            // For an update the Install launch action is sent whatever CurrentInstallerGuideAction
            // holds; otherwise the action the shell stored on the orchestrator when it switched
            // state is used.
            if (_orchestrator.IsUpdate)
            {
                _events.PublishOnUIThread(new BurnStartMessage(InstallerGuideActions.Install.ToLaunchAction()));
            }
            else
            {
                _events.PublishOnUIThread(new BurnStartMessage(_orchestrator.CurrentInstallerGuideAction.ToLaunchAction()));
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            StartInstallation();
        }

        public void Handle(BurnProgressMessage message)
        {
            // For example, a progress of 0 keeps the bar indeterminate with the status text for 0,
            // while 35 makes it determinate and shows the text for 35, or the rollback text when
            // IsRollback is set.
            ProgressPercentage = message.Progress;

            // After first real progress value progressbar should not be indeterminate anymore
            if (ProgressPercentage > 0)
            {
                IsProgressIndeterminate = false;
            }

            if (message.IsRollback)
            {
                ProgressMessage = _localizedText.GetRollbackStatusText(ProgressPercentage);
            }
            else
            {
                ProgressMessage = _localizedText.GetProgressStatusText(ProgressPercentage);
            }

            // This is a hack because we want the synchronous calls (sent to phase1 in UI thread) to be finished before
            // switching to the "Installing..." header. These synchronous calls cause the UI thread to be blocked until
            // they complete normally (or cancel), and so we delay updating the UI until after we've received our first
            // BurnProgressMessage.
            if (_installationPhaseNameChangePending)
            {
                InstallationPhaseName = _localizedText.GetInProgressHeader();
                _installationPhaseNameChangePending = false;
            }
        }

        public void Handle(BurnDoneMessage message)
        {
            // Clearing the text and hiding the bar happen before the switch, so they apply to
            // every result, including one that throws.
            ProgressMessage = string.Empty;
            InstallationProgressIsVisible = false;

            _logger.Information(
                $"Installing page receives {nameof(BurnDoneMessage)}: Result={message.Result}, Status={message.Status}, Restart={message.Restart}, Message={message.ErrorMessage}");

            // None and Ok both count as success, and the restart state picks among the three
            // success transitions, falling back to plain success when no restart was initiated or
            // required. Error and Restart attach one argument pair that the shell merges into the
            // SetStateMessage for the target page. Any other result throws
            // ArgumentOutOfRangeException.
            switch (message.Result)
            {
                case Result.None:
                case Result.Ok:
                    StateTransition transition = StateTransition.InstallationSuccess;

                    if (message.Restart == ApplyRestart.RestartInitiated)
                    {
                        transition = StateTransition.InstallationSuccessRestartInitiated;
                    }
                    else if (message.Restart == ApplyRestart.RestartRequired)
                    {
                        transition = StateTransition.InstallationSuccessRestartRequired;
                    }

                    _events.PublishOnUIThread(new ChangePageMessage(transition));

                    break;

                case Result.Error:
                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.InstallationError,
                        new KeyValuePair<string, object>("ERROR_MESSAGE", message.ErrorMessage)));

                    break;

                case Result.Restart:
                    _logger.Write(LogLevel.Debug, "**** InstallingPageViewModel.Handle: BurnDoneMessage.Restart is handled");

                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.ForceRestart,
                        new KeyValuePair<string, object>("FORCE_RESTART", message.Restart)));

                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Handle(PlanCompletedMessage message)
        {
            // Only arms the header change; the switch itself waits for the next progress message.
            _installationPhaseNameChangePending = true;
        }
    }
}
