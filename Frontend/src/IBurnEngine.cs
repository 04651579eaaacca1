/*
 * A narrow wrapper over Burn's three phases, detect, plan and apply; Apply takes a parent window
 * handle.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend {
    public interface IBurnEngine {
        void Detect();
        void Plan( LaunchAction action );
        void Apply( System.IntPtr hwndParent );
    }
}
