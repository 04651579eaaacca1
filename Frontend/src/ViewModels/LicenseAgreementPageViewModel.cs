/*
 * Backs the license agreement page. The user must set Agree before the next button is enabled.
 * Moving on publishes a ChangePageMessage whose transition depends on the installer guide action
 * reported by the burn orchestrator: Install maps to Next, Update maps to Update, and any other
 * action is logged, recorded as a statistic and still falls back to Next. Attaching the view
 * brings the main window forward and, if Agree is already set, advances at once. The privacy
 * policy button opens a fixed web address through the shell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Helpers;
using Frontend.Services;
using Frontend.VisualFlow;
using Tobii.Tech.NETCommon.Logging.Statistics;

namespace Frontend.ViewModels
{
    public sealed class LicenseAgreementPageViewModel : Screen, IVisualFlowPage
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private readonly IBurnOrchestrator _burnOrchestrator;
        private readonly ILogger _logger;
        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly ILocalizedTextService _localizedText;
        /// <summary>
        /// Starts false and changes only through the Agree setter, which also refreshes
        /// CanNextButton.
        /// </summary>
        private bool _agree;

        private const string PrivacyPolicyUrl = "https://www.vendor.example/privacy-policy/";

        public bool Agree
        {
            get => _agree;
            set
            {
                if (_agree == value) { return; }
                _agree = value;
                // CanNextButton is derived from Agree, so it must be re-announced here or the
                // bound next button would stay disabled after the user agrees.
                NotifyOfPropertyChange(() => CanNextButton);
                NotifyOfPropertyChange(nameof(Agree));
            }
        }

        public string PrivacyPolicyButtonText { get; }
        /// <summary>
        /// Caliburn.Micro guard for the NextButton action: the button is enabled exactly when Agree
        /// is true.
        /// </summary>
        public bool CanNextButton => Agree;

        public string AgreeText => _localizedText.GetLicenseAgreeText();
        public string NextButtonText => _localizedText.GetLicenseNextButtonText();

        public LicenseAgreementPageViewModel(
            IEventAggregator events,
            IAppOrchestrator appOrchestrator,
            IBurnOrchestrator burnOrchestrator,
            ILogger logger,
            IStatisticsRecorder statisticsRecorder,
            ILocalizedTextService localizedText)
        {
            _events = events;
            _appOrchestrator = appOrchestrator;
            _burnOrchestrator = burnOrchestrator;
            _logger = logger;
            _statisticsRecorder = statisticsRecorder;
            _localizedText = localizedText;

            // Read once at construction, unlike AgreeText and NextButtonText, which query the
            // service on each get.
            PrivacyPolicyButtonText = _localizedText.GetPrivacyPolicyButtonText();

            // Agree is already false here, so the setter returns early and raises no
            // notifications.
            Agree = false;
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            _appOrchestrator.ActivateMainWindow();

            // Moves on when the view is attached only if the user has already agreed, as NextButton
            // does.
            if (Agree)
            {
                _events.PublishOnUIThread(new ChangePageMessage(GetNextPageTransition()));
            }
        }

        public void PrivacyPolicyButton()
        {
            try
            {
                // Passing a web address to Process.Start opens it with the default handler; any
                // failure is swallowed so the page keeps working.
                Process.Start(PrivacyPolicyUrl);
            }
            catch (Exception)
            {
                // ignore error here, button should exist in any case
            }
        }

        public void NextButton()
        {
            // Checks Agree again even though the guard disables the button, so a call that
            // bypasses the guard does nothing while Agree is false.
            if (Agree)
            {
                _events.PublishOnUIThread(new ChangePageMessage(GetNextPageTransition()));
            }
        }

        public StateTransition GetNextPageTransition()
        {
            switch (_burnOrchestrator.CurrentInstallerGuideAction)
            {
                case InstallerGuideActions.Install:
                    return StateTransition.Next;
                case InstallerGuideActions.Update:
                    return StateTransition.Update;
                // DoNothing and any unlisted action, for example Uninstall, are not expected on
                // this page; they are logged and recorded, and Next is returned so the flow still
                // advances.
                case InstallerGuideActions.DoNothing:
                default:
                    _logger.Error($"{nameof(LicenseAgreementPageViewModel)} is activated while in {_burnOrchestrator.CurrentInstallerGuideAction} guide action state");
                    _statisticsRecorder.Record(StatisticsKeys.LicensePageWhileInIncorrectStateError, _burnOrchestrator.CurrentInstallerGuideAction);
                    return StateTransition.Next;
            }
        }

        public bool BeforeActivation(KeyValuePair<string, object>[] args)
        {
            // Activation is always allowed; the arguments are not inspected.
            return true;
        }
    }
}
