/*
 * Wraps the Burn bootstrapper host for the wizard. It exposes the engine, the launch action and
 * display mode, the bundle title, the version and the install-complete setting. It also relays
 * Burn's lifecycle callbacks as .NET events, so subscribers can follow detection, planning and
 * apply.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend {
    public interface IBurnContext {
        /// <summary>
        /// Calls on the engine drive the events below: Detect raises the Detect* events, Plan
        /// raises PlanBegin and PlanComplete, and Apply raises the apply, execute, progress,
        /// restart and error events.
        /// </summary>
        IBurnEngine Engine { get; }
        LaunchAction GetAction();
        Display GetDisplay();
        string OnInstallComplete { get; }
        string ProductTitle { get; }
        string InstallingBundleVersion { get; }
        bool IsUpdate { get; }
        event EventHandler<ApplyBeginEventArgs> ApplyBegin;
        event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
        event EventHandler<DetectBeginEventArgs> DetectBegin;
        event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;
        event EventHandler<DetectCompleteEventArgs> DetectComplete;
        event EventHandler<RestartRequiredEventArgs> RestartRequired;
        event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;
        event EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage;
        event EventHandler<PlanBeginEventArgs> PlanBegin;
        event EventHandler<PlanCompleteEventArgs> PlanComplete;
        event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;
        event EventHandler<ProgressEventArgs> Progress;
        event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;
        event EventHandler<ErrorEventArgs> Error;
    }
}
