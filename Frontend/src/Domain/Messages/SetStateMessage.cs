/*
 * Asks for a switch to the state named by a string id, with optional named arguments.
 */
using System.Collections.Generic;

 namespace Frontend.Domain.Messages {
    public class SetStateMessage {
        public string StateId { get; private set; }
        public KeyValuePair<string, object>[] Args { get; private set; }

        public SetStateMessage(string stateId) {
            StateId = stateId;
            // An empty array rather than null, so readers can enumerate Args safely.
            Args = new KeyValuePair<string, object>[] { };
        }

        public SetStateMessage(string stateId, KeyValuePair<string, object>[] args)
        {
            StateId = stateId;
            // Stored unchecked, so a null array passes through.
            Args = args;
        }
        
    }
}
