/*
 * Names the triggers that move the wizard between pages: plain navigation such as Next and Quit,
 * and outcomes of detection, installation, restart and errors.
 */
namespace Frontend.VisualFlow
{
    public enum StateTransition
    {
        Quit,
        Restart,
        AlreadyInstalled,
        NotInstalled,
        ConfirmUninstall,
        Uninstall,
        Repair,
        Next,
        InstallationSuccess,
        InstallationSuccessRestartInitiated,
        InstallationSuccessRestartRequired,
        InstallationError,
        GotoConfig,
        NotConnected,
        GenericError,
        Update,
        ForceRestart
    }
     
}
