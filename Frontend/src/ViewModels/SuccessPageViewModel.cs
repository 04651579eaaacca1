/*
 * Backs the success page. Its constructor publishes a working status of false and loads the
 * caption, message and end-installation button text once from the localized text service. The
 * button's page change depends on the installer guide action held by the burn orchestrator, read
 * at click time rather than at construction.
 */
using Caliburn.Micro;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Services;

namespace Frontend.ViewModels
{
    public sealed class SuccessPageViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;

        public string SuccessCaption {
            get; private set; }
        public string SuccessMessage {
            get; private set; }

        private string _endInstallationAction;
        public string EndInstallationAction
        {
            get => _endInstallationAction;
            set
            {
                // Only a changed value is stored and announced through the expression overload,
                // while the name-based notification below runs on every set.
                if (value != _endInstallationAction)
                {
                    _endInstallationAction = value;
                    NotifyOfPropertyChange(() => EndInstallationAction);
                }
                    NotifyOfPropertyChange(nameof(EndInstallationAction));
            }
        }

        public SuccessPageViewModel(IEventAggregator events, IBurnOrchestrator burnOrchestrator, ILocalizedTextService localizedText)
        {
            _events = events;
            _orchestrator = burnOrchestrator;

            // Clears the working indicator as soon as the page is created, before the user can
            // press the button.
            _events.PublishOnUIThread(new WorkingStatusMessage(false));

            EndInstallationAction = localizedText.GetSuccessEndInstallationButtonText();
            SuccessCaption = localizedText.GetSuccessHeader();
            SuccessMessage = localizedText.GetSuccessMessageText();
        }

        public void EndInstallationButton()
        {
            // Uninstall or Update ends the flow with Quit; any other action, such as Install,
            // yields Next, so the visual flow decides which page follows a fresh install.
            var state = _orchestrator.CurrentInstallerGuideAction == InstallerGuideActions.Uninstall || _orchestrator.CurrentInstallerGuideAction == InstallerGuideActions.Update
                ? VisualFlow.StateTransition.Quit 
                : VisualFlow.StateTransition.Next;
            _events.PublishOnUIThread(new ChangePageMessage(state));
        }
    }
}
