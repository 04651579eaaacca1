/*
 * Checks that the support link helper prefers a string SupportLink value under its registry path
 * in the local machine hive, and falls back to its built-in link otherwise.
 */
using System.Reflection;
using Frontend.Helpers;
using Microsoft.Win32;
using Xunit;

namespace Frontend.Tests
{
    public class SupportLinkTests
    {
        [Fact]
        public void SupportLinkComesFromTheRegistryElseTheDefault()
        {
            // The private path field is read by reflection, so the test writes to the same key the
            // helper reads.
            var path = (string)typeof(SupportLinkHelper).GetField("SupportLinkPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // This is read before the test writes any value.
            var @default = SupportLinkHelper.GetSupportLink();

            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                try
                {
                    key.SetValue("SupportLink", "https://support.test/");
                    Assert.Equal("https://support.test/", SupportLinkHelper.GetSupportLink());

                    // A value that is not a string is ignored.
                    key.SetValue("SupportLink", 7, RegistryValueKind.DWord);
                    Assert.Equal("https://help.example/", SupportLinkHelper.GetSupportLink());
                }
                finally
                {
                    // Only the value is removed in finally; the subkey created above remains.
                    key.DeleteValue("SupportLink");
                }
            }
            // The link read before any write must equal the fallback that the DWord case produced.
            Assert.Equal("https://help.example/", @default);
        }
    }
}
