/*
 * Holds the package id of one bundle prerequisite, which is fixed at construction.
 */
namespace Frontend.Domain.Manifest {
    public sealed class BundlePrereq {
        public BundlePrereq( string packageId ) {
            PackageId = packageId;
        }

        public string PackageId {
            get;
            private set;
        }
    }
}
