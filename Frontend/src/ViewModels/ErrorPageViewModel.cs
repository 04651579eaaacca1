/*
 * Backs the wizard's error page. The constructor fills ErrorText from the localized service, sets
 * ErrorDescription to an empty string and publishes a working-status message with false.
 * BeforeActivation, from the page interface, receives named arguments, and an ERROR_MESSAGE entry
 * among them becomes the description. One button opens the support link through the app
 * orchestrator, and the other publishes a Next page change. The property setters raise change
 * notifications only when the text actually differs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using JetBrains.Annotations;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

// ReSharper disable ExplicitCallerInfoArgument

namespace Frontend.ViewModels
{
    public sealed class ErrorPageViewModel : IVisualFlowPage, INotifyPropertyChanged
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private readonly IBurnOrchestrator _burnOrchestrator;
        private readonly ILocalizedTextService _localizedText;

        private string _errorText;

        public string ErrorText
        {
            get { return _errorText; }
            private set
            {
                // The comparison is ordinal and case-sensitive. An unchanged value returns early,
                // so bound views are not refreshed for nothing.
                if (string.Equals(_errorText, value, StringComparison.Ordinal))
                    return;

                _errorText = value;
                OnPropertyChanged();
            }
        }

        private string _errorDescription;

        public string ErrorDescription
        {
            get { return _errorDescription; }
            private set
            {
                if (string.Equals(_errorDescription, value, StringComparison.Ordinal))
                    return;

                _errorDescription = value;
                OnPropertyChanged();
            }
        }

        public ErrorPageViewModel(IEventAggregator events,
            IAppOrchestrator appOrchestrator,
            IBurnOrchestrator burnOrchestrator, ILocalizedTextService localizedText)
        {
            _events = events;
            _appOrchestrator = appOrchestrator;
            _burnOrchestrator = burnOrchestrator;
            _localizedText = localizedText;

            ErrorText = _localizedText.GetErrorPageText();
            // Starts as an empty string rather than null, so a view bound to it shows nothing
            // until an ERROR_MESSAGE argument arrives.
            ErrorDescription = "";
            _events.PublishOnUIThread(new WorkingStatusMessage(false));
        }

        public bool BeforeActivation(KeyValuePair<string, object>[] args)
        {
            // A null array, or one without the key, leaves the description unchanged. If the key
            // appears more than once, the first entry wins. For example, an array holding
            // ("ERROR_MESSAGE", 42) sets ErrorDescription to "42" through ToString. The method
            // always returns true.
            if (args != null)
            {
                if (args.Any(a => a.Key == "ERROR_MESSAGE"))
                {
                    ErrorDescription = args.First(a => a.Key == "ERROR_MESSAGE").Value.ToString();
                }
            }
            return true;
        }

        public void GoToSupport()
        {
            _appOrchestrator.OpenSupportLink();
        }

        public void NextButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Next));
        }

        public string PrimaryHeading => _localizedText.GetErrorPrimaryHeading();
        public string SupportButtonText => _localizedText.GetErrorSupportButton();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
