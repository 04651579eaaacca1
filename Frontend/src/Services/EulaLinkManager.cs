/*
 * Finds the EULA file to show by trying localized file names in the running assembly's directory,
 * from the most to the least specific UI culture, and returns the first path that exists. GetLink
 * builds the candidate suffixes, and GetEulaLinkWithLanguageTag turns each one into a full path
 * through the bundle context's file name pattern. That helper returns an empty string for a file
 * that does not exist. When no candidate exists, an error is logged and the empty string is
 * returned.
 */
namespace Frontend.Services
{
    using Frontend.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    public class EulaLinkManager : IEulaLinkManager
    {
        private IBurnContext _burnContext;
        private ILogger _logger;

        public EulaLinkManager(IBurnContext burnContext, ILogger logger)
        {
            _burnContext = burnContext;
            _logger = logger;

            return;
        }

        public string GetLink()
        {
            // The culture is read once per call, so for de-DE the suffixes are ".de-DE", then
            // ".de", then "" for the neutral file.
            var culture = CultureInfo.CurrentUICulture;
            // Has to be the order for a proper eula file selection:
            // en-US, en, eula.rtf (default or neutral language)
            var eulaLanguageTags = new[]
                {
                    string.Format(".{0}", culture.IetfLanguageTag),
                    string.Format(".{0}", culture.TwoLetterISOLanguageName),
                    ""
                };
            foreach (var eulaLanguageTag in eulaLanguageTags)
            {
                string eulaLink = GetEulaLinkWithLanguageTag(eulaLanguageTag);
                // An empty result means that file was absent, so the loop moves on to the next,
                // less specific suffix.
                if (!string.IsNullOrEmpty(eulaLink))
                {
                    return eulaLink;
                }
            }

            _logger.Write(LogLevel.Error, "Could not open the EULA document.");
            return "";
        }

        private string GetEulaLinkWithLanguageTag(string eulaLanguageTag)
        {
            // If no directory can be determined, the empty base makes Path.Combine return the bare
            // file name, which File.Exists resolves against the current directory.
            var frontendLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (frontendLocation == null)
            {
                frontendLocation = "";
            }
            // EulaFileName is used as a format string whose {0} receives the suffix, leading dot
            // included.
            var eulaFileNameWithLanguageTag = string.Format(_burnContext.EulaFileName, eulaLanguageTag);
            var eulaLink = Path.Combine(frontendLocation, eulaFileNameWithLanguageTag);
            if (!File.Exists(eulaLink))
            {
                // try next one
                return "";
            }
            return eulaLink;
        }
    }
}
