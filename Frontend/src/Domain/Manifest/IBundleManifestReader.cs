/*
 * A contract that reads a bundle manifest from the given file path.
 */
namespace Frontend.Domain.Manifest {
    public interface IBundleManifestReader {
        BundleManifest Read(Frontend.IO.FilePath path);
    }
}
