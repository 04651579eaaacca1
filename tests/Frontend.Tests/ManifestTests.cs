/*
 * Reads the bundle manifest XML through BundleManifestReader over the real file system. One test
 * checks the fields parsed from the file copied beside the test assembly. The other checks that a
 * missing file and a file holding only the root element are refused with different exceptions.
 */
using System;
using System.IO;
using System.Linq;
using Frontend.Domain.Manifest;
using Frontend.IO;
using Frontend.Services;
using Xunit;

namespace Frontend.Tests
{
    public class ManifestTests
    {
        private readonly BundleManifestReader _reader = new BundleManifestReader(new FileSystem());

        [Fact]
        public void ResolverReadsTheManifestBesideTheAssembly()
        {
            // The resolver is given no path; it finds the manifest in the assembly's folder, the
            // same file that TestProgram.Manifest names.
            var manifest = new ManifestResolver(_reader).GetManifest();

            Assert.Equal("Test Bundle", manifest.DisplayName);
            Assert.Equal("{9A8B7C6D-5E4F-4A3B-8C2D-1E0F9A8B7C6D}", manifest.UpgradeCode);
            Assert.True(manifest.PerMachine);
            Assert.Equal(new[] { "NetFx48" }, manifest.Prereqs.Select(p => p.PackageId));
            Assert.Equal(new[] { "NetFx48", "Drivers" }, manifest.Packages.Select(p => p.Package));

            var runtime = manifest.Packages[0];
            Assert.True(runtime.Permanent);
            Assert.Equal(0, runtime.InstalledSize);
            Assert.Null(runtime.ProductCode);
            var drivers = manifest.Packages[1];
            Assert.False(drivers.Vital);
            // The order is DownloadSize, PackageSize, InstalledSize, so each attribute maps to its
            // own property.
            Assert.Equal(new long[] { 1024, 2048, 4096 }, new[] { drivers.DownloadSize, drivers.PackageSize, drivers.InstalledSize });
            Assert.Equal("VersionNT64", drivers.InstallCondition);
            // ToString gives the id, the version in brackets and the state. The state stays
            // Unknown until a detection fills it in, as DetectorFillsTheResult shows.
            Assert.Equal("Drivers (2.1.0.0), Unknown", drivers.ToString());
        }

        [Fact]
        public void MissingFileOrRootIsRefused()
        {
            // A fresh GUID name in the temp folder makes sure no such file exists yet.
            var missing = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Assert.Equal(missing, Assert.Throws<FileNotFoundException>(() => _reader.Read(missing)).FileName);

            System.IO.File.WriteAllText(missing, "<BootstrapperApplicationData />");
            try
            {
                Assert.Throws<InvalidOperationException>(() => _reader.Read(missing));
            }
            finally
            {
                // The file is deleted in finally, so a failing assert does not leave it behind.
                System.IO.File.Delete(missing);
            }
        }
    }
}
