/*
 * Carries an integer progress value and whether it belongs to a rollback.
 */
namespace Frontend.Domain.Messages {
    public class BurnProgressMessage {
        public int Progress { get; set; }
        public bool IsRollback { get; set; }
    }
}
