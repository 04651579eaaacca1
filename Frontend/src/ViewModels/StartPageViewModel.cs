/*
 * Backs the start page. It shows a spinner until NextButtonIsVisible is set true, then a next
 * button that publishes a NotInstalled page change. SpinnerIsVisible is the inverse of
 * NextButtonIsVisible, so the setter announces both. The constructor subscribes the page to the
 * event aggregator and starts with the button hidden.
 */
using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    public sealed class StartPageViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;
        private readonly ILocalizedTextService _localizedText;

        private bool _nextButtonIsVisible;
        public bool NextButtonIsVisible
        {
            get => _nextButtonIsVisible;
            set
            {
                if (_nextButtonIsVisible == value) { return; }
                _nextButtonIsVisible = value;

                // SpinnerIsVisible has no setter of its own, so its change must be raised here
                // whenever the button visibility flips.
                NotifyOfPropertyChange(nameof(SpinnerIsVisible));
                NotifyOfPropertyChange(nameof(NextButtonIsVisible));
            }
        }

        public string HeaderText { get; private set; }

        public string ActionText { get; private set; }

        public bool SpinnerIsVisible => !NextButtonIsVisible;
        
        public StartPageViewModel(IEventAggregator events, IBurnOrchestrator orchestrator, ILocalizedTextService localizedText)
        {
            _events = events;
            _localizedText = localizedText;
            _orchestrator = orchestrator;
            _events.Subscribe(this);
            // The field already defaults to false, so this assignment returns early and raises no
            // notifications; the spinner shows from the start.
            NextButtonIsVisible = false;
        }

        public void NextButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.NotInstalled));
        }

        /// <summary>
        /// Read from the localized text service on every get rather than cached.
        /// </summary>
        public string StartButtonText => _localizedText.GetStartStartButtonText();
    }
}
