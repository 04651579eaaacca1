/*
 * Turns Burn's callback-driven detection into one synchronous call. Detect attaches five handlers
 * to the shared IBurnContext, starts the engine, waits on an event that only DetectComplete sets,
 * and then detaches the handlers. The handlers write into a local DetectionResult. They also
 * change the State of matching packages in the manifest passed in, so callers see those states
 * through result.Manifest.
 */
using System;
using System.Linq;
using System.Threading;
using Frontend.Diagnostics;
using Frontend.Domain.Manifest;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using PackageState = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PackageState;

namespace Frontend.Services
{
    /// <summary>
    /// Runs Burn's detection and gathers what it reports into one DetectionResult. Detect blocks
    /// until Burn reports DetectComplete, so it must not run on the thread that delivers Burn's
    /// callbacks.
    /// </summary>
    public sealed class BurnDetector
    {
        private readonly IBurnContext _context;
        private readonly ILogger _logger;

        public BurnDetector(IBurnContext context, ILogger logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Sets the State of each manifest package that Burn reports on.
        /// </summary>
        public DetectionResult Detect(BundleManifest manifest)
        {
            var result = new DetectionResult { Manifest = manifest };

            using (var completed = new ManualResetEventSlim())
            {
                EventHandler<DetectBeginEventArgs> detectBegin = (s, e) =>
                {
                    result.Installed = e.Installed;
                    result.PackageCount = e.PackageCount;
                };
                EventHandler<DetectPackageCompleteEventArgs> detectPackageComplete = (s, e) =>
                {
                    // Packages are matched by id. A reported id with no manifest entry leaves the
                    // manifest untouched, but it still counts below if it is Present.
                    var package = manifest.Packages.FirstOrDefault(p => p.Package == e.PackageId);
                    if (package != null)
                    {
                        package.State = e.State;
                    }
                    // Counts Present reports only. For example, three packages reported with two
                    // Present give 2, which can be compared with the PackageCount from
                    // DetectBegin.
                    if (e.State == PackageState.Present)
                    {
                        result.InstalledCount++;
                    }
                };
                EventHandler<DetectRelatedBundleEventArgs> detectRelatedBundle = (s, e) =>
                {
                    // Each related bundle overwrites the version, so when several are reported
                    // only the last one remains.
                    result.InstalledVersion = e.Version;
                    result.RelatedBundlesPackagesDetected = true;
                };
                EventHandler<DetectRelatedMsiPackageEventArgs> detectRelatedMsiPackage = (s, e) =>
                {
                    result.RelatedBundlesPackagesDetected = true;
                };
                EventHandler<DetectCompleteEventArgs> detectComplete = (s, e) =>
                {
                    result.Status = e.Status;
                    // Status is recorded before the event is set, so it is already filled in when
                    // Wait returns.
                    completed.Set();
                };

                _context.DetectBegin += detectBegin;
                _context.DetectPackageComplete += detectPackageComplete;
                _context.DetectRelatedBundle += detectRelatedBundle;
                _context.DetectRelatedMsiPackage += detectRelatedMsiPackage;
                _context.DetectComplete += detectComplete;
                try
                {
                    _logger.Information("[DETECTOR] starting detection");
                    _context.Engine.Detect();
                    // The wait has no timeout, so Detect blocks until DetectComplete is raised.
                    completed.Wait();
                }
                finally
                {
                    // Detaching in finally, including when Engine.Detect throws, keeps these
                    // handlers from writing into this result or this manifest during a later
                    // detection.
                    _context.DetectBegin -= detectBegin;
                    _context.DetectPackageComplete -= detectPackageComplete;
                    _context.DetectRelatedBundle -= detectRelatedBundle;
                    _context.DetectRelatedMsiPackage -= detectRelatedMsiPackage;
                    _context.DetectComplete -= detectComplete;
                }
            }

            _logger.Information("[DETECTOR] detection completed with status {0}: installed={1}, {2} of {3} packages present", result.Status, result.Installed, result.InstalledCount, result.PackageCount);
            return result;
        }
    }
}
