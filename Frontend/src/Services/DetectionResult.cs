/*
 * Carries what one BurnDetector pass gathers: counts from DetectBegin and per-package reports, the
 * completion status, the manifest whose package states were updated, and whether related bundles
 * or MSI packages were seen. InstalledVersion stays null unless a related bundle is reported.
 */
using System;
using Frontend.Diagnostics;
using Frontend.Domain.Manifest;
using Frontend.Localization.Base;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using PackageState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState;

namespace Frontend.Services
{
    public sealed class DetectionResult
    {
        public int PackageCount { get; set; }
        public bool Installed { get; set; }
        public int InstalledCount { get; set; }
        public int Status { get; set; }
        public BundleManifest Manifest { get; set; }
        public bool RelatedBundlesPackagesDetected { get; set; }
        public Version InstalledVersion { get; set; }
    }
}
