/*
 * Answers questions about the raw bootstrapper argument array. Switches prefixed with - or / are
 * matched case-insensitively after the prefix is dropped. The nostart, installpdbs and update
 * checks instead compare whole arguments after trimming and lower-casing them.
 */
using System;
using System.Linq;

namespace Frontend.Burn.Helpers
{
    public class CmdLineHelper
    {
        private readonly string[] _commands;

        public CmdLineHelper(string[] commands)
        {
            _commands = commands;
        }

        public bool IsFactorySwitchPresent()
        {
            return _commands
                .Where(c => c.StartsWith("-") || c.StartsWith("/"))
                .Select(c => c.Substring(1).ToLowerInvariant())
                .Any(c => c == "factory");
        }

        /// <summary>
        /// For example, /Culture:de-DE yields de-DE. The first match wins, the value keeps its
        /// case, and a bare /culture: returns an empty string.
        /// </summary>
        public string GetForcedCulture()
        {
            var cultureCommand = _commands
                .Where(c => c.StartsWith("-") || c.StartsWith("/"))
                .Select(c => c.Substring(1))
                .FirstOrDefault(c => c.StartsWith("culture:", StringComparison.InvariantCultureIgnoreCase));

            if (string.IsNullOrEmpty(cultureCommand))
            {
                return null;
            }

            const string prefix = "culture:";
            return cultureCommand.Substring(prefix.Length);
        }

        public bool IsNoStartSwitchPresent()
        {
            return _commands.Any(c => c.Trim().ToLowerInvariant() == "nostart=1");
        }

        public bool IsPdbSwitchPresent()
        {
            return _commands.Any(c => c.Trim().ToLowerInvariant() == "installpdbs=2");
        }

        /// <summary>
        /// Unlike factory, update takes no prefix: a bare update argument matches, but /update does
        /// not.
        /// </summary>
        public bool IsUpdateSwitchPresent()
        {
            return _commands.Any(c => c.Trim().ToLowerInvariant() == "update" );
        }
    }
}
