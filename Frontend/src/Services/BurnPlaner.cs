/*
 * Starts Burn's planning phase and relays Burn's progress and plan-complete callbacks as UI-thread
 * messages. The handlers are attached in the constructor and detached on the first PlanComplete,
 * so an instance relays events for one planning pass only. Context exposes the same IBurnContext
 * to the orchestrator for its action and display lookups.
 */
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain.Messages;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Services
{
    public class BurnPlaner
    {
        private readonly IBurnContext _context;
        private readonly IEventAggregator _events;
        private readonly ILogger _logger;

        public IBurnContext Context => _context;

        public BurnPlaner(IBurnContext context, IEventAggregator events, ILogger logger)
        {
            _context = context;
            _events = events;
            _logger = logger;

            _context.Progress += BurnContextProgress;
            _context.PlanComplete += BurnContextPlanComplete;
        }

        public void Plan(LaunchAction action)
        {
            _logger.Information($"[PLANNER] starting to plan with launch action {action}");
            _context.Engine.Plan(action);
        }

        private void BurnContextProgress(object sender, ProgressEventArgs e)
        {
            var message = new BurnProgressMessage
            {
                Progress = e.OverallPercentage,
                IsRollback = false
            };

            _events.PublishOnUIThread(message);
        }

        private void BurnContextPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            _logger.Information($"[PLANNER] planning completed with status {e.Status}");
            // Detaching before publishing means Progress events raised after planning completes no
            // longer produce messages here.
            TerminateSubscriptions();

            var message = new PlanCompletedMessage
            {
                Status = e.Status
            };

            _events.PublishOnUIThread(message);
        }

        private void TerminateSubscriptions()
        {
            _context.Progress -= BurnContextProgress;
            _context.PlanComplete -= BurnContextPlanComplete;
        }
    }
}
