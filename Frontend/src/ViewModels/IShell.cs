/*
 * Marks the wizard's shell, the root that Bootstrapper displays.
 */
namespace Frontend.ViewModels
{
    public interface IShell
    {
    }
}
