/*
 * Produces the installer's UI strings. Each getter picks a resource name, in many cases by the
 * orchestrator's current guide action, looks it up in LanguageResources, and passes the text
 * through UpdateProductTitle to replace "[TITLE]" with the static ProductTitle. CurrentAction is
 * read from the orchestrator on each call, so the same getter can return different text before and
 * after initialization chooses an action. Action-dependent getters throw NotSupportedException for
 * any action they have no case for, including DoNothing. Only the start page texts fall back to an
 * empty string instead.
 */
using System;
using Frontend.Domain;

namespace Frontend.Services
{
    /// <summary>
    /// Helper class for getting title-replaced localized text.
    /// </summary>
    internal class LocalizedTextHelper : ILocalizedTextService
    {
        /// <summary>
        /// The orchestrator is the only source of the current action; no action is stored in this
        /// class.
        /// </summary>
        private readonly IBurnOrchestrator _burnOrc;

        /// <summary>
        /// Static, so one title is shared by all instances. While it is null, string.Replace
        /// removes "[TITLE]" instead of substituting it.
        /// </summary>
        public static string ProductTitle { get; set; }

        /// <summary>
        /// Read live from the orchestrator rather than copied, so it reflects the action chosen
        /// after detection.
        /// </summary>
        private InstallerGuideActions CurrentAction => _burnOrc.CurrentInstallerGuideAction;

        public LocalizedTextHelper(IBurnOrchestrator burnOrchestrator)
        {
            _burnOrc = burnOrchestrator;
        }

        public string GetPreparingHeader()
        {
            string stringName;

            // Install, Uninstall, Update and Repair each map to their own heading. DoNothing or
            // any other value reaches the default and throws.
            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Installing_PrimaryHeading_PrepareInstallation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Installing_PrimaryHeading_PrepareUninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Installing_PrimaryHeading_PrepareUpdate";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Installing_PrimaryHeading_PrepareRepair";
                    break;
                // Throws instead of returning a blank heading, so callers must only ask once a
                // supported action has been chosen.
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            // The resource lookup happens only after the switch has picked a name, so an
            // unsupported action never reaches the resource manager.
            return UpdateProductTitle(GetStringFromResources(stringName));
        }

        /// <summary>
        /// The already-installed texts do not depend on the action, which fits the AlreadyInstalled
        /// page that the orchestrator shows for DoNothing.
        /// </summary>
        public string GetAlreadyInstalledPrimaryHeading()
        {
            return UpdateProductTitle(GetStringFromResources("AlreadyInstalled_PrimaryHeading_Installed"));
        }
        public string GetAlreadyInstalledBodyText()
        {
            return UpdateProductTitle(GetStringFromResources("AlreadyInstalled_Body_Installed"));
        }
        public string GetAlreadyInstalledCloseButton()
        {
            return UpdateProductTitle(GetStringFromResources("AlreadyInstalled_Button_Finish"));
        }

        /// <summary>
        /// The confirm-uninstall texts use fixed resource names and only get title substitution.
        /// </summary>
        public string GetConfirmUninstallPrimaryHeading()
        {
            return UpdateProductTitle(GetStringFromResources("ConfirmUninstall_PrimaryHeading_Confirm"));
        }
        public string GetConfirmUninstallBodyText()
        {
            return UpdateProductTitle(GetStringFromResources("ConfirmUninstall_Body_Confirm"));
        }
        public string GetConfirmUninstallCancelButton()
        {
            return UpdateProductTitle(GetStringFromResources("ConfirmUninstall_Button_Cancel"));
        }
        public string GetConfirmUninstallUninstallButton()
        {
            return UpdateProductTitle(GetStringFromResources("ConfirmUninstall_Button_Uninstall"));
        }

        /// <summary>
        /// The error heading does not vary with the action, unlike the body text below.
        /// </summary>
        public string GetErrorPrimaryHeading()
        {
            return UpdateProductTitle(GetStringFromResources("Error_PrimaryHeading_Error"));
        }

        /// <summary>
        /// The failure body depends on the action. GetRollbackStatusText reuses it, so that method
        /// throws in the same cases.
        /// </summary>
        public string GetErrorPageText()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Error_Body_InstallationFailed";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Error_Body_UninstallationFailed";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Error_Body_UpdateFailed";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Error_Body_RepairFailed";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }

        public string GetErrorSupportButton()
        {
            return UpdateProductTitle(GetStringFromResources("Error_Button_Support"));
        }

        /// <summary>
        /// The force-restart texts use fixed resource names, independent of the action.
        /// </summary>
        public string GetForceRestartPrimaryHeading()
        {
            return UpdateProductTitle(GetStringFromResources("ForceRestart_PrimaryHeading_Error"));
        }
        public string GetForceRestartPageText()
        {
            return UpdateProductTitle(GetStringFromResources("ForceRestart_Body_Text"));
        }
        public string GetForceRestartFinishButton()
        {
            return UpdateProductTitle(GetStringFromResources("ForceRestart_Button_Finish"));
        }

        /// <summary>
        /// The license page texts use fixed names, and so does the privacy-policy button below.
        /// </summary>
        public string GetLicensePrimaryHeading()
        {
            return UpdateProductTitle(GetStringFromResources("License_PrimaryHeading_LicenseAgreement"));
        }

        public string GetLicenseAgreeText()
        {
            return UpdateProductTitle(GetStringFromResources("License_Button_Agree"));
        }
        public string GetLicenseMessageBodyText()
        {
            return UpdateProductTitle(GetStringFromResources("License_MessageBody_Description"));
        }
        public string GetLicenseTermsButtonText()
        {
            return UpdateProductTitle(GetStringFromResources("License_Button_ViewTerms"));
        }
        public string GetLicenseNextButtonText()
        {
            return UpdateProductTitle(GetStringFromResources("License_Button_Next"));
        }

        /// <summary>
        /// The privacy-policy label is stored under a License_ resource name.
        /// </summary>
        public string GetPrivacyPolicyButtonText()
        {
            return UpdateProductTitle(GetStringFromResources("License_Button_PrivacyPolicy"));
        }

        /// <summary>
        /// The start button label is the same for every action.
        /// </summary>
        public string GetStartStartButtonText()
        {
            return UpdateProductTitle(GetStringFromResources("Start_Button_LetsGo"));
        }

        /// <summary>
        /// Only Install gets a description. Every other action, DoNothing included, yields an empty
        /// string, which UpdateProductTitle returns unchanged.
        /// </summary>
        public string GetStartPageText()
        {
            string result;
            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    result = GetStringFromResources("Start_Body_Description");
                    break;
                default:
                    result = "";
                    break;
            }
            return UpdateProductTitle(result);
        }

        /// <summary>
        /// Follows the same rule as GetStartPageText: the welcome heading exists only for Install.
        /// </summary>
        public string GetStartPageHeadline()
        {
            string result;
            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    result = GetStringFromResources("Start_PrimaryHeading_Welcome");
                    break;
                default:
                    result = "";
                    break;
            }
            return UpdateProductTitle(result);
        }

        /// <summary>
        /// In-progress headings follow the same four-way mapping as the preparing header and throw
        /// for any other action.
        /// </summary>
        public string GetInProgressHeader()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Installing_PrimaryHeading_ProgressInstallation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Installing_PrimaryHeading_ProgressUninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Installing_PrimaryHeading_ProgressUpdate";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Installing_PrimaryHeading_ProgressRepair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }

        /// <summary>
        /// Builds a status line from the percentage plus an optional remark chosen by range.
        /// </summary>
        public string GetProgressStatusText(int percentage)
        {
            string result;

            // Exactly 0 uses a separate text with no remark. Negative values take the else branch
            // and get the starting remark, because they are below 20.
            if (percentage == 0)
            {
                result = GetStringFromResources("Installing_Body_ProgressZero");
            }
            else
            {
                // The percentage resource is used as a format string with the percentage as its
                // argument, followed by a space before any remark.
                result = string.Format(GetStringFromResources("Installing_Body_ProgressPercentage"), percentage);
                result += " ";

                // Remarks by range: 1–19 get the starting remark, 41–59 the half-way remark, and
                // 81 and above the almost-done remark. Values 20–40 and 60–80 get none and keep
                // the trailing space. For example, 50 gives the formatted percentage, a space and
                // the one-half remark, while 30 ends in the space.
                if (percentage < 20)
                {
                    result += GetStringFromResources("Installing_Body_StartingRemark");
                } else if (percentage > 40 && percentage < 60)
                {
                    result += GetStringFromResources("Installing_Body_OneHalfRemark");
                }
                else if (percentage > 80)
                {
                    result += GetStringFromResources("Installing_Body_AlmostDoneRemark");
                }
            }

            return UpdateProductTitle(result);
        }
        public string GetRollbackStatusText(int percentage)
        {
            // Combines the action-specific failure text with the formatted percentage.
            // GetErrorPageText has already replaced the title, so the second replacement only
            // affects a "[TITLE]" coming from the percentage resource.
            string result = GetErrorPageText() + " " + string.Format(GetStringFromResources("Installing_Body_ProgressPercentage"), percentage);

            return UpdateProductTitle(result);
        }

        /// <summary>
        /// Success body names follow the action, for the same four supported actions.
        /// </summary>
        public string GetSuccessMessageText()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Success_Body_Installation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Success_Body_Uninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Success_Body_Update";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Success_Body_Repair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }
        /// <summary>
        /// GetSuccessHeader, GetRestartRequiredHeader and GetRestartingHeader all map to the same
        /// Success heading resources, so the three headings are identical for a given action.
        /// </summary>
        public string GetSuccessHeader()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Success_PrimaryHeading_Installation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Success_PrimaryHeading_Uninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Success_PrimaryHeading_Update";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Success_PrimaryHeading_Repair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }
        public string GetRestartRequiredHeader()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Success_PrimaryHeading_Installation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Success_PrimaryHeading_Uninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Success_PrimaryHeading_Update";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Success_PrimaryHeading_Repair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }

        /// <summary>
        /// The restart-required and restarting bodies both use the Restart_Body resources, so they
        /// match for a given action.
        /// </summary>
        public string GetRestartRequiredMessageText()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Restart_Body_Installation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Restart_Body_Uninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Restart_Body_Update";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Restart_Body_Repair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }
        public string GetRestartingHeader()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Success_PrimaryHeading_Installation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Success_PrimaryHeading_Uninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Success_PrimaryHeading_Update";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Success_PrimaryHeading_Repair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }
        public string GetRestartingMessageText()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Restart_Body_Installation";
                    break;
                case InstallerGuideActions.Uninstall:
                    stringName = "Restart_Body_Uninstallation";
                    break;
                case InstallerGuideActions.Update:
                    stringName = "Restart_Body_Update";
                    break;
                case InstallerGuideActions.Repair:
                    stringName = "Restart_Body_Repair";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }
        /// <summary>
        /// Install gets the Continue label; Uninstall, Update and Repair share the Finish label;
        /// any other action throws.
        /// </summary>
        public string GetSuccessEndInstallationButtonText()
        {
            string stringName;

            switch (CurrentAction)
            {
                case InstallerGuideActions.Install:
                    stringName = "Success_Button_Continue";
                    break;
                case InstallerGuideActions.Uninstall:
                case InstallerGuideActions.Update:
                case InstallerGuideActions.Repair:
                    stringName = "Success_Button_Finish";
                    break;
                default:
                    throw new NotSupportedException($"'{CurrentAction}' installation action is not supported.");
            }

            return UpdateProductTitle(GetStringFromResources(stringName));
        }

        /// <summary>
        /// The after-install texts use fixed names and do not depend on the action.
        /// </summary>
        public string GetAfterInstallPrimaryHeading()
        {
            return UpdateProductTitle(GetStringFromResources("StartingOob_PrimaryHeading_StartingUp"));
        }
        public string GetAfterInstallBodyText()
        {
            return UpdateProductTitle(GetStringFromResources("StartingOob_Body_StartingUp"));
        }
        public string GetAfterInstallCloseButton()
        {
            return UpdateProductTitle(GetStringFromResources("StartingOob_Button_Close"));
        }

        /// <summary>
        /// Every public getter returns through this method. A null input, as from a missing
        /// resource, makes Replace throw NullReferenceException.
        /// </summary>
        private string UpdateProductTitle(string str)
        {
            return str.Replace("[TITLE]", ProductTitle);
        }

        /// <summary>
        /// Get a localized string from resources.<br />
        /// Will search first in the common UI resources, then in the base localization resources.
        /// </summary>
        private string GetStringFromResources(string stringName)
        {
            string result;

            // ResourceManager.GetString looks the name up for the current UI culture, falling back
            // through parent cultures. It returns null when the name is absent.
            result = Frontend.Localization.Base.LanguageResources.ResourceManager.GetString(stringName);

            if (string.IsNullOrEmpty(result))
            {
                result = Frontend.Localization.Base.LanguageResources.ResourceManager.GetString(stringName);
            }

            return result;
        }
        
    }
}
