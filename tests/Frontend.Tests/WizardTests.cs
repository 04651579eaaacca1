/*
 * Drives the whole wizard through TestProgram as a user would, waiting for pages and pressing
 * their buttons on the UI thread. Afterwards the tests compare the recorded state ids, the
 * engine's planned action and the recorded quit code. The engine's set-up picks the path: fresh
 * install, update, uninstall, already installed, failures and restarts. Further tests cover
 * unknown transitions, the installing page's texts and the single-instance guard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.ViewModels;
using Frontend.VisualFlow;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Ninject;
using Xunit;

namespace Frontend.Tests
{
    public class WizardTests
    {
        [Fact]
        public void FreshInstallEndsAfterInstallAndQuits()
        {
            using (var program = new TestProgram())
            {
                program.Start();
                // Pressing Next without agreeing leaves the wizard on the license page, so only
                // START and LICENSE are recorded.
                program.Press<LicenseAgreementPageViewModel>(page => page.NextButton());
                Assert.Equal(new[] { "START", "LICENSE" }, program.States);
                program.AgreeToLicense();
                program.Press<SuccessPageViewModel>(page => page.EndInstallationButton());

                Assert.Equal(0, program.WaitForQuit());
                // A fresh install passes through AFTER_INSTALL, because the recording
                // orchestrator's OnInstallComplete publishes AfterInstallMessage before the quit.
                Assert.Equal(new[] { "START", "LICENSE", "INSTALLING", "INSTALL SUCCESS", "AFTER_INSTALL", "QUIT" }, program.States);
                Assert.Equal(LaunchAction.Install, program.Engine.PlannedAction);
                Assert.Contains("OnInstallComplete", program.AppOrchestrator.Calls);
            }
        }

        [Fact]
        public void UpdateIsPlannedAsInstallAndFinishQuits()
        {
            // A present Drivers package makes this an update. The license is still shown, the
            // state is UPDATE, and there is no AFTER_INSTALL step.
            using (var program = new TestProgram(engine => engine.PresentPackages.Add("Drivers")))
            {
                program.Start();
                program.AgreeToLicense();
                program.Press<SuccessPageViewModel>(page => page.EndInstallationButton());

                Assert.Equal(0, program.WaitForQuit());
                Assert.Equal(new[] { "START", "LICENSE", "UPDATE", "INSTALL SUCCESS", "QUIT" }, program.States);
                // The update is handed to the engine as an Install plan.
                Assert.Equal(LaunchAction.Install, program.Engine.PlannedAction);
            }
        }

        [Fact]
        public void UninstallIsConfirmedOrCancelled()
        {
            using (var program = new TestProgram(engine => engine.Action = LaunchAction.Uninstall))
            {
                program.Start();
                // Uninstall skips the license page and starts with the confirmation page.
                program.Press<ConfirmUninstallViewModel>(page => page.UninstallButton());
                program.Press<SuccessPageViewModel>(page => page.EndInstallationButton());

                Assert.Equal(0, program.WaitForQuit());
                Assert.Equal(new[] { "START", "CONFIRMUNINSTALL", "UNINSTALL", "INSTALL SUCCESS", "QUIT" }, program.States);
                Assert.Equal(LaunchAction.Uninstall, program.Engine.PlannedAction);
            }

            using (var program = new TestProgram(engine => engine.Action = LaunchAction.Uninstall))
            {
                program.Start();
                // Cancelling quits with 0 and never plans anything.
                program.Press<ConfirmUninstallViewModel>(page => page.CancelButton());

                Assert.Equal(0, program.WaitForQuit());
                Assert.Equal(new[] { "START", "CONFIRMUNINSTALL", "QUIT" }, program.States);
                Assert.Null(program.Engine.PlannedAction);
            }
        }

        [Fact]
        public void AlreadyInstalledCloses()
        {
            using (var program = new TestProgram(engine => engine.BundleInstalled = true))
            {
                program.Start();
                // An installed bundle goes straight to the already-installed page, whose close
                // button quits without a plan.
                program.Press<AlreadyInstalledViewModel>(page => page.CloseButton());

                Assert.Equal(0, program.WaitForQuit());
                Assert.Equal(new[] { "START", "INSTALLED", "QUIT" }, program.States);
                Assert.Null(program.Engine.PlannedAction);
            }
        }

        /// <summary>
        /// The same failing apply ends on the error page, showing the engine's message, when no
        /// restart is needed. When a restart is required it ends on the force-restart page instead,
        /// and neither case quits.
        /// </summary>
        [Theory]
        [InlineData(ApplyRestart.None, "INSTALL ERROR")]
        [InlineData(ApplyRestart.RestartRequired, "FORCE RESTART")]
        public void FailureShowsBurnsErrorOrAsksForARestart(ApplyRestart restart, string lastState)
        {
            using (var program = new TestProgram(engine =>
            {
                engine.ApplyStatus = unchecked((int)0x80070643);
                engine.ApplyErrorCode = 1603;
                engine.ApplyErrorMessage = "Fatal error during installation.";
                engine.ApplyRestart = restart;
            }))
            {
                program.Start();
                program.AgreeToLicense();
                program.WaitUntil(() => program.States.LastOrDefault() == lastState);

                Assert.Equal(new[] { "START", "LICENSE", "INSTALLING", lastState }, program.States);
                if (program.Shell.ActiveItem is ErrorPageViewModel errorPage)
                {
                    Assert.Equal("Fatal error during installation.", errorPage.ErrorDescription);
                }
                else
                {
                    Assert.IsType<ForceRestartPageViewModel>(program.Shell.ActiveItem);
                }
                Assert.Null(program.AppOrchestrator.ExitCode);
            }
        }

        /// <summary>
        /// A successful apply that needs or starts a restart ends on its own state and page instead
        /// of the plain success page.
        /// </summary>
        [Theory]
        [InlineData(ApplyRestart.RestartRequired, "INSTALL SUCCESS SHOULD RESTART", typeof(RestartRequiredPageViewModel))]
        [InlineData(ApplyRestart.RestartInitiated, "INSTALL SUCCESS RESTARTING", typeof(RestartingPageViewModel))]
        public void SuccessWithARestart(ApplyRestart restart, string lastState, Type page)
        {
            using (var program = new TestProgram(engine => engine.ApplyRestart = restart))
            {
                program.Start();
                program.AgreeToLicense();
                program.WaitUntil(() => program.States.LastOrDefault() == lastState);

                Assert.IsType(page, program.Shell.ActiveItem);
                Assert.Equal(new[] { "START", "LICENSE", "INSTALLING", lastState }, program.States);
            }
        }

        [Fact]
        public void UnknownTransitionIsIgnoredAndAStateWithoutAPageIsRecorded()
        {
            using (var program = new TestProgram(engine => engine.BundleInstalled = true))
            {
                program.Start();
                program.WaitUntil(() => program.Shell.ActiveItem is AlreadyInstalledViewModel);
                var events = program.Get<IEventAggregator>();

                // GotoConfig is unknown here and leaves no state. Repair records a REPAIR state
                // without a page and logs an error and a statistic. The already-installed page
                // stays active, so its close button still works.
                events.PublishOnUIThread(new ChangePageMessage(StateTransition.GotoConfig));
                events.PublishOnUIThread(new ChangePageMessage(StateTransition.Repair));
                program.Press<AlreadyInstalledViewModel>(page => page.CloseButton());

                Assert.Equal(0, program.WaitForQuit());
                Assert.Equal(new[] { "START", "INSTALLED", "REPAIR", "QUIT" }, program.States);
                Assert.Contains(new KeyValuePair<string, object>("errors.shell.pagenotfound", "REPAIR"), program.Statistics);
                Assert.Contains("Error: [CBA] Page REPAIR not found. Transition skipped.", program.Engine.LogLines);
            }
        }

        [Fact]
        public void InstallingPageShowsItsPhaseProgressAndRollback()
        {
            using (var program = new TestProgram(engine =>
            {
                engine.SetVariable("PRODUCTTITLE", "Sample");
                engine.ApplyStatus = -1;
            }))
            {
                var texts = new List<string>();
                // The binding is added after the program is composed, so each installing page the
                // kernel creates gets the handler. The texts are recorded in the order they
                // change.
                program.Kernel.Bind<InstallingPageViewModel>().ToSelf().OnActivation(page => page.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(page.InstallationPhaseName) || e.PropertyName == nameof(page.ProgressMessage))
                    {
                        // Reads the property named by the event through reflection.
                        texts.Add((string)page.GetType().GetProperty(e.PropertyName).GetValue(page));
                    }
                });
                var closeable = new List<bool>();
                var close = program.Shell.CloseCommand;
                // Records CanExecute at each change, giving the close command's history across the
                // pages.
                close.CanExecuteChanged += (s, e) => closeable.Add(close.CanExecute(null));

                program.Start();
                program.AgreeToLicense();
                program.WaitUntil(() => program.Shell.ActiveItem is ErrorPageViewModel);

                // The sequence traces the failing run: the preparing header, 50% progress, the
                // installing header, 100%, then rollback texts at 50% and at 0%.
                Assert.Equal(new[]
                {
                    "Preparing to install Sample",
                    "50% complete. Halfway there.",
                    "Installing Sample",
                    "100% complete. Almost done.",
                    "The installation of Sample failed. 50% complete.",
                    "The installation of Sample failed. 0% complete.",
                    "",
                }, texts);
                // Open on the first pages, closed while installing, open again on the last page.
                Assert.True(closeable.First());
                Assert.Contains(false, closeable);
                Assert.True(closeable.Last());

                // Closing from the error page quits with 0.
                close.Execute(null);
                Assert.Equal(0, program.AppOrchestrator.ExitCode);
            }
        }

        [Fact]
        public void SingleInstanceGuardRefusesASecondCopyAndHearsItsSignal()
        {
            // A fresh name keeps these guards from meeting guards left by other runs.
            var name = "guard-" + Guid.NewGuid();
            using (var signaled = new ManualResetEventSlim())
            using (var first = new SingleInstanceGuard(name))
            using (var second = new SingleInstanceGuard(name))
            {
                first.ExistingInstanceWasSignaledFromAnotherProcess += (s, e) => signaled.Set();

                Assert.True(first.TryRegisterNewInstance());
                Assert.False(second.TryRegisterNewInstance());
                // The refused second copy signals the registered first one, whose event sets the
                // wait handle.
                second.SignalToExistingInstance();

                Assert.True(signaled.Wait(TimeSpan.FromSeconds(10)));
            }
        }
    }
}
