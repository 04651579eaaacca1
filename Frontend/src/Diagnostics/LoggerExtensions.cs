/*
 * Shortcuts for writing formatted messages at the Information and Error levels.
 */
namespace Frontend.Diagnostics
{
    public static class LoggerExtensions
    {
        public static void Information(this ILogger logger, string format, params object[] args)
        {
            logger.Write(LogLevel.Information, format, args);
        }

        public static void Error(this ILogger logger, string format, params object[] args)
        {
            logger.Write(LogLevel.Error, format, args);
        }
    }
}
