/*
 * Runs one Burn apply and turns the engine's callbacks into UI messages. Apply clears the per-run
 * state and subscribes four handlers before calling Engine.Apply, and the ApplyComplete handler
 * removes them again, so a run that completes leaves no handlers behind for the next. In between,
 * ExecutePackageBegin decides whether progress counts as rollback, and Error keeps the first
 * error. ApplyComplete folds that error into the single BurnDoneMessage it publishes.
 */
using System;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain.Messages;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Services
{
    /// <summary>
    /// Wraps Burn's Apply call: progress becomes BurnProgressMessage, and the end of the apply
    /// becomes one BurnDoneMessage.
    /// </summary>
    public class BurnApplier
    {
        private readonly IBurnContext _context;
        private readonly IEventAggregator _events;
        private readonly ILogger _logger;

        private bool _isRollback;
        private ErrorEventArgs _error;

        public BurnApplier(IBurnContext context, IEventAggregator events, ILogger logger)
        {
            _context = context;
            _events = events;
            _logger = logger;
        }

        public void Apply()
        {
            // Reset first, since the same instance can apply again and stale rollback or error
            // state would carry into the new run.
            _isRollback = false;
            _error = null;

            _context.ExecutePackageBegin += BurnContextExecutePackageBegin;
            _context.Progress += BurnContextProgress;
            _context.Error += BurnContextError;
            _context.ApplyComplete += BurnContextApplyComplete;

            _logger.Information("[APPLIER] starting to apply");
            // The results arrive through the subscribed events; the zero handle gives Burn no
            // parent window.
            _context.Engine.Apply(IntPtr.Zero);
        }

        private void BurnContextExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            // Burn executes a package without ShouldExecute when it rolls it back.
            _isRollback = !e.ShouldExecute;
        }

        private void BurnContextProgress(object sender, ProgressEventArgs e)
        {
            _events.PublishOnUIThread(new BurnProgressMessage
            {
                Progress = e.OverallPercentage,
                IsRollback = _isRollback
            });
        }

        private void BurnContextError(object sender, ErrorEventArgs e)
        {
            _logger.Error("[APPLIER] error {0} in package {1}: {2}", e.ErrorCode, e.PackageId, e.ErrorMessage);
            // The first error is the cause; later ones come from rolling back.
            _error = _error ?? e;
        }

        private void BurnContextApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            _logger.Information("[APPLIER] apply completed with status {0}, restart {1}", e.Status, e.Restart);

            _context.ExecutePackageBegin -= BurnContextExecutePackageBegin;
            _context.Progress -= BurnContextProgress;
            _context.Error -= BurnContextError;
            _context.ApplyComplete -= BurnContextApplyComplete;

            // For example, a status of 0 or 1 gives Ok; a negative status with restart Required
            // gives Restart; a negative status with restart None gives Error.
            var message = new BurnDoneMessage
            {
                Status = e.Status,
                Restart = e.Restart,
                // A failure with a restart pending asks for the restart page rather than the error page.
                Result = e.Status >= 0 ? Result.Ok : e.Restart != ApplyRestart.None ? Result.Restart : Result.Error
            };
            if (e.Status < 0)
            {
                // Without a reported error, the status becomes the text: -2147467259 formats as
                // "Apply failed with status 0x80004005.", and ErrorCode falls back to the same
                // status.
                message.ErrorMessage = _error?.ErrorMessage ?? $"Apply failed with status 0x{e.Status:X8}.";
                message.ErrorType = _error?.ErrorType ?? ErrorType.Apply;
                message.ErrorPackageId = _error?.PackageId;
                message.ErrorCode = _error?.ErrorCode ?? e.Status;
            }

            _events.PublishOnUIThread(message);
        }
    }
}
