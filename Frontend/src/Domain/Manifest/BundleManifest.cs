/*
 * Holds the bundle-wide properties and the ordered prerequisite and package lists read from a
 * bootstrapper manifest.
 */
using System.Collections.Generic;

namespace Frontend.Domain.Manifest
{
    public sealed class BundleManifest
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string UpgradeCode { get; set; }
        public bool PerMachine { get; set; }

        /// <summary>
        /// Unlike the settable scalar properties, the lists can only be set by the constructor.
        /// </summary>
        public IReadOnlyList<BundlePrereq> Prereqs { get; }
        public IReadOnlyList<BundlePackage> Packages { get; }

        public BundleManifest(
            string id,
            string displayName,
            string upgradeCode,
            bool perMachine,
            IReadOnlyList<BundlePrereq> prereqs,
            IReadOnlyList<BundlePackage> packages)
        {
            // Null lists become empty ones, so Prereqs and Packages are never null.
            Prereqs = prereqs ?? new List<BundlePrereq>();
            Packages = packages ?? new List<BundlePackage>();

            Id = id;
            DisplayName = displayName;
            UpgradeCode = upgradeCode;
            PerMachine = perMachine;
        }
    }
}
