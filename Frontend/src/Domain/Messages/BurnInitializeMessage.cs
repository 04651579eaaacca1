/*
 * An empty marker message: its type alone is the signal, and it carries no data.
 */
namespace Frontend.Domain.Messages {
    public class BurnInitializeMessage {
    }
}
