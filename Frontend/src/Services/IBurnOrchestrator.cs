/*
 * Holds the chosen wizard action, Burn launch action, display mode and update flag as state that
 * can be set, alongside Run.
 */
using Frontend.Domain;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Services {
    // Orchestrates a Burn session: Detection, planning, elevating, running.
    public interface IBurnOrchestrator {
        InstallerGuideActions CurrentInstallerGuideAction { get; set; }
        LaunchAction CurrentLaunchAction { get; set; }
        Display CurrentDisplay { get; set; }
        bool IsUpdate { get; set; }

        void Run();
    }
}
