using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain.Messages;
using Frontend.Helpers;
using Frontend.ViewModels;
using Tobii.Tech.NETCommon.Logging.Statistics;

namespace Frontend.Services
{
    /// <summary>
    /// The WPF side of the wizard: the main window, the links it opens, the step after install and
    /// the end of the application.
    /// </summary>
    public sealed class AppOrchestrator : IAppOrchestrator
    {
        private readonly Application _application;
        private readonly IBurnContext _burnContext;
        private readonly IEventAggregator _events;
        private readonly ILogger _logger;
        private readonly IStatisticsRecorder _statisticsRecorder;

        public AppOrchestrator(Application application, IBurnContext burnContext, IEventAggregator events, ILogger logger, IStatisticsRecorder statisticsRecorder)
        {
            _application = application;
            _burnContext = burnContext;
            _events = events;
            _logger = logger;
            _statisticsRecorder = statisticsRecorder;
        }

        /// <summary>
        /// Called by the shell once its window exists. Closing the window goes through the shell's
        /// close command, which is disabled while a page is working.
        /// </summary>
        public void InitializeMainWindow()
        {
            var shell = (ShellViewModel)IoC.Get<IShell>();
            _application.MainWindow.Closing += (s, e) =>
            {
                e.Cancel = true;
                if (shell.CloseCommand.CanExecute(null))
                {
                    shell.CloseCommand.Execute(null);
                }
            };
        }

        public void ActivateMainWindow()
        {
            _application.MainWindow?.Activate();
        }

        public void HideMainWindow()
        {
            _application.MainWindow?.Hide();
        }

        public void OpenSupportLink()
        {
            try
            {
                Process.Start(SupportLinkHelper.GetSupportLink());
            }
            catch (Exception ex)
            {
                _logger.Error("Could not open the support link: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Starts the bundle's ON_INSTALL_COMPLETE command line when it has one, then reports the
        /// outcome with AfterInstallMessage.
        /// </summary>
        public void OnInstallComplete()
        {
            var message = new AfterInstallMessage { IsSuccess = true };
            var commandLine = _burnContext.OnInstallComplete?.Trim();

            if (!string.IsNullOrEmpty(commandLine))
            {
                // The program is the first token, quoted or not; the rest are its arguments.
                var programEnd = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) + 1 : commandLine.IndexOf(' ');
                var program = programEnd > 0 ? commandLine.Substring(0, programEnd) : commandLine;
                try
                {
                    _logger.Information("Starting the install-complete command line: {0}", commandLine);
                    Process.Start(program.Trim('"'), commandLine.Substring(program.Length).Trim());
                }
                catch (Win32Exception ex)
                {
                    message.IsSuccess = Failed(StatisticsKeys.AfterInstallationWin32Exception, ex);
                }
                catch (ObjectDisposedException ex)
                {
                    message.IsSuccess = Failed(StatisticsKeys.AfterInstallationObjectDisposedException, ex);
                }
                catch (FileNotFoundException ex)
                {
                    message.IsSuccess = Failed(StatisticsKeys.AfterInstallationFileNotFoundException, ex);
                }
            }

            _events.PublishOnUIThread(message);
        }

        public void Quit(int errorCode)
        {
            _logger.Information("Quitting with exit code {0}", errorCode);
            Execute.OnUIThread(() => _application.Shutdown(errorCode));
        }

        private bool Failed(string statisticsKey, Exception ex)
        {
            _logger.Error("The install-complete command line failed: {0}", ex.Message);
            _statisticsRecorder.Record(statisticsKey);
            return false;
        }
    }
}
