/*
 * Thin wrapper that forwards detect, plan and apply requests to the Burn engine captured from the
 * bootstrapper at construction, so callers can depend on IBurnEngine.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Burn
{
    internal sealed class BurnEngine : IBurnEngine
    {
        private readonly Engine _engine;

        public BurnEngine(BootstrapperApplication bootstrapper)
        {
            _engine = bootstrapper.Engine;
        }

        public void Detect()
        {
            _engine.Detect();

        }

        public void Plan(LaunchAction action)
        {
            _engine.Plan(action);
        }

        public void Apply(System.IntPtr hwndParent)
        {
            _engine.Apply(hwndParent);
        }
    }
}
