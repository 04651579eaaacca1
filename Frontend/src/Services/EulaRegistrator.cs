/*
 * Records and checks EULA acceptance in a value under HKEY_LOCAL_MACHINE whose key path, value
 * name and version come from the bundle context. SetEulaAcceptedFlag only sets an in-memory flag,
 * and HandlePostponedEulaAcceptedFlag later writes the installing EULA version as a string if that
 * flag is set. HasEulaAlreadyBeenAccepted reads the stored string back and reports acceptance only
 * when it parses to the same Version as the installing one. SetEulaAcceptedFlag must come before
 * HandlePostponedEulaAcceptedFlag, or nothing is stored.
 */
namespace Frontend.Services
{
    using Frontend.Diagnostics;
    using Microsoft.Win32;
    using System;

    public class EulaRegistrator : IEulaRegistrator
    {
        private readonly IBurnContext _burnContext;

        private readonly IBurnOrchestrator _burnOrchestrator;

        private readonly ILogger _logger;

        /// <summary>
        /// When EULA agreement is accepted, this agenicy sees it as an event when the bundle's installing process has already begun.
        /// We must postpone a write operation to the registry to the time when the agenecy reguests installation planning preparation.
        /// Once we get the event, we do the postponed write and clear the flag.
        /// </summary>
        private bool _eulaAcceptedFlagPostponed;

        public EulaRegistrator(IBurnContext burnContext, IBurnOrchestrator burnOrchestrator, ILogger logger)
        {
            _burnContext = burnContext;
            _burnOrchestrator = burnOrchestrator;
            _logger = logger;

            return;
        }

        public void SetEulaAcceptedFlag()
        {
            // Only the flag changes here, and no registry access happens until
            // HandlePostponedEulaAcceptedFlag runs.
            _eulaAcceptedFlagPostponed = true;
            _logger.Information("setting 'EULA accepted' registry flag postponed");
            return;
        }

        public bool HasEulaAlreadyBeenAccepted()
        {
            var eulaFlagRegistryPath = _burnContext.EulaFlagRegistryPath;
            var eulaAcceptedRegistryValue = _burnContext.EulaAcceptedRegistryValue;
            // Without a configured key path or value name there is nothing to read, so acceptance
            // counts as not given.
            if (string.IsNullOrEmpty(eulaFlagRegistryPath) || string.IsNullOrEmpty(eulaAcceptedRegistryValue))
            {
                return false;
            }
            Version registryEulaVersion = null;
            try
            {
                // A missing key makes OpenSubKey return null, and a missing value makes GetValue
                // return null, so either case throws inside this try. A string that Version cannot
                // parse also throws, and every one of these cases ends in the catch with
                // registryEulaVersion still null.
                using (var eulaFlagKey = Registry.LocalMachine.OpenSubKey(eulaFlagRegistryPath))
                {
                    registryEulaVersion = new Version(eulaFlagKey.GetValue(eulaAcceptedRegistryValue).ToString());
                }
            }
            catch (Exception e)
            {
                _logger.Write(LogLevel.Information, String.Format(
                    "Failed to access the 'accepted eula' registry flag ({0}\\{1}), apparently there is no such a key, e.g. EULA have not been accepted yet.",
                    eulaFlagRegistryPath,
                    eulaAcceptedRegistryValue
                    ));
                _logger.Write(LogLevel.Verbose, "This is absolutely OK to get an exception at this point since there is no such key or value until the EULA is accepted.");
                _logger.Write(LogLevel.Verbose, "Exception information: " + e.ToString());
            }
            // Null here means the read failed in one of those ways, which is treated as not
            // accepted.
            if (registryEulaVersion == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(_burnContext.InstallingEulaVersion))
            {
                return false;
            }
            var installingEulaVersion = new Version(_burnContext.InstallingEulaVersion);
            // Version compares component by component, so a stored "1.0" against an installing
            // "1.0.0" counts as different and the EULA is reported as not yet accepted.
            if (registryEulaVersion != installingEulaVersion)
            {
                return false;
            }

            return true;
        }

        public void HandlePostponedEulaAcceptedFlag()
        {
            if (_eulaAcceptedFlagPostponed)
            {
                _logger.Information("There was a postponed 'EULA accepted' flag operation");
                var eulaFlagRegistryPath = _burnContext.EulaFlagRegistryPath;
                var eulaAcceptedRegistryValue = _burnContext.EulaAcceptedRegistryValue;
                // Missing configuration skips the write after the postponed operation has already
                // been logged.
                if (string.IsNullOrEmpty(eulaFlagRegistryPath) || string.IsNullOrEmpty(eulaAcceptedRegistryValue))
                {
                    return;
                }
                var installingEulaVersion = _burnContext.InstallingEulaVersion;
                if (string.IsNullOrEmpty(installingEulaVersion))
                {
                    return;
                }
                try
                {
                    // CreateSubKey opens the key if it exists or creates it otherwise, so a
                    // repeated call overwrites the same value, and any failure is only logged.
                    using (var eulaFlagKey = Registry.LocalMachine.CreateSubKey(eulaFlagRegistryPath))
                    {
                        // The version is stored as the configured text, which
                        // HasEulaAlreadyBeenAccepted parses back into a Version.
                        eulaFlagKey.SetValue(eulaAcceptedRegistryValue, installingEulaVersion, RegistryValueKind.String);
                    }
                }
                catch (Exception e)
                {
                    _logger.Write(LogLevel.Error, String.Format(
                        "Failed to write the 'accepted eula' flag ({0}\\{1}) to the registry: {2}",
                        eulaFlagRegistryPath,
                        eulaAcceptedRegistryValue,
                        e.ToString()
                        ));
                }
                return;
            }
            else
            {
                _logger.Information("There were no postponed 'EULA accepted' flag operation");
                return;
            }
        }
    }
}
