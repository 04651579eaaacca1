/*
 * Adapts the UI's logging interface to the Burn engine log, prefixing each message with [CBA] and
 * translating the log level.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Burn.Diagnostics
{
    internal sealed class BurnLogger : Frontend.Diagnostics.ILogger
    {
        private readonly Engine _engine;

        public BurnLogger(BootstrapperApplication application)
        {
            _engine = application.Engine;
        }

        /// <summary>
        /// The format is applied with string.Format, so literal braces must be escaped even when no
        /// args are passed, and a placeholder without a matching argument throws FormatException.
        /// </summary>
        public void Write(Frontend.Diagnostics.LogLevel level, string format, params object[] args)
        {
            _engine.Log(GetWixLogLevel(level), "[CBA] " + string.Format(format, args));
        }

        /// <summary>
        /// Information maps to Standard, and any unlisted level throws NotSupportedException
        /// instead of being logged.
        /// </summary>
        private static LogLevel GetWixLogLevel(Frontend.Diagnostics.LogLevel level)
        {
            switch (level)
            {
                case Frontend.Diagnostics.LogLevel.Error: return LogLevel.Error;
                case Frontend.Diagnostics.LogLevel.Debug: return LogLevel.Debug;
                case Frontend.Diagnostics.LogLevel.Information: return LogLevel.Standard;
                case Frontend.Diagnostics.LogLevel.Verbose: return LogLevel.Verbose;
                default: throw new NotSupportedException("Unknown log level.");
            }
        }
    }
}
