/*
 * Lists the operations the wizard can perform, including doing nothing.
 */
namespace Frontend.Domain
{
    public enum InstallerGuideActions
    {
        Install,
        Uninstall,
        Update,
        Repair,
        DoNothing
    }
}
