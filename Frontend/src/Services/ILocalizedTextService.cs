/*
 * Supplies every localized string the wizard pages show, grouped by page: preparing, already
 * installed, confirm uninstall, error, forced restart, license, start, progress, success, restart
 * and after-install. Each getter returns finished text.
 */
namespace Frontend.Services
{
    public interface ILocalizedTextService
    {
        string GetPreparingHeader();

        string GetAlreadyInstalledPrimaryHeading();
        string GetAlreadyInstalledBodyText();
        string GetAlreadyInstalledCloseButton();

        string GetConfirmUninstallPrimaryHeading();
        string GetConfirmUninstallBodyText();
        string GetConfirmUninstallCancelButton();
        string GetConfirmUninstallUninstallButton();

        string GetErrorPrimaryHeading();
        string GetErrorPageText();
        string GetErrorSupportButton();

        string GetForceRestartPrimaryHeading();
        string GetForceRestartPageText();
        string GetForceRestartFinishButton();

        string GetLicensePrimaryHeading();
        string GetLicenseAgreeText();
        string GetLicenseMessageBodyText();
        string GetLicenseTermsButtonText();
        string GetPrivacyPolicyButtonText();
        string GetLicenseNextButtonText();

        string GetStartStartButtonText();
        string GetStartPageText();
        string GetStartPageHeadline();

        string GetInProgressHeader();
        /// <summary>
        /// These are the only getters that take an argument, the percentage to put into the text.
        /// Forward progress and rollback have separate texts, so the same number can be shown with
        /// the right wording.
        /// </summary>
        string GetProgressStatusText( int percentage );
        string GetRollbackStatusText( int percentage );

        string GetSuccessMessageText();
        string GetSuccessHeader();
       
        string GetRestartRequiredHeader();
        string GetRestartRequiredMessageText();

        string GetRestartingHeader();
        string GetRestartingMessageText();

        /// <summary>
        /// This belongs to the success page, although it is listed next to the after-install texts.
        /// </summary>
        string GetSuccessEndInstallationButtonText();
        string GetAfterInstallPrimaryHeading();
        string GetAfterInstallBodyText();
        string GetAfterInstallCloseButton();
    }
}
