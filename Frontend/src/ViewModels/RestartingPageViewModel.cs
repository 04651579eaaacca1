/*
 * Shows the page displayed while the machine restarts, with texts taken once from the localized
 * text service in the constructor. Creating the page publishes a working status of false. The
 * end-installation button publishes a Quit page change, the same flow as the restart-required page
 * but with the restarting header and message.
 */
using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    public sealed class RestartingPageViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;

        public string Caption { get; private set; }
        public string Message { get; private set; }

        private string _endInstallationAction;
        public string EndInstallationAction
        {
            get => _endInstallationAction;
            set
            {
                // Assigning the same text skips the store and the expression-based notification,
                // though the name-based one after the block still fires.
                if (value != _endInstallationAction)
                {
                    _endInstallationAction = value;
                    NotifyOfPropertyChange(() => EndInstallationAction);
                }
                    NotifyOfPropertyChange(nameof(EndInstallationAction));
            }
        }

        public RestartingPageViewModel(IEventAggregator events, IBurnOrchestrator burnOrchestrator, ILocalizedTextService localizedText)
        {
            _events = events;
            _orchestrator = burnOrchestrator;

            _events.PublishOnUIThread(new WorkingStatusMessage(false));
            
            // Reuses the success page's button text from GetSuccessEndInstallationButtonText.
            EndInstallationAction = localizedText.GetSuccessEndInstallationButtonText();
            Caption = localizedText.GetRestartingHeader();
            Message = localizedText.GetRestartingMessageText();
        }

        public void EndInstallationButton()
        {
            // Quit is published regardless of the current installer guide action.
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }
    }
}
