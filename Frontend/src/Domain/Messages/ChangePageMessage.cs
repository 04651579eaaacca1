/*
 * Asks the wizard to change page through a StateTransition, with optional named arguments for the
 * target page.
 */
using System.Collections.Generic;
using Frontend.VisualFlow;

namespace Frontend.Domain.Messages
{
    public class ChangePageMessage
    {
        public StateTransition Transition { get; private set; }
        public KeyValuePair<string, object>[] Args { get; private set; }

        public ChangePageMessage( StateTransition transition ) {
            Transition = transition;
            // Uses an empty array instead of null, so receivers can loop over Args without a null
            // check.
            Args = new KeyValuePair<string, object>[] { };
        }

        public ChangePageMessage(StateTransition transition, params KeyValuePair<string, object>[] args)
        {
            Transition = transition;
            // The array is stored as given, so a null passed here stays null.
            Args = args;
        }
    }
}
