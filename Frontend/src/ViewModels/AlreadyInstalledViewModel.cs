/*
 * Backs the page shown when the product is already present. Its heading, body and button strings
 * come from the localized text service each time a binding reads them. Its only action publishes a
 * page-change message asking the wizard to quit, and it keeps no state beyond the two injected
 * services.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using JetBrains.Annotations;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

// ReSharper disable ExplicitCallerInfoArgument

namespace Frontend.ViewModels
{
    public sealed class AlreadyInstalledViewModel : INotifyPropertyChanged
    {
        private readonly IEventAggregator _events;
        private readonly ILocalizedTextService _localizedText;

        public AlreadyInstalledViewModel(IEventAggregator events, ILocalizedTextService localizedText)
        {
            _events = events;
            _localizedText = localizedText;
        }

        public void CloseButton()
        {
            // The message is published on the UI thread, so whatever handles the page change runs
            // there. Quit is the only transition this page offers.
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }

        public string PrimaryHeading => _localizedText.GetAlreadyInstalledPrimaryHeading();
        public string BodyText => _localizedText.GetAlreadyInstalledBodyText();
        public string CloseButtonText => _localizedText.GetAlreadyInstalledCloseButton();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
