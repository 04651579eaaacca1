/*
 * Describes one package of a bundle manifest. The constructor sets every manifest attribute, and
 * those properties have private setters, so they cannot change afterwards. State is the only
 * property anyone can set, so it can be filled in after construction. ToString joins package,
 * version and state into one line for display or logging.
 */
using System;

namespace Frontend.Domain.Manifest {
    public sealed class BundlePackage {
        public BundlePackage( string package, bool vital, string displayName, long downloadSize, long packageSize, long installedSize, string packageType, bool permanent, string version, string installCondition, string productCode, string upgradeCode ) {
            Package = package;
            Vital = vital;
            DisplayName = displayName;
            DownloadSize = downloadSize;
            PackageSize = packageSize;
            InstalledSize = installedSize;
            PackageType = packageType;
            Permanent = permanent;
            Version = version;
            InstallCondition = installCondition;
            ProductCode = productCode;
            UpgradeCode = upgradeCode;
        }

        public string Package {
            get;
            private set;
        }

        public bool Vital {
            get;
            private set;
        }

        public string DisplayName {
            get;
            private set;
        }

        public long DownloadSize {
            get;
            private set;
        }
        public long PackageSize {
            get;
            private set;
        }
        public long InstalledSize {
            get;
            private set;
        }

        public string PackageType {
            get;
            private set;
        }

        public bool Permanent {
            get;
            private set;
        }

        public string Version {
            get;
            private set;
        }

        public string InstallCondition {
            get;
            private set;
        }

        public string ProductCode {
            get;
            private set;
        }

        public string UpgradeCode {
            get;
            private set;
        }

        /// <summary>
        /// Not set by the constructor, so it holds the enum's default value until someone assigns
        /// it.
        /// </summary>
        public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState State {
            get;
            set;
        }

        public override string ToString() {
            // For example, Package "Core" and Version "1.2" give "Core (1.2), " followed by the
            // name of the current State value.
            return String.Format( "{0} ({1}), {2}", Package, Version, State );
        }
    }
}
