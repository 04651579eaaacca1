/*
 * Declares recording, postponed writing and checking of EULA acceptance.
 */
namespace Frontend.Services
{
    public interface IEulaRegistrator
    {
        void SetEulaAcceptedFlag();
        bool HasEulaAlreadyBeenAccepted();
        void HandlePostponedEulaAcceptedFlag();
    }
}
