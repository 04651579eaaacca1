/*
 * Flags whether the current page is busy; the flag is set at construction but stays writable.
 */
namespace Frontend.Domain.Messages
{
    // An entire wizard step/page is considered "working" if right now that step is performing some kind of long-running background
    // operation, such as connecting to eye tracker via EyeX.
    public class WorkingStatusMessage
    {
        public bool IsWorking { get; set; }
        public WorkingStatusMessage( bool isWorking ) { IsWorking = isWorking; }
    }
}
