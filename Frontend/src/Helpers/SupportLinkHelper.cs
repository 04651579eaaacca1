/*
 * Looks up the support and FAQ web addresses stored as string values under a fixed machine-wide
 * registry key, falling back to built-in defaults.
 */
using System;
using Microsoft.Win32;

namespace Frontend.Helpers
{
    public static class SupportLinkHelper
    {
        private const string SupportLinkPath = @"SOFTWARE\Tobii";
        private const string DefaultSupportLink = @"https://help.example/";
        private const string DefaultFaqLink = @"https://help.example/";


        public static string GetSupportLink()
        {
            // A missing key makes OpenSubKey return null, which using tolerates and the
            // null-conditional turns into a null value; that, or a non-string value, selects the
            // default.
            using (var reg = Registry.LocalMachine.OpenSubKey(SupportLinkPath))
            {
                var supportLink = reg?.GetValue("SupportLink");
                return supportLink is string ? Convert.ToString(supportLink) : DefaultSupportLink;
            }
        }

        public static string GetFaqLink()
        {
            using (var reg = Registry.LocalMachine.OpenSubKey(SupportLinkPath))
            {
                var faqLink = reg?.GetValue("FaqLink");
                return faqLink is string ? Convert.ToString(faqLink) : DefaultFaqLink;
            }
        }
    }
}
