/*
 * Holds the string keys used to count failures in statistics, all under the "errors." prefix. They
 * cover crashes, page lookup, the license page, Burn apply and detection, the tray update window,
 * configuration flow and after-install steps. Because they are const, their values are compiled
 * into each caller, so changing a value means rebuilding every assembly that uses it.
 */
namespace Frontend.Helpers
{
    public static class StatisticsKeys
    {
        public const string InstallerCrashed = "errors.crash";
        public const string LicensePageWhileInIncorrectStateError = "errors.license.incorrectstate";
        public const string PageNotFoundError = "errors.shell.pagenotfound";
        public const string BurnApplierContextError = "errors.burnapplier.context";
        public const string BurnDetectorCaughtException = "errors.burndetector.exception";
        public const string BurnDetectorSentinelCaughtException = "errors.burnsentinel.exception";
        public const string MoveAwayTrayUpdateWindowException = "errors.movetrayupdatewindow";
        /// <summary>
        /// There is one key per exception type for the configuration flow, so argument, IO and
        /// access failures are counted apart.
        /// </summary>
        public const string ConfigurationFlowArgumentException = "errors.configflow.argumentexception";
        public const string ConfigurationFlowIOException = "errors.configflow.flowioexception";
        public const string ConfigurationFlowUnauthorizedAccessException = "errors.configflow.unauthorizedaccessexception";
        /// <summary>
        /// The after-installation keys likewise separate Win32, object-disposed and file-not-found
        /// exceptions.
        /// </summary>
        public const string AfterInstallationWin32Exception = "errors.afterinstallation.win32exception";
        public const string AfterInstallationObjectDisposedException = "errors.afterinstallation.objectdisposedexception";
        public const string AfterInstallationFileNotFoundException = "errors.afterinstallation.filenotfoundexception";
    }
}
