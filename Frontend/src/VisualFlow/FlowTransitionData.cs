using System.Collections.Generic;
using System.Linq;
using Tobii.EyeTracking.Common;

namespace Frontend.VisualFlow
{
    /// <summary>
    /// Contains all data associated with a transition from one state to another.
    /// </summary>
    public struct FlowTransitionData
    {
        /// <summary>
        /// Transition type (Next, Previous, Cancel etc).
        /// </summary>
        public StateTransition TransitionId { get; set; }

        /// <summary>
        /// Id of the target state. Must exist.
        /// </summary>
        public string TargetStateId { get; set; }

        /// <summary>
        /// Optional list of key/value args that will be transferred to the target state.
        /// </summary>
        public KeyValuePair<string, object>[] Args { get; set; }

        /// <summary>
        /// Args may be empty but is never null when passed through params with no values.
        /// </summary>
        public FlowTransitionData(StateTransition transitionId, string targetStateId, params KeyValuePair<string, object>[] args)
        {
            TransitionId = transitionId;
            TargetStateId = targetStateId;
            Args = args;
        }
    }
}
