/*
 * Exposes the Burn bootstrapper application to the rest of the UI through IBurnContext. Each event
 * is forwarded by add and remove accessors that subscribe the caller's handler directly on the
 * bootstrapper. The properties read through to the values the bootstrapper parsed at startup. The
 * class is bound as a singleton, and the container builds it from the constant bootstrapper and
 * the IBurnEngine binding.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Burn
{
    internal sealed class BurnContext : IBurnContext
    {
        /// <summary>
        /// The same instance that the registrar binds as a constant.
        /// </summary>
        public BurnBootstrapperApplication Bootstrapper { get; }
        public IBurnEngine Engine { get; }

        /// <summary>
        /// No delegate is stored here. Handlers live on the bootstrapper's event, so removing one
        /// through this accessor detaches it from that same event.
        /// </summary>
        public event System.EventHandler<ApplyBeginEventArgs> ApplyBegin
        {
            add { Bootstrapper.ApplyBegin += value; }
            remove { Bootstrapper.ApplyBegin -= value; }
        }

        public event System.EventHandler<ApplyCompleteEventArgs> ApplyComplete
        {
            add { Bootstrapper.ApplyComplete += value; }
            remove { Bootstrapper.ApplyComplete -= value; }
        }

        public event System.EventHandler<DetectBeginEventArgs> DetectBegin
        {
            add { Bootstrapper.DetectBegin += value; }
            remove { Bootstrapper.DetectBegin -= value; }
        }
        public event System.EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete
        {
            add { Bootstrapper.DetectPackageComplete += value; }
            remove { Bootstrapper.DetectPackageComplete -= value; }
        }
        public event System.EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle
        {
            add { Bootstrapper.DetectRelatedBundle += value; }
            remove { Bootstrapper.DetectRelatedBundle -= value; }
        }
        public event System.EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage
        {
            add { Bootstrapper.DetectRelatedMsiPackage += value; }
            remove { Bootstrapper.DetectRelatedMsiPackage -= value; }
        }
        public event System.EventHandler<DetectCompleteEventArgs> DetectComplete
        {
            add { Bootstrapper.DetectComplete += value; }
            remove { Bootstrapper.DetectComplete -= value; }
        }

        public event System.EventHandler<PlanBeginEventArgs> PlanBegin
        {
            add { Bootstrapper.PlanBegin += value; }
            remove { Bootstrapper.PlanBegin -= value; }
        }

        public event System.EventHandler<PlanCompleteEventArgs> PlanComplete
        {
            add { Bootstrapper.PlanComplete += value; }
            remove { Bootstrapper.PlanComplete -= value; }
        }

        public event System.EventHandler<ExecuteProgressEventArgs> ExecuteProgress
        {
            add { Bootstrapper.ExecuteProgress += value; }
            remove { Bootstrapper.ExecuteProgress -= value; }
        }

        public event System.EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin
        {
            add { Bootstrapper.ExecutePackageBegin += value; }
            remove { Bootstrapper.ExecutePackageBegin -= value; }
        }

        public event System.EventHandler<RestartRequiredEventArgs> RestartRequired
        {
            add { Bootstrapper.RestartRequired += value; }
            remove { Bootstrapper.RestartRequired -= value; }
        }

        public event System.EventHandler<ProgressEventArgs> Progress
        {
            add { Bootstrapper.Progress += value; }
            remove { Bootstrapper.Progress -= value; }
        }

        public event System.EventHandler<ErrorEventArgs> Error
        {
            add { Bootstrapper.Error += value; }
            remove { Bootstrapper.Error -= value; }
        }

        /// <summary>
        /// Read from the engine's command on each call rather than cached.
        /// </summary>
        public LaunchAction GetAction()
        {
            return Bootstrapper.Command.Action;
        }

        /// <summary>
        /// Silent mode overrides the requested display. For example, a factory run with a full
        /// display still reports None, because IsFactory makes IsSilent true. A non-silent run
        /// passes Command.Display through unchanged.
        /// </summary>
        public Display GetDisplay()
        {
            return Bootstrapper.IsSilent ? Display.None : Bootstrapper.Command.Display;
        }

        /// <summary>
        /// Both arguments come from container bindings: the bootstrapper constant and the
        /// BurnEngine singleton.
        /// </summary>
        public BurnContext(BurnBootstrapperApplication bootstrapper, IBurnEngine engine)
        {
            Bootstrapper = bootstrapper;
            Engine = engine;
        }

        /// <summary>
        /// These read-through properties reflect the values set by ProcessParameters and are null
        /// before it runs.
        /// </summary>
        public string OnInstallComplete
        {
            get { return Bootstrapper.OnInstallComplete; }
        }

        public string ProductTitle
        {
            get { return Bootstrapper.ProductTitle; }
        }

        public string InstallingBundleVersion
        {
            get { return Bootstrapper.InstallingBundleVersion; }
        }

        public bool IsUpdate
        {
            get { return Bootstrapper.IsUpdate; }
        }
    }
}
