/*
 * Loads an RTF license file into the page's EulaTextBox, replacing its whole document, and reports
 * success as a bool.
 */
namespace Frontend.Views
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LicenseAgreementPageView.xaml
    /// </summary>
    public partial class LicenseAgreementPageView : UserControl
    {
        /// <summary>
        /// Loads the license from the given RTF file.
        /// </summary>
        internal bool LoadLicense(string eulaFilePath)
        {
            // A null or empty path returns false before the document is touched, so the previous
            // content stays.
            if (string.IsNullOrEmpty(eulaFilePath))
            {
                return false;
            }
            // The range spans the entire document, so Load replaces all of it rather than
            // inserting.
            var license = new System.Windows.Documents.TextRange(EulaTextBox.Document.ContentStart, EulaTextBox.Document.ContentEnd);
            try
            {
                // The file is opened read-only, and only FileNotFoundException becomes false, so
                // other I/O or RTF errors reach the caller.
                using (var rtfFile = new FileStream(eulaFilePath, FileMode.Open, FileAccess.Read))
                {
                    license.Load(rtfFile, DataFormats.Rtf);
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            return true;
        }
    }
}
