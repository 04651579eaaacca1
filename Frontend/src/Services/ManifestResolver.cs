/*
 * Loads the bundle manifest on the first request and caches it, reading
 * BootstrapperApplicationData.xml from the directory that holds this class's assembly. The lock
 * makes concurrent first calls read the file only once and gives every caller the same instance.
 */
using Frontend.Diagnostics;
using Frontend.Domain.Manifest;
using Frontend.IO;

namespace Frontend.Services
{
    public sealed class ManifestResolver
    {
        private readonly IBundleManifestReader _reader;

        private readonly object _lock;

        private BundleManifest _manifest;

        public ManifestResolver(IBundleManifestReader reader)
        {
            _reader = reader;

            _lock = new object();
        }

        public BundleManifest GetManifest()
        {
            lock (_lock)
            {
                if (_manifest == null)
                {
                    // Guess the manifest path
                    var currentAssembly = GetType().Assembly;
                    var assemblyLocation = currentAssembly.Location;
                    FilePath path = assemblyLocation;
                    var filePath = path.GetDirectory().CombineWithFilePath("BootstrapperApplicationData.xml");
                    // If Read throws, the field stays null and the next call tries again.
                    _manifest = _reader.Read(filePath);
                }

                return _manifest;
            }
        }
    }
}
