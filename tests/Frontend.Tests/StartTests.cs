/*
 * Exercises start-up and the Burn side. The factory named by the shipped host config creates the
 * application, which takes its switches and variables from the engine. CmdLineHelper parses the
 * switches, BurnRegistrar's bindings reach the engine, and detection picks the guide action.
 * Silent runs and BurnApplier turn the engine's apply outcome into an exit code or a single
 * BurnDoneMessage. Each test composes its own TestProgram and configures the engine in the
 * delegate before the application reads it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using BurnEngine;
using Frontend.Burn.Helpers;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Services;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;
using LogLevel = Frontend.Diagnostics.LogLevel;

namespace Frontend.Tests
{
    public class StartTests
    {
        [Fact]
        public void FactoryCreatesTheApplicationWhichReadsItsCommandLineAndVariables()
        {
            // The test process's config is the BootstrapperCore.config that Frontend.Burn ships.
            Assert.Equal("Frontend.Burn", ((HostSection)ConfigurationManager.GetSection("wix.bootstrapper/host")).AssemblyName);

            using (var program = new TestProgram(engine =>
            {
                // The command line is factory mode with INSTALLPDBS=2 and a bare update. The
                // asserts show that factory mode also makes the run silent and sets NOSTART to 1,
                // although NOSTART is not on the command line.
                engine.CommandLine = "/factory INSTALLPDBS=2 update";
                engine.SetVariable("PRODUCTTITLE", "Sample Product");
                engine.SetVariable("WixBundleVersion", "3.1.4.0");
                engine.SetVariable("ON_INSTALL_COMPLETE", "\"C:\\Sample [WixBundleVersion]\\start.exe\" --after");
            }))
            {
                var application = program.Application;
                Assert.True(application.IsFactory);
                Assert.True(application.IsSilent);
                Assert.True(application.IsUpdate);
                Assert.Equal("1", program.Engine.GetVariable("NOSTART"));
                Assert.Equal("2", program.Engine.GetVariable("INSTALLPDBS"));
                Assert.Equal("Sample Product", application.ProductTitle);
                Assert.Equal("3.1.4.0", application.InstallingBundleVersion);
                Assert.Equal("\"C:\\Sample 3.1.4.0\\start.exe\" --after", program.Get<IBurnContext>().OnInstallComplete);
                Assert.True(program.Get<IBurnContext>().IsUpdate);
            }

            // With no command line or variables, the two string settings come back empty rather
            // than null, and NOSTART stays unset.
            using (var program = new TestProgram())
            {
                Assert.False(program.Application.IsSilent);
                Assert.False(program.Application.IsUpdate);
                Assert.Null(program.Engine.GetVariable("NOSTART"));
                Assert.Equal("", program.Application.OnInstallComplete);
                Assert.Equal("", program.Application.InstallingBundleVersion);
            }
        }

        [Fact]
        public void CommandLineSwitches()
        {
            // Shows the accepted forms: a dash or slash prefix, any letter case, surrounding
            // spaces trimmed, and the culture taken after the colon.
            var present = new CmdLineHelper(new[] { "-FACTORY", "/Culture:de-DE", " NOSTART=1 ", "InstallPdbs=2", "Update" });
            Assert.True(present.IsFactorySwitchPresent());
            Assert.Equal("de-DE", present.GetForcedCulture());
            Assert.True(present.IsNoStartSwitchPresent());
            Assert.True(present.IsPdbSwitchPresent());
            Assert.True(present.IsUpdateSwitchPresent());

            // Switches need their prefix, values must match and update stands alone.
            var absent = new CmdLineHelper(new[] { "factory", "culture:de-DE", "NOSTART=0", "INSTALLPDBS=1", "/update" });
            Assert.False(absent.IsFactorySwitchPresent());
            // Without a prefixed culture switch, GetForcedCulture gives null.
            Assert.Null(absent.GetForcedCulture());
            Assert.False(absent.IsNoStartSwitchPresent());
            Assert.False(absent.IsPdbSwitchPresent());
            Assert.False(absent.IsUpdateSwitchPresent());
        }

        [Fact]
        public void RegistrarBindsTheBurnSide()
        {
            using (var program = new TestProgram(engine =>
            {
                engine.Action = LaunchAction.Uninstall;
                engine.Display = Display.Passive;
            }))
            {
                var context = program.Get<IBurnContext>();
                // The context is bound as a singleton, so both resolutions return the same
                // instance.
                Assert.Same(context, program.Get<IBurnContext>());
                Assert.Equal(LaunchAction.Uninstall, context.GetAction());
                // A passive display runs without the wizard.
                Assert.Equal(Display.None, context.GetDisplay());

                var packages = new List<PackageState>();
                var completed = new ManualResetEventSlim();
                context.DetectPackageComplete += (s, e) => packages.Add(e.State);
                context.DetectComplete += (s, e) => completed.Set();
                context.Engine.Detect();
                // The handlers may run after Detect returns, so the test waits up to ten seconds
                // for DetectComplete before reading the list.
                Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
                // There is one Absent state per manifest package, NetFx48 then Drivers, since the
                // engine was given no present packages.
                Assert.Equal(new List<PackageState> { PackageState.Absent, PackageState.Absent }, packages);

                var logger = program.Get<ILogger>();
                foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
                {
                    logger.Write(level, "{0} line", level);
                }
                // Fixes the level mapping, with Information becoming Standard, and the [CBA]
                // prefix. It also fixes the order in which Enum.GetValues yields the levels. Other
                // engine log lines are filtered out by the line ending.
                Assert.Equal(
                    new[] { "Error: [CBA] Error line", "Standard: [CBA] Information line", "Verbose: [CBA] Verbose line", "Debug: [CBA] Debug line" },
                    program.Engine.LogLines.Where(line => line.EndsWith(" line")));
            }
        }

        /// <summary>
        /// Engine set-ups are keyed by name because InlineData can carry only constants, not
        /// delegates.
        /// </summary>
        private static readonly Dictionary<string, Action<StandInEngine>> Situations = new Dictionary<string, Action<StandInEngine>>
        {
            ["nothing present"] = engine => { },
            ["permanent package present"] = engine => engine.PresentPackages.Add("NetFx48"),
            ["package present"] = engine => engine.PresentPackages.Add("Drivers"),
            ["related bundle"] = engine => engine.RelatedBundleVersion = new Version(1, 0, 0, 0),
            ["bundle installed"] = engine => engine.BundleInstalled = true,
            ["uninstall"] = engine => { engine.BundleInstalled = true; engine.Action = LaunchAction.Uninstall; },
            ["update replace"] = engine => engine.Action = LaunchAction.UpdateReplace,
            ["update switch"] = engine => { engine.BundleInstalled = true; engine.CommandLine = "update"; },
        };

        /// <summary>
        /// Traces the choice of action. The permanent NetFx48 alone still gives Install, while a
        /// present Drivers package or a related bundle gives Update. An installed bundle gives
        /// DoNothing unless the launch action is Uninstall or the update switch is given.
        /// </summary>
        [Theory]
        [InlineData("nothing present", InstallerGuideActions.Install)]
        [InlineData("permanent package present", InstallerGuideActions.Install)]
        [InlineData("package present", InstallerGuideActions.Update)]
        [InlineData("related bundle", InstallerGuideActions.Update)]
        [InlineData("bundle installed", InstallerGuideActions.DoNothing)]
        [InlineData("uninstall", InstallerGuideActions.Uninstall)]
        [InlineData("update replace", InstallerGuideActions.Update)]
        [InlineData("update switch", InstallerGuideActions.Update)]
        public void DetectionChoosesTheAction(string situation, InstallerGuideActions expected)
        {
            using (var program = new TestProgram(Situations[situation]))
            {
                // Without the shell, a full display stops once the action is chosen.
                program.Get<IBurnOrchestrator>().Run();
                program.WaitFor<BurnInitializedMessage>();
                Assert.Equal(expected, program.Get<IBurnOrchestrator>().CurrentInstallerGuideAction);
            }
        }

        [Fact]
        public void DetectorFillsTheResult()
        {
            using (var program = new TestProgram(engine =>
            {
                engine.BundleInstalled = true;
                engine.PresentPackages.Add("Drivers");
                engine.RelatedBundleVersion = new Version(1, 2, 3, 4);
            }))
            {
                var manifest = program.Get<ManifestResolver>().GetManifest();
                // Detect writes the package states into the manifest it is given and returns that
                // same manifest in the result. The counts follow from it: 2 packages and 1
                // installed, since only Drivers is present.
                var result = program.Get<BurnDetector>().Detect(manifest);

                Assert.Same(manifest, result.Manifest);
                Assert.True(result.Installed);
                Assert.Equal(2, result.PackageCount);
                Assert.Equal(1, result.InstalledCount);
                Assert.Equal(new Version(1, 2, 3, 4), result.InstalledVersion);
                Assert.True(result.RelatedBundlesPackagesDetected);
                Assert.Equal(0, result.Status);
                Assert.Equal(new List<PackageState> { PackageState.Absent, PackageState.Present }, manifest.Packages.Select(p => p.State));
            }
        }

        /// <summary>
        /// The rows trace the exit code. A status of 0 quits with 0. A failing status with an error
        /// message quits with the engine's error code, the 1603 set below. Without a message, the
        /// status itself becomes the exit code.
        /// </summary>
        [Theory]
        [InlineData(LaunchAction.Install, 0, null, 0)]
        [InlineData(LaunchAction.Uninstall, 0, null, 0)]
        [InlineData(LaunchAction.Install, unchecked((int)0x80070643), "Fatal error during installation.", 1603)]
        [InlineData(LaunchAction.Install, unchecked((int)0x80004005), null, unchecked((int)0x80004005))]
        public void SilentRunQuitsWithBurnsCode(LaunchAction action, int status, string errorMessage, int exitCode)
        {
            using (var program = new TestProgram(engine =>
            {
                engine.Display = Display.None;
                engine.Action = action;
                // Uninstall runs against an installed bundle, as in the uninstall situation above.
                engine.BundleInstalled = action == LaunchAction.Uninstall;
                engine.ApplyStatus = status;
                engine.ApplyErrorCode = 1603;
                engine.ApplyErrorMessage = errorMessage;
            }))
            {
                // With Display.None, Start skips the shell and only runs the orchestrator.
                program.Start();
                Assert.Equal(exitCode, program.WaitForQuit());
                // The action handed to the engine's plan is the launch action.
                Assert.Equal(action, program.Engine.PlannedAction);
            }
        }

        [Fact]
        public void SilentRunWithNothingToDoQuitsAtOnce()
        {
            using (var program = new TestProgram(engine =>
            {
                engine.CommandLine = "/factory";
                engine.BundleInstalled = true;
            }))
            {
                // Factory mode makes the run silent, and the installed bundle gives DoNothing, so
                // the run quits with 0 before planning anything.
                program.Start();
                Assert.Equal(0, program.WaitForQuit());
                Assert.Null(program.Engine.PlannedAction);
            }
        }

        /// <summary>
        /// The rows show that status 0 with a restart required still reports Ok. A negative status
        /// reports Error, or Restart when a restart is required.
        /// </summary>
        [Theory]
        [InlineData(0, ApplyRestart.RestartRequired, Result.Ok)]
        [InlineData(-1, ApplyRestart.None, Result.Error)]
        [InlineData(-1, ApplyRestart.RestartRequired, Result.Restart)]
        public void ApplierReportsTheEndOnce(int status, ApplyRestart restart, Result result)
        {
            using (var program = new TestProgram(engine =>
            {
                engine.ApplyStatus = status;
                engine.ApplyRestart = restart;
                engine.ApplyErrorCode = 1603;
                engine.ApplyErrorMessage = "Fatal error.";
            }))
            {
                // Apply is called directly, without detection or a plan first.
                program.Get<BurnApplier>().Apply();
                var done = program.WaitFor<BurnDoneMessage>();

                Assert.Single(program.Messages<BurnDoneMessage>());
                Assert.Equal(result, done.Result);
                Assert.Equal(restart, done.Restart);
                Assert.Equal(status, done.Status);
                Assert.Equal(status < 0 ? "Fatal error." : null, done.ErrorMessage);
                Assert.Equal(status < 0 ? 1603 : 0, done.ErrorCode);
                // On failure the error is reported against the Drivers package, and the message
                // and code come from the engine's settings.
                Assert.Equal(status < 0 ? "Drivers" : null, done.ErrorPackageId);

                // The first progress message is not a rollback, while after a failure the last one
                // is.
                var rollback = program.Messages<BurnProgressMessage>().Select(m => m.IsRollback).ToList();
                Assert.False(rollback.First());
                Assert.Equal(status < 0, rollback.Last());
            }
        }
    }
}
