/*
 * Controls the main window, the support link, what happens when install completes, and exiting
 * with an error code.
 */
namespace Frontend.Services {
    public interface IAppOrchestrator {
        void InitializeMainWindow();
        void ActivateMainWindow();
        void HideMainWindow();
        void OpenSupportLink();
        void OnInstallComplete();
        void Quit( int errorCode );
    }
}
