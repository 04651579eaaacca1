/*
 * Shows the final page after installation. When its view is ready, it publishes a working status
 * of true, tells the app orchestrator that installation is complete and hides the main window. The
 * close button only hides the window again. An AfterInstallMessage received through the event
 * aggregator moves the flow to Quit. All three texts are queried from the localized text service
 * on every get.
 */
using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    public class AfterInstallPageViewModel : Screen, IHandle<AfterInstallMessage>
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private readonly ILocalizedTextService _localizedText;

        public string HeaderText => _localizedText.GetAfterInstallPrimaryHeading();

        public string BodyText => _localizedText.GetAfterInstallBodyText();

        public string NextButtonText => _localizedText.GetAfterInstallCloseButton();

        public AfterInstallPageViewModel(
            IEventAggregator events,
            IAppOrchestrator appOrchestrator,
            ILocalizedTextService localizedText)
        {
            _events = events;
            // Subscribing routes AfterInstallMessage to Handle; without it this page would never
            // publish the Quit transition.
            _events.Subscribe(this);
            _appOrchestrator = appOrchestrator;
            _localizedText = localizedText;
        }

        protected override void OnViewReady(object view)
        {
            base.OnViewReady(view);

            // Publishes true, unlike the restart and success pages, which publish false from their
            // constructors.
            _events.PublishOnUIThread(new WorkingStatusMessage(true));

            _appOrchestrator.OnInstallComplete();
            _appOrchestrator.HideMainWindow();
        }

        public void NextButton()
        {
            // Only hides the window; the page change to Quit comes from Handle, not from this
            // button.
            _appOrchestrator.HideMainWindow();
        }

        public void Handle(AfterInstallMessage message)
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }
    }
}
