/*
 * Translates the wizard's chosen action into the launch action that the WiX Burn engine runs.
 */
using System;

namespace Frontend.Extensions
{
    using Domain;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public static class InstallerGuideActionsExtensions
    {
        public static LaunchAction ToLaunchAction(this InstallerGuideActions action)
        {
            switch (action)
            {
                case InstallerGuideActions.Install:
                    return LaunchAction.Install;
                case InstallerGuideActions.Uninstall:
                    return LaunchAction.Uninstall;
                // An update is carried out as a plain install.
                case InstallerGuideActions.Update:
                    return LaunchAction.Install;
                case InstallerGuideActions.Repair:
                    return LaunchAction.Repair;
                default:
                    // Any other value, including an undefined integer cast to the enum, throws
                    // with that value named in the message.
                    throw new NotSupportedException($"'{action}' installation action is not supported");
            }
        }
    }
}
