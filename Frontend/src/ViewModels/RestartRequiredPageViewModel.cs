/*
 * Shows the restart-required page. Its constructor publishes a working status of false and loads
 * the caption, message and button text once from the localized text service. The end-installation
 * button publishes a Quit page change through the event aggregator; this page subscribes to no
 * messages.
 */
using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    public sealed class RestartRequiredPageViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;

        public string Caption { get; private set; }
        public string Message { get; private set; }

        private string _endInstallationAction;
        public string EndInstallationAction
        {
            get => _endInstallationAction;
            set
            {
                // Only a changed value is stored and announced through the expression overload;
                // the name-based notification after the block runs on every set.
                if (value != _endInstallationAction)
                {
                    _endInstallationAction = value;
                    NotifyOfPropertyChange(() => EndInstallationAction);
                }
                    NotifyOfPropertyChange(nameof(EndInstallationAction));
            }
        }

        public RestartRequiredPageViewModel(IEventAggregator events, IBurnOrchestrator burnOrchestrator, ILocalizedTextService localizedText)
        {
            _events = events;

            // Published from the constructor, so the working indicator is cleared as soon as this
            // page is created.
            _events.PublishOnUIThread(new WorkingStatusMessage(false));
            
            EndInstallationAction = localizedText.GetSuccessEndInstallationButtonText();
            Caption = localizedText.GetRestartRequiredHeader();
            Message = localizedText.GetRestartRequiredMessageText();
        }

        public void EndInstallationButton()
        {
            // Quit is published whatever installer guide action is current.
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }
    }
}
