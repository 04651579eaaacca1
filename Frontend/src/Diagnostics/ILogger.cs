/*
 * A logging contract with severity levels and messages built from a format string.
 */
namespace Frontend.Diagnostics
{
    public enum LogLevel
    {
        /// <summary>
        /// Values go up from Error at 0 to Debug at 3.
        /// </summary>
        Error = 0,
        Information,
        Verbose,
        Debug
    }

    public interface ILogger
    {
        void Write(LogLevel level, string format, params object[] args);
    }
}
