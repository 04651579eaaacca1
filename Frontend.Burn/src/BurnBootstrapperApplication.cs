/*
 * Runs the installer UI inside the Burn engine host. Run attaches logging handlers for the detect
 * and plan events, reads the command line and engine variables into the read-only properties, then
 * creates a WPF Application, builds the bootstrapper that registers this object, and blocks in the
 * application's message loop. The loop's return value, or the HResult of any exception thrown
 * along the way, is passed to Engine.Quit. The properties are set only in ProcessParameters, so
 * they hold their defaults until that step has run.
 */
using System;
using System.Threading;
using Frontend.Burn.Helpers;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Burn
{
    public class BurnBootstrapperApplication : BootstrapperApplication
    {
        /// <summary>
        /// True for the None, Passive and Embedded display modes, and also whenever the factory
        /// switch is present.
        /// </summary>
        public bool IsSilent { get; private set; }
        public bool IsFactory { get; private set; }
        public bool IsUpdate { get; private set; }
        /// <summary>
        /// Engine-formatted value of ON_INSTALL_COMPLETE, or an empty string when the variable is
        /// absent.
        /// </summary>
        public string OnInstallComplete { get; private set; }
        public string ProductTitle { get; private set; }
        public string InstallingBundleVersion { get; private set; }

        /// <summary>
        /// Handlers are attached before the parameters are read, so engine events raised later are
        /// logged. A failure anywhere, including an invalid culture name or a UI startup error,
        /// skips the message loop and quits with the exception's HResult.
        /// </summary>
        protected override void Run()
        {
            var exitCode = 0;
            try
            {
                StartLoggingInstallationEvents();
                ProcessParameters();

                var application = new System.Windows.Application();
                InitializeCaliburn();
                // Blocks here until the WPF application shuts down; its return value becomes the
                // exit code.
                exitCode = application.Run();
            }
            catch (Exception ex)
            {
                Engine.Log(LogLevel.Error, ex.ToString());
                exitCode = ex.HResult;
            }

            Engine.Quit(exitCode);
        }

        private void StartLoggingInstallationEvents()
        {
            // Only detect and plan events are logged here; apply and execute events are not
            // hooked.
            DetectBegin += (s, e) => LogEvent("DetectBegin", e);
            DetectCompatiblePackage += (s, e) => LogEvent("DetectCompatiblePackage", e);
            DetectComplete += (s, e) => LogEvent("DetectComplete", e);
            DetectForwardCompatibleBundle += (s, e) => LogEvent("DetectForwardCompatibleBundle", e);
            DetectMsiFeature += (s, e) => LogEvent("DetectMsiFeature", e);
            DetectPackageBegin += (s, e) => LogEvent("DetectPackageBegin", e);
            DetectPackageComplete += (s, e) => LogEvent("DetectPackageComplete", e);
            DetectPriorBundle += (s, e) => LogEvent("DetectPriorBundle", e);
            DetectRelatedBundle += (s, e) => LogEvent("DetectRelatedBundle", e);
            DetectRelatedMsiPackage += (s, e) => LogEvent("DetectRelatedMsiPackage", e);
            DetectTargetMsiPackage += (s, e) => LogEvent("DetectTargetMsiPackage", e);
            DetectUpdate += (s, e) => LogEvent("DetectUpdate", e);
            DetectUpdateBegin += (s, e) => LogEvent("DetectUpdateBegin", e);
            DetectUpdateComplete += (s, e) => LogEvent("DetectUpdateComplete", e);

            PlanBegin += (s, e) => LogEvent("PlanBegin", e);
            PlanCompatiblePackage += (s, e) => LogEvent("PlanCompatiblePackage", e);
            PlanComplete += (s, e) => LogEvent("PlanComplete", e);
            PlanMsiFeature += (s, e) => LogEvent("PlanMsiFeature", e);
            PlanPackageBegin += (s, e) => LogEvent("PlanPackageBegin", e);
            PlanPackageComplete += (s, e) => LogEvent("PlanPackageComplete", e);
            PlanRelatedBundle += (s, e) => LogEvent("PlanRelatedBundle", e);
            PlanTargetMsiPackage += (s, e) => LogEvent("PlanTargetMsiPackage", e);
        }

        private void LogEvent(string eventName, EventArgs eventArgs)
        {
            // The payload text comes from each event args type's ToString.
            Engine.Log(LogLevel.Standard, $"[BUNRBA] {eventName}: {eventArgs}");
        }

        private void ProcessParameters()
        {
            var cmdLine = new CmdLineHelper(Command.GetCommandLineArgs());
            var culture = cmdLine.GetForcedCulture();
            // A culture switch with nothing after the colon gives an empty string and is ignored,
            // the same as a missing switch.
            if (!string.IsNullOrEmpty(culture))
            {
                ForceCulture(culture);
            }

            IsFactory = cmdLine.IsFactorySwitchPresent();
            IsUpdate = cmdLine.IsUpdateSwitchPresent();
            // Factory mode counts as silent whatever the Display value is.
            IsSilent = Command.Display == Display.None || Command.Display == Display.Passive || Command.Display == Display.Embedded || IsFactory;

            // Factory mode and an explicit nostart=1 argument both set NOSTART to 1; neither path
            // clears it.
            if (IsFactory)
            {
                Engine.StringVariables["NOSTART"] = "1";
            }

            if (cmdLine.IsNoStartSwitchPresent())
            {
                Engine.StringVariables["NOSTART"] = "1";
            }

            if (cmdLine.IsPdbSwitchPresent())
            {
                Engine.StringVariables["INSTALLPDBS"] = "2";
            }

            // Each value has a fallback when its engine variable is missing. ON_INSTALL_COMPLETE
            // is expanded with FormatString, while PRODUCTTITLE and WixBundleVersion are read as
            // stored.
            OnInstallComplete = Engine.StringVariables.Contains("ON_INSTALL_COMPLETE") ? Engine.FormatString(Engine.StringVariables["ON_INSTALL_COMPLETE"]) : "";
            ProductTitle = Engine.StringVariables.Contains("PRODUCTTITLE") ? Engine.StringVariables["PRODUCTTITLE"] : "Tobii Eye Tracking";
            InstallingBundleVersion = Engine.StringVariables.Contains("WixBundleVersion") ? Engine.StringVariables["WixBundleVersion"] : "";
        }

        /// <summary>
        /// Sets both the current and the default thread cultures so that threads created later use
        /// the culture too. It then overrides the default Language of every FrameworkElement so WPF
        /// formatting follows the same culture. An unknown culture name makes CultureInfo throw,
        /// and Run catches that.
        /// </summary>
        private void ForceCulture(string culture)
        {
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo(culture);
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo(culture);

            System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
                            typeof(System.Windows.FrameworkElement),
                            new System.Windows.FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

        }

        /// <summary>
        /// Only the constructor's side effects matter; the created object is not kept.
        /// </summary>
        private void InitializeCaliburn()
        {
            new BurnBootstrapper(this);
        }
    }
}
