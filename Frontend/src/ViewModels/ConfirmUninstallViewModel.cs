/*
 * Backs the uninstall confirmation page. Each of its two actions publishes a page-change message
 * through the event aggregator: Cancel asks the wizard to quit, and Uninstall asks for the next
 * step. All displayed strings come from the localized text service on every read. Which page
 * follows Next is decided by whatever handles the message, not here.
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
    public sealed class ConfirmUninstallViewModel : INotifyPropertyChanged
    {
        private readonly IEventAggregator _events;
        private readonly ILocalizedTextService _localizedText;

        public ConfirmUninstallViewModel(IEventAggregator events, ILocalizedTextService localizedText)
        {
            _events = events;
            _localizedText = localizedText;
        }

        public void CancelButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }

        public void UninstallButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Next));
        }

        public string PrimaryHeading => _localizedText.GetConfirmUninstallPrimaryHeading();
        public string BodyText => _localizedText.GetConfirmUninstallBodyText();
        public string CancelButtonText => _localizedText.GetConfirmUninstallCancelButton();
        public string UninstallButtonText => _localizedText.GetConfirmUninstallUninstallButton();

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged(string propertyName)
        {
            // Fires only when a caller passes a property name. The getters here compute fresh text
            // on every read, so notifying one of them makes its bindings fetch the text again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
