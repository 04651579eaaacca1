/*
 * Backs the page telling the user a restart is required. Constructing it publishes a
 * working-status message with false, so listeners can clear any busy state as soon as the page is
 * built. Finish publishes a Quit page change. Caption, message and button text are read from the
 * localized text service on each access.
 */
using System;
using System.ComponentModel;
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
    public sealed class ForceRestartPageViewModel : INotifyPropertyChanged
    {
        private readonly IEventAggregator _events;
        private readonly ILocalizedTextService _localizedText;

        private string _endInstallationActionValue;
        public ForceRestartPageViewModel(IEventAggregator events, IAppOrchestrator appOrchestrator, IBurnOrchestrator burnOrchestrator, ILocalizedTextService localizedText)
        {
            _events = events;
            _localizedText = localizedText;
            // Because this is sent from the constructor, it fires exactly once per instance, at
            // construction, before any user action.
            _events.PublishOnUIThread(new WorkingStatusMessage(false));
        }

        public void Finish()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }

        public string Caption => _localizedText.GetForceRestartPrimaryHeading();
        public string Message => _localizedText.GetForceRestartPageText();
        public string FinishButtonText => _localizedText.GetForceRestartFinishButton();

        private string _endInstallationAction
        {
            get { return _endInstallationActionValue; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone counts as a new
                // value. Equal values, including two nulls, return without raising an event.
                if (string.Equals(_endInstallationActionValue, value, StringComparison.Ordinal))
                    return;

                _endInstallationActionValue = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
