/*
 * Carries the integer status reported when Burn planning completes.
 */
namespace Frontend.Domain.Messages
{
    public class PlanCompletedMessage
    {
        public int Status { get; set; }
    }
}
