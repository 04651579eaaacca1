/*
 * Declares a single method that returns a link to the EULA document.
 */
namespace Frontend.Services
{
    public interface IEulaLinkManager
    {
        string GetLink();
    }
}
